using System.Collections.Generic;

namespace Dravetix.Data
{
    /// <summary>
    /// What a reward shows: its localization key and its icon.
    /// </summary>
    public interface IRewardItemData
    {
        string Name { get; }
        string IconName { get; }
    }

    /// <summary>
    /// An amount of one item.
    /// </summary>
    public interface IAmountItemData
    {
        ItemType ItemType { get; }
        string ItemID { get; }
        long Amount { get; }
    }

    /// <summary>
    /// An amount of an item given as a reward: a currency, a fragment or hearts.
    /// </summary>
    public class Reward : IAmountItemData
    {
        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
        public long Amount { get; set; }
    }

    /// <summary>
    /// A currency; one item of it is worth Amount of its CurrencyType.
    /// </summary>
    public class CurrencyItemData : IRewardItemData
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string IconName { get; set; }
        public long Amount { get; set; }
        public CurrencyType CurrencyType { get; set; }
    }

    /// <summary>
    /// Hearts; one item gives Amount hearts.
    /// </summary>
    public class HeartItemData : IRewardItemData
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string IconName { get; set; }
        public long Amount { get; set; }
    }

    public enum FragmentCatgory
    {
        RawMaterials,
        MapPiece,
    }

    /// <summary>
    /// A fragment the player collects (raw materials, map pieces).
    /// </summary>
    public class FragmentItemData : IRewardItemData
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string IconName { get; set; }
        public FragmentCatgory Catgory { get; set; }
    }

    /// <summary>
    /// The reward data shown for an advertisement reward: the ad item's name, icon and text.
    /// </summary>
    public class AdvertisementRewardItem : IRewardItemData
    {
        public string Name { get; set; }
        public string IconName { get; set; }
        public string Description { get; set; }
    }
}
