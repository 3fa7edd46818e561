namespace Dravetix.Data
{
    /// <summary>
    /// One level (and round) of the game: the scene it plays in and the completion that ends it.
    /// </summary>
    public class LevelData
    {
        public int Level { get; set; }
        public int Round { get; set; }
        public string LevelSceneName { get; set; }
        public float TotalCompletion { get; set; }
    }

    /// <summary>
    /// A chapter of the map: the level it opens at.
    /// </summary>
    public class ChapterData
    {
        public int Level { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconName { get; set; }
    }

    /// <summary>
    /// The airdrop of a level: gold, scaled by the floors, free or for diamonds.
    /// </summary>
    public class AirDropItemData
    {
        public int Level { get; set; }
        public int Round { get; set; }
        public int RewardCount { get; set; }
        public int DiamondCost { get; set; }

        /// <summary>
        /// How many times the free reward the diamond claim gives.
        /// </summary>
        public int DiamondRewardScale { get; set; } = 1;
    }

    /// <summary>
    /// What a survivor brings back from an outside mission in a level.
    /// </summary>
    public class BranchMissionItemData
    {
        public int Level { get; set; }
        public int Round { get; set; }
        public BranchMission Mission { get; set; }
        public CurrencyType RewardType { get; set; }
        public int RewardCount { get; set; }

        /// <summary>
        /// Whether the floors' BranchScale and BranchValue raise the reward.
        /// </summary>
        public bool Impact { get; set; }
        public string MissionDesc { get; set; }
        public string IconName { get; set; }
    }
}
