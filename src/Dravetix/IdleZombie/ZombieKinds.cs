/*
 * Zombie variants, numbered from NormalZombie at zero to CrazyZombie at four.
 */
namespace Dravetix.IdleZombie
{
    public enum ZombieKinds
    {
        NormalZombie = 0,
        BagZombie=1,
        StupidZombie=2,
        StandingZombie=3,
        CrazyZombie=4
    }
}
