namespace Dravetix.LocalServer
{
    public enum InventoryResult
    {
        Success,
        NotEnoughResources,
        OverMaxCapacity,
        NotAvailable,
    }

    /// <summary>
    /// How a reward is claimed: the offline income (plain, doubled by an ad, bought with
    /// diamonds) and the airdrop (free or with diamonds).
    /// </summary>
    public enum OfflineRewardState
    {
        NormalReward,
        AdReward,
        BuyReward,
        ExtractFree,
        ExtractDiamonds,
    }

    public enum OfflineRewardResult
    {
        Success,
        NoReward,
        NotEnoughDiamond,
    }

    public enum ViewAdResult
    {
        Success,
        Failed,
        TimesLimit,
        PlayerLocked,
        CountingDown,
    }

    public enum LevelResult
    {
        Success,
        NotCompleted,
        MaxLevel,
    }

    public enum MissionResult
    {
        Success,
        Failed,
    }

    /// <summary>
    /// A survivor's state; from Unlocked on the survivor lives in the building.
    /// </summary>
    public enum CharacterState
    {
        Locked,
        Unlocked,
    }
}
