// Stand-in for UnityEngine's ParticleSystem: an effect that remembers whether it is playing; it emits nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Pause()
        {
            m_Playing = false;
        }
    }
}
