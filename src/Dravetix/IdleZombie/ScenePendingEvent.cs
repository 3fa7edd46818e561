/*
 * Scene pending event kinds; only None is defined.
 */
namespace Dravetix.IdleZombie
{
    public enum ScenePendingEvent
    {
        None = 0,
    }
}
