/*
 * Gives read-only item data for a detail view: name, icon, description, type, skin and normal
 * flag, plus a call to leave the detail.
 */
using Dravetix.Data;

namespace Dravetix.IdleZombie
{
    public interface IItemDetail
    {
        string ItemName { get; }
        string IconName { get; }
        string Description { get; }

        ItemType ItemType { get; }

        bool IsNormal { get; }

        string SkinName { get; }

        void ExitDetail();
    }
}
