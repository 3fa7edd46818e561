using System.Collections.Generic;

namespace Dravetix.Data
{
    public enum MissionCategory
    {
        Achievement,
        Dailiy,
        Weekly,
        BattlePath,
        /// <summary>
        /// Unlocks a system or a tutorial stage when completed.
        /// </summary>
        Unlock,
    }

    /// <summary>
    /// The state of a mission. The order matters: MissionItemModel.ComposedState mirrors it, and
    /// callers compare states with &lt; and &gt;=.
    /// </summary>
    public enum MissionState
    {
        Accept,
        Completed,
        Claimed,
        FinalUncompleted,
        FinalCompleted,
        FinalClaimed,
    }

    /// <summary>
    /// What a mission counts.
    /// </summary>
    public enum KPIType
    {
        /// <summary>
        /// Floor levels gained, first builds included.
        /// </summary>
        BuildFloor,
        /// <summary>
        /// Floor incomes collected.
        /// </summary>
        CollectFloor,
        /// <summary>
        /// Survivors rescued.
        /// </summary>
        UnlockCharacter,
    }

    public enum KPICompleteFunction
    {
        GreaterOrEqual,
        Equal,
    }

    /// <summary>
    /// How a KPI completes its missions.
    /// </summary>
    public class KPIConfig
    {
        public KPIType Type { get; set; }
        public KPICompleteFunction Function { get; set; }
    }

    public class MissionItemData
    {
        public int MissionID { get; set; }
        public MissionCategory Category { get; set; }
        public KPIType Type { get; set; }
        public long TargetValue { get; set; }
        public long DisPlayTargetValue { get; set; }
        public int SortOrder { get; set; }
        public string AchievmentName { get; set; }
        public string Description { get; set; }
        public string ShortDesc { get; set; }
        public string IconName { get; set; }
        public string RewardDetailIcon { get; set; }
        public List<Reward> Rewards { get; set; } = new List<Reward>();
    }
}
