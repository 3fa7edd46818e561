/*
 * Loads the game's config tables once from Unity Resources text assets, deserializes them with
 * Json.NET and the shared GameDataJson settings, and answers lookups from them. The first read of
 * Instance builds a new set, runs Load to fill every list and dictionary, and only then stores it.
 * Tables keyed by an ID go into dictionaries through Fill, while the tables keyed by level and
 * round stay as lists that are scanned in order. After reading, ads are indexed a second time by
 * category, and missions are split by whether their category is Unlock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravetix.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The config tables, read from the JSON files of Resources on first use. The lookups return
    /// null for an unknown key.
    /// </summary>
    public class GameDataSet
    {
        /// <summary>
        /// Stays null until a Load has finished without throwing.
        /// </summary>
        private static GameDataSet instance;

        /// <summary>
        /// Reads the tables the first time; a missing or broken table throws.
        /// </summary>
        public static GameDataSet Instance
        {
            get
            {
                if (instance == null)
                {
                    // The set is stored only after Load returns, so a table that throws leaves
                    // instance null and the next access loads everything again instead of handing
                    // out a half-filled set.
                    var dataSet = new GameDataSet();
                    dataSet.Load();
                    instance = dataSet;
                }
                return instance;
            }
        }

        /// <summary>
        /// Load sets this last, and Instance returns only after Load, so a set reached through
        /// Instance reads true.
        /// </summary>
        public bool Initialized { get; private set; }

        public GameConfig Config { get; private set; }

        /// <summary>
        /// Keyed by the ad's category and built in Load from the ad table; because Add throws on a
        /// repeated key, two ads with the same category stop the load.
        /// </summary>
        public Dictionary<AdCategory, AdvertisementItem> advertisementItemCategoryDictionary = new Dictionary<AdCategory, AdvertisementItem>();
        /// <summary>
        /// Keyed by MissionID; holds only the missions whose category is Unlock.
        /// </summary>
        public Dictionary<int, MissionItemData> unlockMissionDictionary = new Dictionary<int, MissionItemData>();
        /// <summary>
        /// Holds every mission whose category is not Unlock, so a MissionID may appear once here
        /// and once in the unlock dictionary.
        /// </summary>
        public Dictionary<int, MissionItemData> achievementMissionDataDictionary = new Dictionary<int, MissionItemData>();

        /// <summary>
        /// Fill adds with Add, so a repeated key in any of these tables throws ArgumentException
        /// and the load fails.
        /// </summary>
        private readonly Dictionary<string, AdvertisementItem> advertisementItemDictionary = new Dictionary<string, AdvertisementItem>();
        private readonly Dictionary<string, FloorData> floorDictionary = new Dictionary<string, FloorData>();
        private readonly Dictionary<string, CharacterData> characterDictionary = new Dictionary<string, CharacterData>();
        private readonly Dictionary<string, CurrencyItemData> currencyDictionary = new Dictionary<string, CurrencyItemData>();
        private readonly Dictionary<string, HeartItemData> heartDictionary = new Dictionary<string, HeartItemData>();
        private readonly Dictionary<string, FragmentItemData> fragmentDictionary = new Dictionary<string, FragmentItemData>();
        /// <summary>
        /// A KPIType with no entry here still gets a config from GetKPIConfig.
        /// </summary>
        private readonly Dictionary<KPIType, KPIConfig> kpiDictionary = new Dictionary<KPIType, KPIConfig>();
        private readonly Dictionary<string, DialogueData> dialogueDictionary = new Dictionary<string, DialogueData>();
        private readonly Dictionary<string, DialoguePartData> dialoguePartDictionary = new Dictionary<string, DialoguePartData>();
        private readonly Dictionary<string, SpeakerData> speakerDictionary = new Dictionary<string, SpeakerData>();
        /// <summary>
        /// Sorted by Level and then Round in Load; GetNextLevelData depends on that order.
        /// </summary>
        private List<LevelData> levels = new List<LevelData>();
        /// <summary>
        /// These lists keep file order and are searched with FirstOrDefault, so when two entries
        /// share a level and round the first one in the file wins.
        /// </summary>
        private List<BuildingFloorConfig> buildings = new List<BuildingFloorConfig>();
        private List<AirDropItemData> airDrops = new List<AirDropItemData>();
        private List<BranchMissionItemData> branchMissions = new List<BranchMissionItemData>();

        /// <summary>
        /// Live views over the dictionaries' values, in the dictionaries' enumeration order.
        /// </summary>
        public IEnumerable<CharacterData> CharacterDatas => characterDictionary.Values;
        public IEnumerable<FragmentItemData> FragmentDatas => fragmentDictionary.Values;
        public IEnumerable<AdvertisementItem> AdvertisementItems => advertisementItemDictionary.Values;

        /// <summary>
        /// The unlock missions, then the achievements.
        /// </summary>
        public IEnumerable<MissionItemData> MissionDatas => unlockMissionDictionary.Values.Concat(achievementMissionDataDictionary.Values);

        /// <summary>
        /// Private, so Instance is the only way a set is created.
        /// </summary>
        private GameDataSet()
        {
        }

        /// <summary>
        /// The first table that throws ends the load, leaving the later tables unread; the
        /// advertisement category index is built only after the Advertisements table has been read.
        /// </summary>
        private void Load()
        {
            Config = ReadTable<GameConfig>("GameConfig");
            // The sort makes play order independent of file order: entries (2,1), (1,3), (1,1)
            // become (1,1), (1,3), (2,1).
            levels = ReadTable<List<LevelData>>("Levels").OrderBy(x => x.Level).ThenBy(x => x.Round).ToList();
            buildings = ReadTable<List<BuildingFloorConfig>>("Buildings");
            airDrops = ReadTable<List<AirDropItemData>>("AirDrops");
            branchMissions = ReadTable<List<BranchMissionItemData>>("BranchMissions");
            Fill(floorDictionary, "Floors", (FloorData x) => x.ItemID);
            Fill(characterDictionary, "Characters", (CharacterData x) => x.ItemID);
            Fill(currencyDictionary, "Currencies", (CurrencyItemData x) => x.ItemID);
            Fill(heartDictionary, "Hearts", (HeartItemData x) => x.ItemID);
            Fill(fragmentDictionary, "Fragments", (FragmentItemData x) => x.ItemID);
            Fill(kpiDictionary, "KPIConfigs", (KPIConfig x) => x.Type);
            Fill(dialogueDictionary, "Dialogues", (DialogueData x) => x.ID);
            Fill(dialoguePartDictionary, "DialogueParts", (DialoguePartData x) => x.ID);
            Fill(speakerDictionary, "Speakers", (SpeakerData x) => x.ID);
            Fill(advertisementItemDictionary, "Advertisements", (AdvertisementItem x) => x.ItemID);
            // The category index is filled from the already loaded ID dictionary, so this loop has
            // to come after the Advertisements Fill.
            foreach (var item in advertisementItemDictionary.Values)
            {
                advertisementItemCategoryDictionary.Add(item.Category, item);
            }
            foreach (var mission in ReadTable<List<MissionItemData>>("Missions"))
            {
                // Any category other than Unlock, including ones added later, lands in the
                // achievement dictionary.
                if (mission.Category == MissionCategory.Unlock)
                {
                    unlockMissionDictionary.Add(mission.MissionID, mission);
                }
                else
                {
                    achievementMissionDataDictionary.Add(mission.MissionID, mission);
                }
            }
            Initialized = true;
        }

        /// <summary>
        /// Resources.Load takes the asset name without an extension; a missing asset or empty text
        /// throws FileNotFoundException, JSON that deserializes to null throws
        /// InvalidDataException, and malformed JSON throws Json.NET's own exception.
        /// </summary>
        private static T ReadTable<T>(string name)
        {
            var asset = Resources.Load<TextAsset>(name);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                throw new FileNotFoundException($"Data table {name} is missing from Resources.");
            }
            var table = JsonConvert.DeserializeObject<T>(asset.text, GameDataJson.Settings);
            if (table == null)
            {
                throw new InvalidDataException($"Data table {name} is empty.");
            }
            return table;
        }

        /// <summary>
        /// Reads a table as a list and indexes each row under the key the selector returns.
        /// </summary>
        private static void Fill<TKey, TValue>(Dictionary<TKey, TValue> dictionary, string name, System.Func<TValue, TKey> key)
        {
            foreach (var item in ReadTable<List<TValue>>(name))
            {
                dictionary.Add(key(item), item);
            }
        }

        /// <summary>
        /// A null key returns null before TryGetValue could throw ArgumentNullException; on a miss
        /// TryGetValue leaves value at its default, which is null for these class values.
        /// </summary>
        private static TValue Find<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key) where TValue : class
        {
            if (key == null)
            {
                return null;
            }
            dictionary.TryGetValue(key, out var value);
            return value;
        }

        #region Items

        public FloorData GetFloorData(string itemID)
        {
            return Find(floorDictionary, itemID);
        }

        public CharacterData GetCharacterData(string itemID)
        {
            return Find(characterDictionary, itemID);
        }

        public CurrencyItemData GetCurrencyItemData(string itemID)
        {
            return Find(currencyDictionary, itemID);
        }

        public HeartItemData GetHeartItemData(string itemID)
        {
            return Find(heartDictionary, itemID);
        }

        public FragmentItemData GetFragmentItemData(string itemID)
        {
            return Find(fragmentDictionary, itemID);
        }

        public AdvertisementItem GetAdvertisementItemData(string itemID)
        {
            return Find(advertisementItemDictionary, itemID);
        }

        public AdvertisementItem GetAdvertisementItemData(AdCategory category)
        {
            // An absent category leaves item null, so the caller gets null.
            advertisementItemCategoryDictionary.TryGetValue(category, out var item);
            return item;
        }

        /// <summary>
        /// The ad item played at an ad placement.
        /// </summary>
        public AdvertisementItem GetAdvertisementItemDataByScene(string adSceneID)
        {
            // A linear scan over all ads; the first one in dictionary order whose AdSceneID
            // matches wins, and null comes back when none matches.
            return advertisementItemDictionary.Values.FirstOrDefault(x => x.AdSceneID == adSceneID);
        }

        public KPIConfig GetKPIConfig(KPIType type)
        {
            kpiDictionary.TryGetValue(type, out var config);
            // An unconfigured type gets a new config each call, completing on GreaterOrEqual; it
            // is not stored, so changing it changes nothing in the set.
            return config ?? new KPIConfig { Type = type, Function = KPICompleteFunction.GreaterOrEqual };
        }

        #endregion

        #region Dialogues

        public DialogueData GetDialogueData(string id)
        {
            return Find(dialogueDictionary, id);
        }

        public DialoguePartData GetDialoguePartData(string id)
        {
            return Find(dialoguePartDictionary, id);
        }

        public SpeakerData GetSpeakerData(string id)
        {
            return Find(speakerDictionary, id);
        }

        #endregion

        #region Levels

        public LevelData GetLevelData(int level, int round)
        {
            // A linear scan of the sorted list; null when the pair is not in the table.
            return levels.FirstOrDefault(x => x.Level == level && x.Round == round);
        }

        /// <summary>
        /// The level after (level, round) in play order, or null after the last.
        /// </summary>
        public LevelData GetNextLevelData(int level, int round)
        {
            // Because levels is sorted, the first entry past (level, round) is the next one: with
            // (1,1), (1,2), (2,1), asking for (1,2) gives (2,1). It works even when (level, round)
            // itself is not in the table.
            return levels.FirstOrDefault(x => x.Level > level || (x.Level == level && x.Round > round));
        }

        public AirDropItemData GetAirDropData(int level, int round)
        {
            return airDrops.FirstOrDefault(x => x.Level == level && x.Round == round);
        }

        public BranchMissionItemData GetBranchMissionData(int level, int round, BranchMission mission)
        {
            return branchMissions.FirstOrDefault(x => x.Level == level && x.Round == round && x.Mission == mission);
        }

        /// <summary>
        /// The floors of a level's building; empty when the level has none.
        /// </summary>
        public IEnumerable<FloorConfig> GetBuildingFloors(int level, int round)
        {
            var building = buildings.FirstOrDefault(x => x.level == level && x.round == round);
            // The building's own list is returned, not a copy.
            return building == null ? Enumerable.Empty<FloorConfig>() : building.floorConfigs;
        }

        /// <summary>
        /// A fresh table of a level's building by cell, with each cell's world position and what
        /// each of its levels costs.
        /// </summary>
        public Dictionary<Vec3PosInt, FloorConfig> LoadBuildingConfig(int level, int round)
        {
            // A new dictionary each call, so a caller can change it without touching the loaded
            // tables.
            var result = new Dictionary<Vec3PosInt, FloorConfig>();
            var building = buildings.FirstOrDefault(x => x.level == level && x.round == round);
            if (building == null)
            {
                return result;
            }
            foreach (var config in building.floorConfigs)
            {
                // An unknown item ID gives null here, and each level's cost then becomes 0.
                var floor = GetFloorData(config.itemID);
                // Each entry is a new FloorConfig, and position scales the cell index by the
                // building's sizes: cell (2,3,1) with cellWidth 4 and floorHeight 3 lands at
                // (8,9,4).
                var copy = new FloorConfig
                {
                    posInt = config.posInt,
                    position = new Vector3(config.posInt.x * building.cellWidth, config.posInt.y * building.floorHeight, config.posInt.z * building.cellWidth),
                    itemID = config.itemID,
                    targetLevel = config.targetLevel,
                    initLevel = config.initLevel,
                    stairUp = config.stairUp,
                    baseOptions = new List<FloorBaseOption>(),
                };
                // One option for each level from 0 through targetLevel inclusive, so a target of 3
                // gives four entries whose index is the level.
                for (int i = 0; i <= config.targetLevel; i++)
                {
                    copy.baseOptions.Add(new FloorBaseOption { Count = floor == null ? 0 : floor.UpgradeCost.GetValue(i) });
                }
                // Add throws when two configs share a cell.
                result.Add(copy.posInt, copy);
            }
            return result;
        }

        #endregion
    }
}
