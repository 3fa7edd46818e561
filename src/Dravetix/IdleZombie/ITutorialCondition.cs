/*
 * Holds a single boolean check that decides whether a tutorial condition holds.
 */
namespace Dravetix.IdleZombie
{
    public interface ITutorialCondition
    {
        bool CheckCondition();
    }
}
