/*
 * Kinds of character action: None at zero, then six numbered action kinds from UpgradeFloor to
 * Evacuate.
 */
namespace Dravetix.IdleZombie
{
    public enum CharacterActionType
    {
        None = 0,
        UpgradeFloor = 1,
        Collect = 2,
        HelpSomeone = 3,
        GetMushRoomReward = 4,
        GetBagZombieReward = 5,
        Evacuate = 6,
       
    }
}
