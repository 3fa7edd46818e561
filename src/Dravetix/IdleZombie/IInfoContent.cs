/*
 * Exposes a settable flag for whether info content is shown.
 */
namespace Dravetix.IdleZombie
{
    public interface IInfoContent
    {
        bool ShowInfo { get; set; }
    }

}
