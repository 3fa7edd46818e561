/*
 * Contract for objects that react when they receive damage.
 */
namespace Dravetix.IdleZombie
{
    public interface IDamagable
    {
        void OnDamage();
    }

}
