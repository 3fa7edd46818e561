using System;
using System.Collections.Generic;
using Dravetix.Service;

namespace Dravetix.Data
{
    public enum AdCategory
    {
        AdMissionIncome,
        OfflineReward,
        DeadReborn,
        Interstitial,
    }

    /// <summary>
    /// Whether an ad can be watched now or is waiting for its countdown.
    /// </summary>
    public enum AdsItemState
    {
        Ready,
        CountDown,
    }

    /// <summary>
    /// Whether an ad still has views left today.
    /// </summary>
    public enum AdMissionState
    {
        None,
        Available,
        Unavailable,
    }

    /// <summary>
    /// One rewarded ad (or interstitial) the player can watch, and what it gives.
    /// </summary>
    public class AdvertisementItem
    {
        public string ItemID { get; set; }
        public string ItemName { get; set; }
        public string ItemIcon { get; set; }
        public string Description { get; set; }
        public AdCategory Category { get; set; }

        /// <summary>
        /// The ad placement the advertisement manager plays.
        /// </summary>
        public string AdSceneID { get; set; }
        public AdsType ItemAdsType { get; set; }

        public bool EnableDailyCount { get; set; }
        public int DailyCount { get; set; }

        /// <summary>
        /// Views that skip the video: per day when DailyResetFree, else in all.
        /// </summary>
        public int FreeCount { get; set; }
        public bool DailyResetFree { get; set; }
        public bool SupportRemove { get; set; }

        /// <summary>
        /// The wait after a view before the ad can be watched again.
        /// </summary>
        public bool EnableCountdown { get; set; }
        public TimeSpan CountDown { get; set; }

        public bool EnableMsgBox { get; set; }
        public string FlyRewardIcon { get; set; }
        public List<Reward> RewardItems { get; set; } = new List<Reward>();

        /// <summary>
        /// How long the buff of the ad lasts (double income).
        /// </summary>
        public TimeSpan BuffDuration { get; set; }

        /// <summary>
        /// Ad missions tied to this ad; none in the local game.
        /// </summary>
        public List<int> AdMissions { get; set; } = new List<int>();
    }
}
