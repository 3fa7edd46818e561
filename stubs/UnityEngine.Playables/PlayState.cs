// Stand-in for UnityEngine.Playables' PlayState: whether a PlayableDirector is playing.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }
}
