using UnityEngine.Events;

namespace Dravetix.Utility
{
    public enum PlayableAction
    {
        Play,
        Stop,
        Pause,
        Resume,
    }

    /// <summary>
    /// Something that plays, such as an animation or an effect.
    /// </summary>
    public interface IDravetixPlayable
    {
        void Play();

        void Stop();

        void Pause();

        void Resume();
    }

    /// <summary>
    /// An event that tells the playables bound to it what to do.
    /// </summary>
    public class PlayableTrigger : UnityEvent<PlayableAction>
    {
    }
}
