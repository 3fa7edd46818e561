// Stand-in for UnityEngine.Playables' PlayableDirector: plays a timeline in the engine; here it only holds whether it plays, and evaluates nothing.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private PlayState m_State = PlayState.Paused;

        public PlayState state
        {
            get { return m_State; }
        }

        public void Play()
        {
            m_State = PlayState.Playing;
        }

        public void Pause()
        {
            m_State = PlayState.Paused;
        }

        public void Stop()
        {
            m_State = PlayState.Paused;
        }
    }
}
