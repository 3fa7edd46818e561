// Stand-in for UnityEngine's AudioClip: a sound asset with a name and a length, and no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        private int m_Samples;

        [SerializeField]
        private int m_Frequency;

        private AudioClip()
        {
        }

        /// <summary>The length in seconds: samples over frequency.</summary>
        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }

        public int frequency
        {
            get { return m_Frequency; }
        }

        /// <summary>A silent clip of that many samples (per channel) at that frequency.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }
}
