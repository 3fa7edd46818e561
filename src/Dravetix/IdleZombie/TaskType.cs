/*
 * Task kinds: None, then five numbered kinds from Build to MushRoom.
 */
namespace Dravetix.IdleZombie
{

    public enum TaskType
    {
        None = 0,
        Build = 1,
        Collect = 2,
        HelpSB = 3,
        BagZombie = 4,
        MushRoom = 5,
    }
}
