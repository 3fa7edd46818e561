using System;
using Dravetix.Data;
using Dravetix.DataBinding;
using Lidgren.Network;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The game's progress besides the inventory: ad states and missions.
    /// </summary>
    public class StateMessage : NetMessage
    {
        private int enterIndex;

        /// <summary>
        /// How many times the game has begun on this save.
        /// </summary>
        public int EnterIndex { get => enterIndex; set => SetProperty(ref enterIndex, value); }

        /// <summary>
        /// Ad states by ad item ID.
        /// </summary>
        public ObservableDictionary<string, AdvertisementItemState> AdItemStates { get; } = new ObservableDictionary<string, AdvertisementItemState>();

        /// <summary>
        /// Unlock missions by mission ID.
        /// </summary>
        public ObservableDictionary<int, MissionMessage> UnlockMissions { get; } = new ObservableDictionary<int, MissionMessage>();

        /// <summary>
        /// Achievements by mission ID.
        /// </summary>
        public ObservableDictionary<int, MissionMessage> AchievementMissions { get; } = new ObservableDictionary<int, MissionMessage>();

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(enterIndex);
            NetMessageUtility.WriteDictionary(buffer, AdItemStates, NetMessageUtility.WriteKey);
            NetMessageUtility.WriteDictionary(buffer, UnlockMissions, NetMessageUtility.WriteKey);
            NetMessageUtility.WriteDictionary(buffer, AchievementMissions, NetMessageUtility.WriteKey);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            EnterIndex = buffer.ReadInt32();
            NetMessageUtility.ReadDictionary(buffer, AdItemStates, b => b.ReadString());
            NetMessageUtility.ReadDictionary(buffer, UnlockMissions, b => b.ReadInt32());
            NetMessageUtility.ReadDictionary(buffer, AchievementMissions, b => b.ReadInt32());
        }
    }

    /// <summary>
    /// A mission's progress.
    /// </summary>
    public class MissionMessage : NetMessage
    {
        private MissionState state;
        private long currentValue;

        public MissionState State { get => state; set => SetProperty(ref state, value); }
        public long CurrentValue { get => currentValue; set => SetProperty(ref currentValue, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(currentValue);
            buffer.Write((int)state);
        }

        /// <summary>
        /// The value is read before the state, so a listener of State sees the final value.
        /// </summary>
        public override void Deserialize(NetBuffer buffer)
        {
            CurrentValue = buffer.ReadInt64();
            State = (MissionState)buffer.ReadInt32();
        }
    }

    /// <summary>
    /// An ad's state: its views and whether it waits for its countdown (from StartTime).
    /// </summary>
    public class AdvertisementItemState : NetMessage
    {
        private int viewCount;
        private int totalViewCount;
        private DateTime startTime;
        private AdMissionState missionState;
        private AdsItemState itemState;

        /// <summary>
        /// Views today.
        /// </summary>
        public int ViewCount { get => viewCount; set => SetProperty(ref viewCount, value); }
        public int TotalViewCount { get => totalViewCount; set => SetProperty(ref totalViewCount, value); }
        public DateTime StartTime { get => startTime; set => SetProperty(ref startTime, value); }
        public AdMissionState MissionState { get => missionState; set => SetProperty(ref missionState, value); }
        public AdsItemState ItemState { get => itemState; set => SetProperty(ref itemState, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(viewCount);
            buffer.Write(totalViewCount);
            NetMessageUtility.WriteDateTime(buffer, startTime);
            buffer.Write((int)missionState);
            buffer.Write((int)itemState);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            ViewCount = buffer.ReadInt32();
            TotalViewCount = buffer.ReadInt32();
            StartTime = NetMessageUtility.ReadDateTime(buffer);
            MissionState = (AdMissionState)buffer.ReadInt32();
            ItemState = (AdsItemState)buffer.ReadInt32();
        }
    }
}
