/*
 * Holds client-side game state as a lazily created singleton: a StateMessage filled from network
 * pushes, plus advertisement and mission models built from GameDataSet. CreateInstance must run
 * first. It creates stateMsg, subscribes to its change events and to ClientService's push event,
 * and builds the model dictionaries keyed by item ID or mission ID. Each pushed buffer is
 * deserialized into stateMsg, and the Add notifications its collections raise are routed to the
 * model with the matching key. ClearInstance undoes the subscriptions and releases and empties
 * every dictionary, so it needs a prior CreateInstance.
 */
namespace Dravetix.IdleZombie{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Dravetix.Data;
    using Dravetix.DataBinding;
    using Dravetix.LocalServer;

    public class GameStateManager 
    {
        /// <summary>
        /// Logger tagged with this class, found through reflection on the current method's
        /// declaring type.
        /// </summary>
        public static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #region 广告
        /// <summary>
        /// One model per advertisement category, keyed by ItemID; null until InitAdvertisementData
        /// runs.
        /// </summary>
        Dictionary<string,AdvertisementItemModel>adItemModelDic;
        public Dictionary<string, AdvertisementItemModel> AdItemModelDic => adItemModelDic;

        private void InitAdvertisementData()
        {
            GameDataSet gameDataSet = GameDataSet.Instance;
            
            //构建新字典
            adItemModelDic = new Dictionary<string, AdvertisementItemModel>();
            // Dictionary.Add throws ArgumentException if two categories share an ItemID.
            foreach (var item in gameDataSet.advertisementItemCategoryDictionary.Values)
            {
                AdvertisementItemModel model = new AdvertisementItemModel(item.ItemID);
                adItemModelDic.Add(item.ItemID, model);
            } 
        }

        /// <summary>
        /// Releases every model before emptying the dictionary.
        /// </summary>
        private void ReleaseAdvertisementData()
        {
            foreach (var kv in adItemModelDic)
            {
                kv.Value.Release();
            }
            adItemModelDic.Clear();
        }   

        /// <summary>
        /// Only Add is handled: each new item is cast to a string-to-AdvertisementItemState pair,
        /// and its state is given to the model with that key. Keys without a model, and every other
        /// action, change nothing.
        /// </summary>
        private void OnAdItemStatesCollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        AdvertisementItemModel tmpModel = null;
                        foreach (var item in args.NewItems)
                        {
                            KeyValuePair<string, AdvertisementItemState> kv = (KeyValuePair<string, AdvertisementItemState>)item;
                            if (adItemModelDic.TryGetValue(kv.Key, out tmpModel))
                            {
                                tmpModel.SetItemState(kv.Value);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Update:
                    break;
                case NotifyCollectionChangedAction.Close:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves the category to its advertisement data through GameDataSet, then looks up the
        /// model by that data's ItemID. Yields null if no model has that key.
        /// </summary>
        public AdvertisementItemModel GetAdvertisementItemModel(AdCategory catetory)
        {
            AdvertisementItemModel advertisement_item_model = null;
            AdvertisementItem ad_item =  GameDataSet.Instance.GetAdvertisementItemData(catetory);

            adItemModelDic.TryGetValue(ad_item.ItemID, out advertisement_item_model);

            return advertisement_item_model;
        }
        public AdvertisementItemModel GetAdvertisementItemModel(string itemID)
        {
            // Guards the lookup, since Dictionary.TryGetValue throws ArgumentNullException on a
            // null key. An empty ID also returns null without searching.
            if (string.IsNullOrEmpty(itemID))
                return null;
            AdvertisementItemModel model = null;
            adItemModelDic.TryGetValue(itemID, out model);
            return model;
        }
        #endregion

        #region 任务
        public Dictionary<int, MissionItemModel> AchievementMissionDictionary => achievementMissionDictionary;

        /// <summary>
        /// Each mission dictionary copies the keys of its GameDataSet counterpart and wraps each
        /// value in a new MissionItemModel.
        /// </summary>
        Dictionary<int, MissionItemModel> achievementMissionDictionary;
        Dictionary<int, MissionItemModel> unlockMissionDictionary;
        public Dictionary<int, MissionItemModel> UnlockMissionDictionary => unlockMissionDictionary;

        private void LoadUnlockMissions()
        {
            unlockMissionDictionary = new Dictionary<int, MissionItemModel>();
            foreach (var kv in GameDataSet.Instance.unlockMissionDictionary)
            {
                MissionItemModel model = new MissionItemModel(kv.Value);
                unlockMissionDictionary.Add(kv.Key, model);
            }
        }

        private void LoadAchievmentMissions()
        {
            achievementMissionDictionary = new Dictionary<int, MissionItemModel>();
            foreach (var kv in GameDataSet.Instance.achievementMissionDataDictionary)
            {
                MissionItemModel model = new MissionItemModel(kv.Value);
                achievementMissionDictionary.Add(kv.Key, model);
            }
        }

        private void LoadMainMissions()
        {
        }

        /// <summary>
        /// Subscribes on stateMsg, so it can only run after CreateInstance has created it.
        /// </summary>
        private void InitClientMissionData()
        {
            stateMsg.AchievementMissions.CollectionChanged += AchievementMissions_CollectionChanged;
            stateMsg.UnlockMissions.CollectionChanged += UnlockMissions_CollectionChanged;
            LoadUnlockMissions();
            LoadAchievmentMissions();
            LoadMainMissions();
        }

        private void ReleaseClientMissionData()
        {
            stateMsg.AchievementMissions.CollectionChanged -= AchievementMissions_CollectionChanged;
            stateMsg.UnlockMissions.CollectionChanged -= UnlockMissions_CollectionChanged;

            // Each model is released before the dictionary is cleared, so no released model stays
            // reachable through it.
            foreach (var mission in unlockMissionDictionary)
            {
                mission.Value.Release();
            }
            unlockMissionDictionary.Clear();
            foreach (var mission in achievementMissionDictionary)
            {
                mission.Value.Release();
            }
            achievementMissionDictionary.Clear();
        }

        /// <summary>
        /// Add entries are cast to int-to-MissionMessage pairs and pushed into the achievement
        /// model with the same mission ID. Unknown IDs are dropped and other actions are ignored.
        /// </summary>
        private void AchievementMissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in args.NewItems)
                    {
                        KeyValuePair<int, MissionMessage> kv = (KeyValuePair<int, MissionMessage>)item;
                        if (achievementMissionDictionary.ContainsKey(kv.Key))
                        {
                            achievementMissionDictionary[kv.Key].SetMessage(kv.Value);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Update:
                    break;
                case NotifyCollectionChangedAction.Close:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same routing as the achievement handler, but into the unlock models.
        /// </summary>
        private void UnlockMissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in args.NewItems)
                    {
                        KeyValuePair<int, MissionMessage> kv = (KeyValuePair<int, MissionMessage>)item;
                        if (unlockMissionDictionary.ContainsKey(kv.Key))
                        {
                            unlockMissionDictionary[kv.Key].SetMessage(kv.Value);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Update:
                    break;
                case NotifyCollectionChangedAction.Close:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Searches only the unlock missions, so an achievement mission ID returns null here.
        /// </summary>
        public MissionItemModel TryGetMissionModel(int missionID)
        {
            MissionItemModel mission = null;
            unlockMissionDictionary.TryGetValue(missionID, out mission);
            return mission;
        }
        #endregion

        #region Instance

        /// <summary>
        /// Null until CreateInstance runs; StateMsg exposes it to other code.
        /// </summary>
        StateMessage stateMsg;
        public StateMessage StateMsg => stateMsg;

        /// <summary>
        /// The nested class's static initializer creates the one shared instance on first access of
        /// Instance. The runtime runs that initializer only once, even under concurrent access.
        /// </summary>
        public static GameStateManager Instance
        {
            get {
                return Nested.instance;
            }
        }
        public GameStateManager()
        {
        }
        public void CreateInstance()
        {
            // stateMsg is created before any subscription because every handler below hangs off it
            // or writes into it.
            stateMsg = new StateMessage();
            stateMsg.PropertyChanged += StateMsg_PropertyChanged;
            stateMsg.AdItemStates.CollectionChanged += OnAdItemStatesCollectionChanged;
            // Without a ClientService no pushes arrive, so stateMsg keeps its initial values.
            if(ClientService.Instance != null)
                ClientService.Instance.PushStateDataEvent += client_PushStateDataEvent;

            InitAdvertisementData();
            InitClientMissionData();
        }
        
        public void ClearInstance()
        {
            stateMsg.PropertyChanged -= StateMsg_PropertyChanged;
            stateMsg.AdItemStates.CollectionChanged -= OnAdItemStatesCollectionChanged;
            if (ClientService.Instance != null)
                ClientService.Instance.PushStateDataEvent -= client_PushStateDataEvent;

            ReleaseAdvertisementData();
            ReleaseClientMissionData();
        }
        /// <summary>
        /// Change events that stateMsg raises while deserializing reach the handlers subscribed in
        /// CreateInstance.
        /// </summary>
        private void client_PushStateDataEvent(Lidgren.Network.NetBuffer buffer)
        {
            stateMsg.Deserialize(buffer);
        }
        #endregion

        /// <summary>
        /// Invoked when stateMsg reports EnterIndex; the null check skips the call when nothing is
        /// attached.
        /// </summary>
        Action OnEnterIndexChanged;
        private void StateMsg_PropertyChanged(object obj, string propertyName)
        {
            switch (propertyName)
            {
                case "EnterIndex":
                    if (OnEnterIndexChanged != null)
                        OnEnterIndexChanged();
                    break;
                default:
                    break;
            }
        }
        #region Nested

        class Nested
        {
            internal static readonly GameStateManager instance;
            static Nested() 
            {
                instance = new GameStateManager();
            }
        }
        #endregion
    }
}
