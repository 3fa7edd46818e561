using System.Collections.Generic;

namespace Dravetix.Data
{
    public enum FloorType
    {
        /// <summary>
        /// An empty shell: the base every floor is first built as.
        /// </summary>
        Kong,
        /// <summary>
        /// A lobby or a landing: no income, no upgrades.
        /// </summary>
        Platform,
        /// <summary>
        /// Gives gold each time its income is collected.
        /// </summary>
        IncomeNormal,
        /// <summary>
        /// Raises the income of every IncomeNormal floor by a rate.
        /// </summary>
        IncomeRate,
    }

    /// <summary>
    /// One kind of floor. The level columns are indexed by floor level: UpgradeCost[i] is the cost
    /// of reaching level i (0 is the first build), Completion[i] the completion level i adds,
    /// UpgradeTime, SpendTime, CoolDown and AttributeValue hold at level i; -1 (unbuilt) reads
    /// index 0.
    /// </summary>
    public class FloorData
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FloorType Type { get; set; }

        /// <summary>
        /// The floor data shown while this floor is unbuilt (its base).
        /// </summary>
        public string BaseFloorID { get; set; }

        /// <summary>
        /// One icon per level.
        /// </summary>
        public List<string> IconName { get; set; } = new List<string>();

        /// <summary>
        /// One prefab per level, loaded from Resources.
        /// </summary>
        public List<string> PrefabNames { get; set; } = new List<string>();

        /// <summary>
        /// Seconds between collecting a finished upgrade and opening its description.
        /// </summary>
        public float MsgOpenDelay { get; set; }

        /// <summary>
        /// Which ability AttributeValue feeds: BuildingOut (its own income) or GlobalOut (an
        /// income rate for every floor).
        /// </summary>
        public ModifyDataType AbilityType { get; set; }

        public DataColumn<int> UpgradeCost { get; set; } = new DataColumn<int>();
        public DataColumn<float> UpgradeTime { get; set; } = new DataColumn<float>();
        public DataColumn<float> SpendTime { get; set; } = new DataColumn<float>();
        public DataColumn<float> CoolDown { get; set; } = new DataColumn<float>();
        public DataColumn<float> AttributeValue { get; set; } = new DataColumn<float>();
        public DataColumn<float> Completion { get; set; } = new DataColumn<float>();
        public DataColumn<float> AirdropScale { get; set; } = new DataColumn<float>();
        public DataColumn<float> BranchScale { get; set; } = new DataColumn<float>();
        public DataColumn<float> BranchValue { get; set; } = new DataColumn<float>();
    }

    /// <summary>
    /// A file of floor datas.
    /// </summary>
    public class FloorDataContainer
    {
        public List<FloorData> FloorDatas { get; set; } = new List<FloorData>();
    }
}
