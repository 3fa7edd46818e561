using System;
using Dravetix.Data;
using Lidgren.Network;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The client's side of the game server: requests go out through ServerService, replies and
    /// pushed messages come back as these events.
    /// </summary>
    public class ClientService
    {
        public static ClientService Instance { get { return Nested.instance; } }

        private ClientService()
        {
            ServerService = LocalServerService.Instance;
        }

        /// <summary>
        /// The server the requests go to; the local game server unless NetworkCore sets another.
        /// </summary>
        public IServerService ServerService { get; internal set; }

        private readonly System.Collections.Generic.Queue<Action> arrivals = new System.Collections.Generic.Queue<Action>();

        /// <summary>
        /// What the server sends reaches the client on the next frame, in the order it was sent, as
        /// it would across a network: a request returns before its reply arrives.
        /// </summary>
        private void Send(Action arrival)
        {
            arrivals.Enqueue(arrival);
        }

        /// <summary>
        /// Hands on what arrived since the last frame; TimeService calls it each frame.
        /// </summary>
        internal void DeliverArrivals()
        {
            while (arrivals.Count > 0)
            {
                arrivals.Dequeue()();
            }
        }

        #region Pushes

        public event Action<NetBuffer> PushPlayerDataEvent;
        public event Action<NetBuffer> PushInventoryDataEvent;
        public event Action<NetBuffer> PushStateDataEvent;

        internal void PushPlayerData(NetBuffer buffer)
        {
            Send(() => Push(PushPlayerDataEvent, buffer));
        }

        internal void PushInventoryData(NetBuffer buffer)
        {
            Send(() => Push(PushInventoryDataEvent, buffer));
        }

        internal void PushStateData(NetBuffer buffer)
        {
            Send(() => Push(PushStateDataEvent, buffer));
        }

        /// <summary>
        /// Every listener reads the buffer from its start.
        /// </summary>
        private void Push(Action<NetBuffer> handlers, NetBuffer buffer)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<NetBuffer> handler in handlers.GetInvocationList())
            {
                buffer.Position = 0;
                handler(buffer);
            }
        }

        #endregion

        #region Replies

        public event Action<InventoryResult, Vec3PosInt> ReplyCheckFloorCollectEvent;
        public event Action<InventoryResult, string> ReplyUnlockCharacterEvent;
        public event Action<OfflineRewardMessage> ReplyOfflineGoldEvent;
        public event Action<OfflineRewardResult, OfflineRewardState, double> ReplyClaimOfflineGoldEvent;
        public event Action<ViewAdResult, ViewAdReplyMessage> ReplyViewAdEvent;
        public event Action ReplyGetViewAdCountDownEvent;
        public event Action<string, InventoryResult, ViewAdReplyMessage> ReplyClaimAdRewardEvent;

        /// <summary>
        /// (result, round, level, how it was claimed).
        /// </summary>
        public event Action<InventoryResult, int, int, OfflineRewardState> ReplyClaimAirdropRewardEvent;
        public event Action<ulong> ReplyGetTutorialFlagEvent;
        public event Action<MissionResult, ulong> ReplySetTutorialFlagEvent;

        /// <summary>
        /// (result, level, round) of the level now played.
        /// </summary>
        public event Action<LevelResult, int, int> ReplyLoadLevelEvent;

        internal void RaiseReplyCheckFloorCollect(InventoryResult result, Vec3PosInt pos)
        {
            Send(() => Raise(ReplyCheckFloorCollectEvent, h => h(result, pos)));
        }

        internal void RaiseReplyUnlockCharacter(InventoryResult result, string itemID)
        {
            Send(() => Raise(ReplyUnlockCharacterEvent, h => h(result, itemID)));
        }

        internal void RaiseReplyOfflineGold(OfflineRewardMessage message)
        {
            Send(() => Raise(ReplyOfflineGoldEvent, h => h(message)));
        }

        internal void RaiseReplyClaimOfflineGold(OfflineRewardResult result, OfflineRewardState state, double gold)
        {
            Send(() => Raise(ReplyClaimOfflineGoldEvent, h => h(result, state, gold)));
        }

        internal void RaiseReplyViewAd(ViewAdResult result, ViewAdReplyMessage message)
        {
            Send(() => Raise(ReplyViewAdEvent, h => h(result, message)));
        }

        internal void RaiseReplyGetViewAdCountDown()
        {
            Send(() => Raise(ReplyGetViewAdCountDownEvent, h => h()));
        }

        internal void RaiseReplyClaimAdReward(string adSceneID, InventoryResult result, ViewAdReplyMessage message)
        {
            Send(() => Raise(ReplyClaimAdRewardEvent, h => h(adSceneID, result, message)));
        }

        internal void RaiseReplyClaimAirdropReward(InventoryResult result, int round, int level, OfflineRewardState state)
        {
            Send(() => Raise(ReplyClaimAirdropRewardEvent, h => h(result, round, level, state)));
        }

        internal void RaiseReplyGetTutorialFlag(ulong flag)
        {
            Send(() => Raise(ReplyGetTutorialFlagEvent, h => h(flag)));
        }

        internal void RaiseReplySetTutorialFlag(MissionResult result, ulong flag)
        {
            Send(() => Raise(ReplySetTutorialFlagEvent, h => h(result, flag)));
        }

        internal void RaiseReplyLoadLevel(LevelResult result, int level, int round)
        {
            Send(() => Raise(ReplyLoadLevelEvent, h => h(result, level, round)));
        }

        private void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers != null)
            {
                call(handlers);
            }
        }

        #endregion

        class Nested
        {
            internal static readonly ClientService instance = new ClientService();
        }
    }
}
