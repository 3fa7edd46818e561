/*
 * Runs the offline game's server logic in process as one shared instance, with a single PlayerSave
 * in the save field as its whole state; a null save means the game has not begun. BeginGame must
 * come first: it loads or creates the save, fills in entries for data the save lacks, writes it
 * and pushes the inventory, state and player messages. Each later request checks the save, changes
 * it, and often advances missions through AddProgress. It then writes the file with SavePlayer,
 * pushes the affected messages built from the save and the config tables to the client service,
 * and, where it has one, raises the reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravetix.Data;
using Lidgren.Network;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The game server of the offline game, run in process. It keeps the player's state, answers
    /// each request by the rules of the config tables, pushes the messages a request changed,
    /// raises the reply, and saves the state to persistentDataPath after every change.
    /// Requests made before BeginGame change nothing; BeginGame pushes everything.
    /// </summary>
    public partial class LocalServerService : IServerService
    {
        private static readonly ILogger logger = new UnityLogger(typeof(LocalServerService));

        private const string SaveFileName = "PlayerSave.sav";
        private const string VersionFileName = "Version.json";
        /// <summary>
        /// Written into Version.json by BeginGame when the game begins.
        /// </summary>
        private const string SaveVersion = "1.0.4";

        /// <summary>
        /// The one instance, created by the type initializer of Nested; the private constructor
        /// keeps other code from making more.
        /// </summary>
        public static LocalServerService Instance { get { return Nested.instance; } }

        /// <summary>
        /// Null until BeginGame succeeds, so it is both the flag for a begun game and the whole
        /// state that SavePlayer writes.
        /// </summary>
        private PlayerSave save;

        private LocalServerService()
        {
        }

        private static GameDataSet Data => GameDataSet.Instance;

        private static ClientService Client => ClientService.Instance;

        private static string SavePath => Path.Combine(Application.persistentDataPath, SaveFileName);

        private static string VersionPath => Path.Combine(Application.persistentDataPath, VersionFileName);

        #region Game

        /// <summary>
        /// Loads the save of persistentDataPath, or starts a new game when there is none, then
        /// pushes the inventory, the state and the player. A save that can't be read throws, and
        /// the game does not begin. A second call only pushes again.
        /// </summary>
        public void BeginGame()
        {
            // A begun game is not loaded again, so the save in memory stays authoritative and the
            // exit handler is subscribed only once.
            if (save != null)
            {
                PushInventory();
                PushState();
                PushPlayer();
                return;
            }

            // A save file that exists but can't be loaded throws here, before save is set, so
            // every later request still sees an unbegun game.
            var loaded = File.Exists(SavePath) ? LoadSave() : NewGame();
            if (loaded.lastExitTime.HasValue)
            {
                TimeUtility.NotBefore(loaded.lastExitTime.Value);
            }
            // Runs for new games too, which is how a new save gets its survivors, fragments,
            // missions and ads.
            AddMissingEntries(loaded);
            // Counts each begun session; the count goes out as EnterIndex in the state message.
            loaded.enterIndex++;
            // Must be read before SavePlayer below, which overwrites lastExitTime on this same
            // object with the current time.
            offlineStart = loaded.lastExitTime;
            save = loaded;

            SaveHelper.Save(new Version { saveVersion = SaveVersion }, VersionPath, EncryptionService.Instance);
            SavePlayer();
            TimeService.Instance.ApplicationExiting += SavePlayer;

            PushInventory();
            PushState();
            PushPlayer();
        }

        /// <summary>
        /// Writes the whole state, stamped with the time as the time of the last exit.
        /// </summary>
        public void SavePlayer()
        {
            if (save == null)
            {
                return;
            }
            // Stamping on every write means the stored exit time is the time of the last save, not
            // only of a real exit.
            save.lastExitTime = TimeUtility.Now();
            // StringEnumConverter writes enums by name, so LoadSave uses it too; renaming an enum
            // member would leave old saves holding names that can't be read.
            SaveHelper.Save(save, SavePath, EncryptionService.Instance, new StringEnumConverter());
        }

        /// <summary>
        /// Pushes the player.
        /// </summary>
        public void SyncPlayer()
        {
            if (NotBegun())
            {
                return;
            }
            PushPlayer();
        }

        /// <summary>
        /// Adds gold; SavePlayer and SyncPlayer follow.
        /// </summary>
        public void AddGold(long amount)
        {
            if (NotBegun())
            {
                return;
            }
            save.gold += amount;
        }

        public void AddDiamond(long amount)
        {
            if (NotBegun())
            {
                return;
            }
            // Like AddGold, this neither saves nor pushes, and a negative amount subtracts with no
            // floor at zero.
            save.diamond += amount;
        }

        private static PlayerSave LoadSave()
        {
            var loaded = SaveHelper.Load<PlayerSave>(SavePath, EncryptionService.Instance, new StringEnumConverter());
            if (loaded == null)
            {
                // A file that exists but parses to nothing stops BeginGame here instead of
                // starting a new game over it.
                throw new InvalidDataException($"The save {SavePath} holds no game.");
            }
            return loaded;
        }

        private static PlayerSave NewGame()
        {
            var config = Data.Config;
            // Both the ID and the name start from config.UserName; the other starting values also
            // come from the config table.
            var newSave = new PlayerSave
            {
                userID = config.UserName,
                userName = config.UserName,
                gold = config.StartGold,
                diamond = config.StartDiamond,
                heart = config.StartHeart,
                heartCapacity = config.HeartCapacity,
                level = config.StartLevel,
                round = config.StartRound,
            };
            // Floors are made after the initializer so CreateFloors can draw instance IDs from
            // newSave's nextInstanceID counter.
            newSave.floors = CreateFloors(newSave, newSave.level, newSave.round);
            return newSave;
        }

        /// <summary>
        /// The floors of a level's building as a new game starts them.
        /// </summary>
        private static List<FloorSave> CreateFloors(PlayerSave owner, int level, int round)
        {
            // Read once, so every floor of the building starts with the same collect time.
            var now = TimeUtility.Now();
            var floors = new List<FloorSave>();
            foreach (var config in Data.GetBuildingFloors(level, round))
            {
                // nextInstanceID++ advances the owner's counter: with the counter at 0 and three
                // floor configs, the floors get IDs 0, 1 and 2 and the counter ends at 3.
                floors.Add(new FloorSave
                {
                    instanceID = owner.nextInstanceID++,
                    itemID = config.itemID,
                    pos = config.posInt,
                    level = config.initLevel,
                    realLevel = config.initLevel,
                    targetLevel = config.targetLevel,
                    stairUp = config.stairUp,
                    lastCollectTime = now,
                });
            }
            return floors;
        }

        /// <summary>
        /// Gives the save an entry for each survivor, fragment, mission and ad of the data it
        /// lacks (a new game, or data added since it was written).
        /// </summary>
        private static void AddMissingEntries(PlayerSave target)
        {
            // Existing entries are never changed, so a survivor already saved keeps its state even
            // if the data now marks it unlocked; survivors sit in a list, so Any scans it for each
            // one.
            foreach (var character in Data.CharacterDatas)
            {
                if (!target.characters.Any(x => x.itemID == character.ItemID))
                {
                    target.characters.Add(new CharacterSave
                    {
                        itemID = character.ItemID,
                        state = character.Unlocked ? CharacterState.Unlocked : CharacterState.Locked,
                    });
                }
            }
            // New fragments start at a count of zero.
            foreach (var fragment in Data.FragmentDatas)
            {
                if (!target.fragments.ContainsKey(fragment.ItemID))
                {
                    target.fragments.Add(fragment.ItemID, 0);
                }
            }
            foreach (var mission in Data.MissionDatas)
            {
                if (!target.missions.ContainsKey(mission.MissionID))
                {
                    target.missions.Add(mission.MissionID, new MissionSave());
                }
            }
            foreach (var ad in Data.AdvertisementItems)
            {
                if (!target.ads.ContainsKey(ad.ItemID))
                {
                    target.ads.Add(ad.ItemID, new AdSave());
                }
            }
        }

        /// <summary>
        /// Used by requests that should warn; the data requests below check save directly and stay
        /// silent.
        /// </summary>
        private bool NotBegun()
        {
            if (save != null)
            {
                return false;
            }
            logger.Warn("The game has not begun yet.");
            return true;
        }

        #endregion

        #region Data requests

        public void GetInventoryData()
        {
            // Before BeginGame these requests do nothing and send no reply.
            if (save != null)
            {
                PushInventory();
            }
        }

        public void GetPlayerData()
        {
            if (save != null)
            {
                PushPlayer();
            }
        }

        public void GetStateData()
        {
            if (save != null)
            {
                PushState();
            }
        }

        #endregion

        #region Tutorial

        public void GetTutorialState()
        {
            if (save != null)
            {
                PushState();
            }
        }

        public void GetTutorialFlag()
        {
            // Answers 0 before BeginGame instead of failing.
            Client.RaiseReplyGetTutorialFlag(save == null ? 0UL : save.tutorialFlag);
        }

        public void SetTutorialFlag(ulong flag)
        {
            if (NotBegun())
            {
                // The rejected flag is echoed back with the failure and is not stored.
                Client.RaiseReplySetTutorialFlag(MissionResult.Failed, flag);
                return;
            }
            save.tutorialFlag = flag;
            SavePlayer();
            Client.RaiseReplySetTutorialFlag(MissionResult.Success, flag);
        }

        #endregion

        #region Survivors

        public void UnlockCharacter(string itemID)
        {
            // The null-conditional covers an unbegun game without the NotBegun warning; an unknown
            // ID, or a survivor at Unlocked or any later enum state, is refused the same way.
            var character = save?.characters.FirstOrDefault(x => x.itemID == itemID);
            if (character == null || character.state >= CharacterState.Unlocked)
            {
                Client.RaiseReplyUnlockCharacter(InventoryResult.NotAvailable, itemID);
                return;
            }
            character.state = CharacterState.Unlocked;
            character.newFlag = true;
            // Counts as one unit of UnlockCharacter progress, which may complete missions and give
            // their rewards before the save is written.
            bool missionsChanged = AddProgress(KPIType.UnlockCharacter, 1);
            SaveAndPush(missionsChanged);
            Client.RaiseReplyUnlockCharacter(InventoryResult.Success, itemID);
        }

        public void CheckNewCharacter(string itemID)
        {
            // Nothing is written or pushed when the flag is already clear, so repeated checks cost
            // nothing.
            var character = save?.characters.FirstOrDefault(x => x.itemID == itemID);
            if (character == null || !character.newFlag)
            {
                return;
            }
            character.newFlag = false;
            SavePlayer();
            PushInventory();
        }

        #endregion

        #region Missions

        /// <summary>
        /// Counts progress on every accepted mission of the KPI and completes those that reach
        /// their target, giving their rewards. Returns whether any mission changed.
        /// </summary>
        private bool AddProgress(KPIType type, long amount)
        {
            bool changed = false;
            // The KPI's function decides completion: Equal needs the exact target, any other
            // function needs at least the target.
            var function = Data.GetKPIConfig(type).Function;
            foreach (var data in Data.MissionDatas)
            {
                // Only accepted missions move; completed ones are skipped, so a mission's rewards
                // are given once.
                if (data.Type != type || !save.missions.TryGetValue(data.MissionID, out var mission) || mission.state != MissionState.Accept)
                {
                    continue;
                }
                mission.currentValue += amount;
                // With target 3 and current 2, adding 2 gives 4: the at-least rule completes it,
                // but Equal never will, and the mission stays accepted, counting past its target.
                bool done = function == KPICompleteFunction.Equal ? mission.currentValue == data.TargetValue : mission.currentValue >= data.TargetValue;
                if (done)
                {
                    mission.state = MissionState.Completed;
                    GiveRewards(data.Rewards, new List<Reward>());
                }
                // Set for every counted mission, completed or not, so the state is pushed whenever
                // any progress moved.
                changed = true;
            }
            return changed;
        }

        #endregion

        #region Pushes

        /// <summary>
        /// The end of a change: the save written, then the inventory, the state when the missions
        /// changed, and the player pushed.
        /// </summary>
        private void SaveAndPush(bool missionsChanged)
        {
            // Writing first means the file already holds the change when the client receives the
            // pushes.
            SavePlayer();
            PushInventory();
            if (missionsChanged)
            {
                PushState();
            }
            PushPlayer();
        }

        private void PushPlayer()
        {
            Client.PushPlayerData(Serialize(BuildPlayerMessage()));
        }

        private void PushInventory()
        {
            Client.PushInventoryData(Serialize(BuildInventoryMessage()));
        }

        private void PushState()
        {
            Client.PushStateData(Serialize(BuildStateMessage()));
        }

        /// <summary>
        /// Each push gets a new buffer, which the message writes itself into.
        /// </summary>
        private static NetBuffer Serialize(NetMessage message)
        {
            var buffer = new NetBuffer();
            message.Serialize(buffer);
            return buffer;
        }

        private PlayerMessage BuildPlayerMessage()
        {
            var message = new PlayerMessage
            {
                UserID = save.userID,
                Username = save.userName,
                UserIcon = save.userIcon,
                Gold = save.gold,
                Diamond = save.diamond,
                DoubleIncomeDate = save.doubleIncomeDate,
            };
            // HeartState and LevelState are filled in on the message's own sub-objects rather than
            // assigned.
            message.HeartState.Capacity = save.heartCapacity;
            message.HeartState.Amount = save.heart;

            var levelData = Data.GetLevelData(save.level, save.round);
            var levelState = message.LevelState;
            levelState.Level = save.level;
            levelState.Round = save.round;
            // With no level data for this level and round, the scene name goes out null and the
            // total completion as 0.
            levelState.SceneName = levelData?.LevelSceneName;
            levelState.TotalCompletion = levelData?.TotalCompletion ?? 0f;
            levelState.Completion = GetCompletion();
            // Floors with a negative level are left out of the count.
            levelState.FloorCount = save.floors.Count(x => x.level >= 0);
            return message;
        }

        private InventoryMessage BuildInventoryMessage()
        {
            var message = new InventoryMessage();
            foreach (var floor in save.floors)
            {
                // Keyed by instanceID, which CreateFloors draws from the save's counter, so keys
                // within one save are distinct.
                message.FloorItems.Add(floor.instanceID, new FloorItem
                {
                    InstanceID = floor.instanceID,
                    ItemID = floor.itemID,
                    Pos = floor.pos,
                    TargetLevel = floor.targetLevel,
                    IsStairUp = floor.stairUp,
                    LastCollectTime = floor.lastCollectTime,
                    Level = floor.level,
                    RealLevel = floor.realLevel,
                    CanCollect = floor.canCollect,
                });
            }
            foreach (var character in save.characters)
            {
                message.CharacterItems.Add(character.itemID, new CharacterItem
                {
                    ItemID = character.itemID,
                    State = character.state,
                    NewFlag = character.newFlag,
                });
            }
            foreach (var fragment in save.fragments)
            {
                message.FragmentItems.Add(fragment.Key, new FragmentItem { ItemID = fragment.Key, Count = fragment.Value });
            }
            // Only floors with a non-negative target level form stages, grouped by the y of their
            // position; for floors at y 2 with levels 1, -1 and 0, the stage has 3 floors in total
            // and 2 base floors.
            foreach (var stage in save.floors.Where(x => x.targetLevel >= 0).GroupBy(x => x.pos.y))
            {
                message.StageItems.Add(stage.Key, new StageItem
                {
                    Stage = stage.Key,
                    TotalBaseFloorCount = stage.Count(),
                    BaseFloorCount = stage.Count(x => x.level >= 0),
                });
            }
            return message;
        }

        private StateMessage BuildStateMessage()
        {
            var message = new StateMessage { EnterIndex = save.enterIndex };
            var now = TimeUtility.Now();
            // Walks the ad data, not the saved ads, so a saved ad missing from the data is not
            // sent; GetAdSave supplies the saved entry for each one.
            foreach (var data in Data.AdvertisementItems)
            {
                var ad = GetAdSave(data, now);
                // An ad stays available while daily counting is off or its views are under the
                // limit: with DailyCount 5, a viewCount of 4 is Available and 5 is Unavailable.
                message.AdItemStates.Add(data.ItemID, new AdvertisementItemState
                {
                    ViewCount = ad.viewCount,
                    TotalViewCount = ad.totalViewCount,
                    StartTime = ad.startTime,
                    MissionState = !data.EnableDailyCount || ad.viewCount < data.DailyCount ? AdMissionState.Available : AdMissionState.Unavailable,
                    ItemState = InCountdown(data, ad, now) ? AdsItemState.CountDown : AdsItemState.Ready,
                });
            }
            foreach (var mission in save.missions)
            {
                var item = new MissionMessage { State = mission.Value.state, CurrentValue = mission.Value.currentValue };
                // A mission ID in both tables is sent only as an unlock mission, and one in
                // neither table is not sent.
                if (Data.unlockMissionDictionary.ContainsKey(mission.Key))
                {
                    message.UnlockMissions.Add(mission.Key, item);
                }
                else if (Data.achievementMissionDataDictionary.ContainsKey(mission.Key))
                {
                    message.AchievementMissions.Add(mission.Key, item);
                }
            }
            return message;
        }

        #endregion

        class Nested
        {
            internal static readonly LocalServerService instance = new LocalServerService();
        }
    }
}
