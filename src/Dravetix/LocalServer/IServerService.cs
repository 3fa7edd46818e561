using System;
using Dravetix.Data;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The requests the client sends the game server. None returns a value: the server answers
    /// through ClientService's reply events and pushes its changed messages.
    /// </summary>
    public interface IServerService
    {
        /// <summary>
        /// Pushes the inventory (floors, survivors, fragments, stages).
        /// </summary>
        void GetInventoryData();

        /// <summary>
        /// Pushes the player (currencies, hearts, level).
        /// </summary>
        void GetPlayerData();

        /// <summary>
        /// Pushes the state (ads, missions).
        /// </summary>
        void GetStateData();

        /// <summary>
        /// A first build (an unbuilt floor) pays level 0 and builds it at once; otherwise the
        /// finished upgrade is paid and RealLevel rises, to be collected by SyncFloorLevel.
        /// </summary>
        void UpgradeFloorLevel(long instanceID, bool firstBuild);

        /// <summary>
        /// Collects a finished upgrade: Level catches up with RealLevel.
        /// </summary>
        void SyncFloorLevel(long instanceID);

        /// <summary>
        /// Asks whether a floor's income is ready; answered by ReplyCheckFloorCollectEvent.
        /// </summary>
        void CheckFloorCollect(long instanceID);

        /// <summary>
        /// Takes a ready floor's income.
        /// </summary>
        void CollectFloor(long instanceID);

        /// <summary>
        /// Rescues a survivor; answered by ReplyUnlockCharacterEvent.
        /// </summary>
        void UnlockCharacter(string itemID);

        /// <summary>
        /// Clears a survivor's new flag.
        /// </summary>
        void CheckNewCharacter(string itemID);

        /// <summary>
        /// Works out the offline income; answered by ReplyOfflineGoldEvent.
        /// </summary>
        void GetOfflineGold();

        /// <summary>
        /// Sets when the player left, which the offline income counts from.
        /// </summary>
        void SaveGoldSaveTime(DateTime exitTime);

        /// <summary>
        /// Claims the offline income; answered by ReplyClaimOfflineGoldEvent.
        /// </summary>
        void ClaimOfflineGold(OfflineRewardState rewardState);

        /// <summary>
        /// Plays the ad of a category (unless the view is free) and gives its reward; answered by
        /// ReplyViewAdEvent.
        /// </summary>
        void ViewAd(AdCategory category);

        /// <summary>
        /// Brings the ad countdowns and daily counts up to date; answered by
        /// ReplyGetViewAdCountDownEvent.
        /// </summary>
        void GetViewAdCountDown();

        /// <summary>
        /// Gives the reward of an ad the client has already played; answered by
        /// ReplyClaimAdRewardEvent.
        /// </summary>
        void ClaimAdReward(string adSceneID);

        /// <summary>
        /// Claims the airdrop of a level, free or for diamonds; answered by
        /// ReplyClaimAirdropRewardEvent.
        /// </summary>
        void ClaimAirdropReward(int level, int round, OfflineRewardState rewardState);

        /// <summary>
        /// Gives what a survivor brought back from an outside mission.
        /// </summary>
        void GetBranchMissionReward(int round, int level, BranchMission mission);

        /// <summary>
        /// Pushes the state, whose missions the tutorial stages wait on.
        /// </summary>
        void GetTutorialState();

        /// <summary>
        /// Answered by ReplyGetTutorialFlagEvent.
        /// </summary>
        void GetTutorialFlag();

        /// <summary>
        /// Stores the tutorial flag; answered by ReplySetTutorialFlagEvent.
        /// </summary>
        void SetTutorialFlag(ulong flag);

        /// <summary>
        /// Once the level's completion is reached (after the evacuation), moves to the next level
        /// with a fresh building; answered by ReplyLoadLevelEvent.
        /// </summary>
        void LoadNextLevel();
    }
}
