/*
 * Path states: None, DoAction, Outside and OnDoorPath.
 */
namespace Dravetix.IdleZombie
{
    public enum PathState
    {
        None=0,
        DoAction=1,
        Outside=2,
        OnDoorPath=3,
    }
}
