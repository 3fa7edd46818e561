// Stand-in for UnityEngine's AudioSource: holds its settings and keeps the time a play would take; makes no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private float m_Pitch = 1f;

        [SerializeField]
        private bool m_Mute;

        [SerializeField]
        private bool m_Loop;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        private bool m_IgnoreListenerPause;

        private bool m_Playing;
        private bool m_Paused;

        /// <summary>The play position when the source last started or paused, and the unscaled time it started from.</summary>
        private double m_Position;
        private double m_Since;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool ignoreListenerPause
        {
            get { return m_IgnoreListenerPause; }
            set { m_IgnoreListenerPause = value; }
        }

        /// <summary>
        /// Playing from Play until Stop (or Pause), and for a clip that doesn't loop, until its
        /// length has gone by in unscaled time (pitch aside). Never without a clip.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null)
                {
                    return false;
                }
                return m_Loop || Elapsed < m_Clip.length;
            }
        }

        /// <summary>The play position in seconds.</summary>
        public float time
        {
            get
            {
                double position = Elapsed;
                float length = m_Clip != null ? m_Clip.length : 0f;
                if (length <= 0f)
                {
                    return 0f;
                }
                return m_Loop ? (float)(position % length) : (float)System.Math.Min(position, length);
            }
            set
            {
                m_Position = System.Math.Max(0f, value);
                m_Since = Time.UnscaledSeconds;
            }
        }

        /// <summary>The play position in samples of the clip (0 without a clip).</summary>
        public int timeSamples
        {
            get { return m_Clip != null ? (int)(time * m_Clip.frequency) : 0; }
            set { time = m_Clip != null && m_Clip.frequency > 0 ? value / (float)m_Clip.frequency : 0f; }
        }

        /// <summary>Plays from the start, or from the time set while stopped.</summary>
        public void Play()
        {
            if (m_Playing)
            {
                m_Position = 0.0;
            }
            m_Playing = true;
            m_Paused = false;
            m_Since = Time.UnscaledSeconds;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Position = 0.0;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Position = Elapsed;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_Since = Time.UnscaledSeconds;
            }
        }

        private double Elapsed
        {
            get { return m_Playing && !m_Paused ? m_Position + (Time.UnscaledSeconds - m_Since) : m_Position; }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }
    }
}
