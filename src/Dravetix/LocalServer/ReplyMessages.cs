using System.Collections.Generic;
using Dravetix.Data;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The offline income waiting to be claimed. Durations are in ticks.
    /// </summary>
    public class OfflineRewardMessage
    {
        /// <summary>
        /// Time away; 0 when there is no offline income.
        /// </summary>
        public long ticks;

        public long offlineGold;

        /// <summary>
        /// Time still counted before the limit is reached; 0 once it is.
        /// </summary>
        public long extraTicks;

        /// <summary>
        /// The longest offline time that counts.
        /// </summary>
        public long totalTicks;

        /// <summary>
        /// The offline time counted.
        /// </summary>
        public long offlineTicks;

        /// <summary>
        /// Gold earned per offline hour.
        /// </summary>
        public long managerGold;

        public bool overNormalMaxTime;
    }

    /// <summary>
    /// What a watched ad gave.
    /// </summary>
    public class ViewAdReplyMessage
    {
        public AdCategory Category { get; set; }
        public List<Reward> EntryList { get; set; } = new List<Reward>();
    }
}
