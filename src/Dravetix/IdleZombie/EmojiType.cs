/*
 * Emoji kinds; only one value, at zero, is defined.
 */
namespace Dravetix.IdleZombie
{
    public enum EmojiType
    {
        Langh = 0,
    }
}
