/*
 * Drives one buildable floor tile in a grid. It reads a level-indexed list of prefab names from
 * floor data, shows the prefab for its current level under entityRoot, and adds or removes
 * pathfinding blocks in FloorEntityManager by level. Awake turns the inspector arrays into
 * per-level lookups and subscribes to OnLevelChanged on each other tile named as an upgrade
 * prerequisite, so a neighbour's level change re-runs this tile's upgrade check. Start calls Init,
 * which loads data and sets the starting level from the bag's FloorItemModel, or from initLevel in
 * debug mode. Clicks, StartUpgrade/CompleteUpgrade calls and CD triggers then drive the hint
 * objects and animators, and OnDestroy removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Clicks arrive through IPointerClickHandler, and CheckUpgradeState enables selectCollider
    /// only while the next level is reachable.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class FloorEntity : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Upgrading this tile to targetLevel needs targetEntity to be at least targetEntityLevel.
        /// Entries with a null target, or a target at this tile's own posInt, are dropped in Awake.
        /// </summary>
        [Serializable]
        public class FloorUpgradeConfig
        {
            public int targetLevel;
            public FloorEntity targetEntity;
            public int targetEntityLevel;
        }

        /// <summary>
        /// Cells to block once the tile reaches exactly targetLevel; CheckBlock unblocks them again
        /// at any higher level.
        /// </summary>
        [Serializable]
        public class FloorBlockConfig
        {
            public int targetLevel;
            public List<Vector3Int> blockPaths;
        }

        /// <summary>
        /// Local rotation for the prefab shown at targetLevel; when several entries share a level,
        /// only the first is kept.
        /// </summary>
        [Serializable]
        public class FloorRotConfig
        {
            public int targetLevel;
            public Vector3 euler;
        }

        /// <summary>
        /// Position of the upgrade hint while the tile is at targetLevel (the current level, not
        /// the next one); the first entry per level wins.
        /// </summary>
        [Serializable]
        public class UpgradingHintConfig
        {
            public int targetLevel;
            public Vector3 offset;
        }

        /// <summary>
        /// Stays -1 until SetLevel first shows a prefab.
        /// </summary>
        public int CurLevel => curLevel;
        public FloorUpgradeState UpgradeState { get; private set; }
        public bool CanUpgrade { get; private set; }
        /// <summary>
        /// Grid key used to look up the bag's FloorItemModel and the building config, and passed to
        /// the manager on selection.
        /// </summary>
        public Vector3Int posInt;
        public Vector3 position;
        public Vector3 uiOffset;
        /// <summary>
        /// Key into floor data for this tile's prefab names and icons.
        /// </summary>
        public string itemID;
        /// <summary>
        /// Read only in debug mode, as the starting level.
        /// </summary>
        public int initLevel;
        public int needFloorCount;

        [Header("升级条件")]
        public FloorUpgradeConfig[] upgradeConfigs;

        [Header("地形阻挡")]
        public FloorBlockConfig[] blockPaths;

        [Header("摆放角度")]
        public FloorRotConfig[] rotConfigs;

        [Header("升级提示位置")]
        public UpgradingHintConfig[] upgradeHintConfigs;

        [Header("")]
        public Transform entityRoot;

        public Collider selectCollider;
        public Animator upgradeAnimator;


        /// <summary>
        /// -1 means no prefab is shown; Select then skips the select hint, and CheckUpgradeState
        /// tests level 0.
        /// </summary>
        private int curLevel = -1;
        /// <summary>
        /// Prefab names indexed by level; Count is the upper bound for SetLevel and CheckUpgrade.
        /// </summary>
        private List<string> entityIDs;
        private GameObject curEntity;

        private Dictionary<int, List<FloorUpgradeConfig>> upgradeDictionary;
        /// <summary>
        /// Cells to block, keyed by level; CheckBlock depends on walking these keys in ascending
        /// order.
        /// </summary>
        private Dictionary<int, List<Vector3Int>> blockDictionary;
        private Dictionary<int, FloorRotConfig> rotConfigDictionary;
        private Dictionary<int, UpgradingHintConfig> upgradeHintDictionary;

        /// <summary>
        /// Hint objects are created on first show, parented under entityRoot, and reused after
        /// that.
        /// </summary>
        private GameObject upgradeHint;
        private GameObject selectHint;
        private GameObject upgradingHint;
        private GameObject completeHint;

        /// <summary>
        /// Animator of the current level's prefab, refreshed on every SetLevel; the CD methods do
        /// nothing while it is null.
        /// </summary>
        private Animator prefabAnimator;
        /// <summary>
        /// Set at the start of Init; until then CheckUpgradeState returns at once, so neighbour
        /// events that come before this tile's Start are ignored.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Raised by SetLevel after curLevel changes; its argument is the init flag. Tiles that
        /// list this one as a prerequisite subscribe to it in their Awake.
        /// </summary>
        internal Action<bool> OnLevelChanged;  // param:init

        /// <summary>
        /// Stays null in debug mode or when the bag has no model at posInt.
        /// </summary>
        internal FloorItemModel floorModel;
        private bool enableDebug;

        private const string upgradeAnim = "Upgrade";
        /// <summary>
        /// Rich text: {0} is an icon sprite name drawn as a quad, {1} the required count.
        /// </summary>
        private const string iconFormat = "<color=\"#00000000\"><quad name={0} size=70 offsety=-6 scale=1 mode=1 /></color> X {1}";

        /// <summary>
        /// Runs before any Start, so every prerequisite subscription exists before any tile's Init
        /// calls SetLevel.
        /// </summary>
        private void Awake()
        {
            if (!upgradeAnimator)
            {
                upgradeAnimator = GetComponentInChildren<Animator>();
            }

            if (entityRoot == null)
            {
                entityRoot = transform;
            }

            if (selectCollider == null)
            {
                selectCollider = GetComponentInChildren<Collider>();
            }

            // 解锁条件
            upgradeDictionary = new Dictionary<int, List<FloorUpgradeConfig>>();
            for (int i = 0; i < upgradeConfigs.Length; i++)
            {
                // A self-reference is skipped as well as a null one, so a tile never listens to
                // its own level changes.
                if (upgradeConfigs[i].targetEntity == null || upgradeConfigs[i].targetEntity.posInt == posInt) continue;

                upgradeConfigs[i].targetEntity.OnLevelChanged += CheckUpgradeState;

                int upgradeLevel = upgradeConfigs[i].targetLevel;
                if (upgradeDictionary.ContainsKey(upgradeLevel))
                {
                    upgradeDictionary[upgradeLevel].Add(upgradeConfigs[i]);
                }
                else
                {
                    upgradeDictionary.Add(upgradeLevel, new List<FloorUpgradeConfig> { upgradeConfigs[i] });
                }
            }

            blockDictionary = new Dictionary<int, List<Vector3Int>>();
            for (int i = 0; i < blockPaths.Length; i++)
            {
                int blockLevel = blockPaths[i].targetLevel;
                // Empty lists are skipped so they create no key that CheckBlock would walk over.
                if (blockPaths[i].blockPaths.Count == 0) continue;
                
                if (blockDictionary.ContainsKey(blockLevel))
                {
                    blockDictionary[blockLevel].AddRange(blockPaths[i].blockPaths);
                }
                else
                {
                    blockDictionary.Add(blockLevel, new List<Vector3Int>(blockPaths[i].blockPaths));
                }
            }

            // 按照level的大小排序
            blockDictionary = blockDictionary.OrderBy(a => a.Key).ToDictionary(a => a.Key, a => a.Value);

            rotConfigDictionary = new Dictionary<int, FloorRotConfig>();
            for (int i = 0; i < rotConfigs.Length; i++)
            {
                // For duplicate levels the first config wins.
                if (!rotConfigDictionary.ContainsKey(rotConfigs[i].targetLevel))
                {
                    rotConfigDictionary.Add(rotConfigs[i].targetLevel, rotConfigs[i]);
                }
            }

            upgradeHintDictionary = new Dictionary<int, UpgradingHintConfig>();
            for (int i = 0; i < upgradeHintConfigs.Length; i++)
            {
                if (!upgradeHintDictionary.ContainsKey(upgradeHintConfigs[i].targetLevel))
                {
                    upgradeHintDictionary.Add(upgradeHintConfigs[i].targetLevel, upgradeHintConfigs[i]);
                }
            }
        }

        private void Start()
        {
            // The flag has to be read before Init, because Init chooses its data source from it.
            enableDebug = FloorEntityManager.Instance.enableDebug;
            Init();
        }

        private void Init()
        {
            initialized = true;

            entityIDs = new List<string>();

            // If no data is found the tile is never registered or leveled, and entityIDs stays
            // empty, so a later CheckUpgrade returns false.
            FloorData floor = enableDebug ? LoadFloorData() : GameDataSet.Instance.GetFloorData(itemID);
            if (floor == null) return;

            entityIDs.AddRange(floor.PrefabNames);
            FloorEntityManager.Instance.AddEntity(this);

            if (enableDebug)
            {
                SetLevel(initLevel);
            }
            else
            {
                // Converts the grid position to the bag's key type.
                Vec3PosInt pathPosInt = posInt;
                if (BagManager.Instance.FloorItemModels.TryGetValue(pathPosInt, out floorModel))
                {
                    floorModel.floorEntity = this;
                    // init:true makes level 0 show its real prefab instead of baseFloorHint, and
                    // tells listeners this is the initial load.
                    SetLevel(floorModel.Level, init: true);

                    // A nest-message RealLevel ahead of its Level restores the complete hint when
                    // the tile loads.
                    if (floorModel.NestMessage.RealLevel > floorModel.NestMessage.Level)
                    {
                        ShowCompleteHint(true);
                    }

                    // Puts the prefab's animator into the collect-ready or countdown state to
                    // match the saved model.
                    if (floorModel.NestMessage.CanCollect)
                    {
                        EndCD();
                    }
                    else
                    {
                        StartCD();
                    }
                }
            }

            // Runs even when no model was found, so the collider and hints still match the
            // prerequisites.
            CheckUpgradeState();
        }

        private void OnDestroy()
        {
            Release();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enableDebug)
            {
                // Each debug click moves up one level; past the last prefab SetLevel changes only
                // the blocks.
                SetLevel(curLevel + 1);
                return;
            }

            // Clicks are ignored while upgrading or at max level, or on a tile with no model.
            if (floorModel == null || UpgradeState == FloorUpgradeState.MaxLevel || UpgradeState == FloorUpgradeState.Upgrading) return;

            // A model whose RealLevel differs from its Level turns the click into collecting the
            // finished upgrade instead of selecting.
            if (floorModel.RealLevel != floorModel.Level)
            {
                floorModel.UpgradeCompletedCommand.Execute();
                return;
            }

            floorModel.SelectCommand.Execute();
            Select(true);
        }

        private void SetLevel(int level, bool init = false)
        {
            // Runs before the range check, so blocks are updated even for a level that has no
            // prefab.
            CheckBlock(level);

            if (level < 0 || level >= entityIDs.Count) return;
            GameObject prefab = FloorEntityManager.Instance.GetFloorPrefab(entityIDs[level]);
            if (prefab == null) return;

            if (curEntity != null)
            {
                Destroy(curEntity);
            }

            // A level-0 set outside initial load shows the manager's baseFloorHint in place of the
            // prefab, though the prefab still has to resolve. Example: CompleteUpgrade(0) shows
            // baseFloorHint, while Init with level 0 shows entityIDs[0].
            if (init == false && level == 0)
            {
                curEntity = Instantiate(FloorEntityManager.Instance.baseFloorHint);
            }
            else
            {
                curEntity = Instantiate(prefab);
            }

            // Local position and scale are reset under entityRoot; rotation is overridden only
            // when a FloorRotConfig exists for this level.
            curEntity.transform.SetParent(entityRoot);
            curEntity.transform.localPosition = Vector3.zero;
            curEntity.transform.localScale = Vector3.one;

            if (rotConfigDictionary.TryGetValue(level, out FloorRotConfig rotConfig))
            {
                curEntity.transform.localRotation = Quaternion.Euler(rotConfig.euler);
            }

            prefabAnimator = curEntity.GetComponentInChildren<Animator>();

            // Assigned before the event so listeners reading CurLevel see the new level.
            curLevel = level;

            OnLevelChanged?.Invoke(init);
            CheckUpgradeState();
        }

        /// <summary>
        /// Walks the levels in ascending order: cells of lower levels are unblocked, cells of
        /// exactly this level are blocked, and higher levels are left alone. Example: keys 0, 2, 5
        /// and level 3 unblock the cells of 0 and 2, then stop at 5 without blocking anything;
        /// level 2 unblocks 0, blocks 2 and stops.
        /// </summary>
        public void CheckBlock(int level)
        {
            FloorEntityManager floorEntityManager = FloorEntityManager.Instance;
            foreach (KeyValuePair<int, List<Vector3Int>> keyValuePair in blockDictionary)
            {
                if (keyValuePair.Key > level)
                {
                    break;
                }
                else if (keyValuePair.Key == level)
                {
                    foreach (Vector3Int posInt in keyValuePair.Value)
                    {
                        floorEntityManager.AddBlock(posInt);
                    }
                    break;
                }
                else
                {
                    foreach (Vector3Int posInt in keyValuePair.Value)
                    {
                        floorEntityManager.RemoveBlock(posInt);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when targetLevel has no prefab and true when it has no prerequisites;
        /// otherwise each prerequisite must be met. Debug mode compares the target tile's CurLevel;
        /// otherwise it compares the bag model's NestMessage.Level, and a target with no model
        /// counts as met.
        /// </summary>
        private bool CheckUpgrade(int targetLevel)
        {
            if (targetLevel < 0 || targetLevel >= entityIDs.Count)
            {
                return false;
            }

            if (!upgradeDictionary.TryGetValue(targetLevel, out List<FloorUpgradeConfig> configs))
            {
                return true;
            }

            foreach (FloorUpgradeConfig config in configs)
            {
                if (enableDebug)
                {
                    if (config.targetEntity.CurLevel < config.targetEntityLevel)
                    {
                        return false;
                    }
                }
                else
                {
                    if (BagManager.Instance.FloorItemModels.TryGetValue(config.targetEntity.posInt, out FloorItemModel floorModel))
                    {
                        if (floorModel.NestMessage.Level < config.targetEntityLevel)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Also the OnLevelChanged handler for prerequisite tiles; its init argument is not used.
        /// It tests whether the next level is reachable, asks the model to refresh, gates clicks
        /// through the collider, and updates the hint.
        /// </summary>
        private void CheckUpgradeState(bool init = false)
        {
            if (!initialized) return;

            CanUpgrade = CheckUpgrade(curLevel + 1);
            
            floorModel?.CheckUpgradeState();
            selectCollider.enabled = CanUpgrade;

            CheckHintPrefab(CanUpgrade);
        }

        /// <summary>
        /// Outside debug mode, once the tile is above level 0 and the model's Level has reached
        /// NestMessage.TargetLevel, every upgrade-related hint is destroyed. In debug mode the hint
        /// follows showHint directly.
        /// </summary>
        private void CheckHintPrefab(bool showHint)
        {
            if (!enableDebug)
            {
                if (curLevel > 0 && floorModel.Level >= floorModel.NestMessage.TargetLevel)
                {
                    if (upgradeHint)
                    {
                        Destroy(upgradeHint);
                    }

                    if (upgradingHint)
                    {
                        Destroy(upgradingHint);
                    }

                    if (selectHint)
                    {
                        Destroy(selectHint);
                    }
                    return;
                }

                // While a finished upgrade waits to be collected, or with no model, the upgrade
                // hint is left as it is.
                if (floorModel == null || floorModel.Level < floorModel.RealLevel)
                {
                    return;
                }
            }

            ShowUpgradeHint(showHint);
        }

        /// <summary>
        /// Unsubscribes from every tile subscribed to in Awake, since upgradeDictionary holds
        /// exactly those configs.
        /// </summary>
        private void Release()
        {
            if (upgradeDictionary.Count > 0)
            {
                foreach (KeyValuePair<int, List<FloorUpgradeConfig>> keyValuePair in upgradeDictionary)
                {
                    foreach (FloorUpgradeConfig config in keyValuePair.Value)
                    {
                        config.targetEntity.OnLevelChanged -= CheckUpgradeState;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole container and returns the first entry whose ItemID matches exactly, or
        /// null.
        /// </summary>
        public FloorData LoadFloorData()
        {
            FloorDataContainer container = DataManager.Instance.Load<FloorDataContainer>("Common/FloorData");
            foreach (FloorData floor in container.FloorDatas)
            {
                if (string.Equals(floor.ItemID, itemID))
                {
                    return floor;
                }
            }
            return null;
        }

        /// <summary>
        /// Selecting tells the manager about posInt; deselecting only hides the hint. Before any
        /// level is shown, no hint is touched.
        /// </summary>
        public void Select(bool selected)
        {
            if (selected)
            {
                FloorEntityManager.Instance.SelectEntity(posInt);
            }

            if (curLevel == -1) return;

            ShowSelectHint(selected);
        }

        /// <summary>
        /// The Upgrading state makes OnPointerClick ignore clicks. Level -1 only hides the upgrade
        /// hint; any other level also swaps the select hint for the upgrading hint.
        /// </summary>
        public void StartUpgrade(int level)
        {
            UpgradeState = FloorUpgradeState.Upgrading;

            if (level == -1)
            {
                ShowUpgradeHint(false);
            }
            else
            {
                ShowUpgradeHint(false);
                ShowSelectHint(false);
                ShowUpgradingHint(true);
            }
        }

        /// <summary>
        /// Becomes MaxLevel when level equals the nest message's TargetLevel, otherwise None. Hints
        /// are reset every time; when the level is unchanged nothing else happens, and level 0 is
        /// shown without animation, effects or sound.
        /// </summary>
        public void CompleteUpgrade(int level, bool showComplete = false)
        {
            if (level == floorModel.NestMessage.TargetLevel)
            {
                UpgradeState = FloorUpgradeState.MaxLevel;
            }
            else
            {
                UpgradeState = FloorUpgradeState.None;
            }

            ShowSelectHint(false);
            ShowUpgradingHint(false);
            ShowCompleteHint(showComplete);

            if (level == curLevel) return;

            SetLevel(level);

            if (level == 0) return;

            ShowUpgradeAnim();
            ShowEffects(level);

            if (GameAudioManager.Instance) GameAudioManager.Instance.PlaySingleAudio(AudioName.BuildCompleted);
        }

        /// <summary>
        /// Re-sets the current level with init:true, so a level-0 tile swaps baseFloorHint for its
        /// real prefab; listeners get OnLevelChanged again.
        /// </summary>
        public void BaseFloorCompleted()
        {
            if (GameAudioManager.Instance) GameAudioManager.Instance.PlaySingleAudio(AudioName.BuildCompleted);
            SetLevel(curLevel, true);
            ShowEffects(curLevel);
        }

        /// <summary>
        /// The general effect plays at any level, and firstCompleteEffect only from level 1 up;
        /// each spawns at the tile using its prefab's own rotation.
        /// </summary>
        private void ShowEffects(int level)
        {
            if (FloorEntityManager.Instance.completeEffect)
            {
                ParticlePool.Instance.CreateFx(FloorEntityManager.Instance.completeEffect, transform.position, FloorEntityManager.Instance.completeEffect.transform.rotation);
            }

            if (level >= 1 && FloorEntityManager.Instance.firstCompleteEffect)
            {
                ParticlePool.Instance.CreateFx(FloorEntityManager.Instance.firstCompleteEffect, transform.position, FloorEntityManager.Instance.firstCompleteEffect.transform.rotation);
            }
        }

        private void ShowUpgradeAnim()
        {
            if (upgradeAnimator == null) return;
            upgradeAnimator.SetTrigger(upgradeAnim);
        }

        /// <summary>
        /// Builds the requirement label for upgrading to level. The first unmet prerequisite (one
        /// with targetEntityLevel above 0) wins and shows that tile's icon with count 1. Unlike
        /// CheckUpgrade, this compares the target's CurLevel in every mode.
        /// </summary>
        public string GetUpgradeOption(int level)
        {
            if (upgradeDictionary.TryGetValue(level, out List<FloorUpgradeConfig> configs))
            {
                foreach (FloorUpgradeConfig config in configs)
                {
                    if (config.targetEntity.CurLevel < config.targetEntityLevel && config.targetEntityLevel > 0)
                    {
                        FloorData floor = GameDataSet.Instance.GetFloorData(config.targetEntity.itemID);
                        if (floor != null)
                        {
                            // The icon index is clamped to the last icon: with 3 icons and
                            // targetEntityLevel 5 it uses index 2.
                            return string.Format(iconFormat, floor.IconName[Mathf.Min(floor.IconName.Count - 1, config.targetEntityLevel)], 1);
                        }
                    }
                }
            }

            // Otherwise it falls back to the base-floor cost from the building config, with the
            // base floor's first icon or an empty name. It returns null when neither applies.
            if (FloorEntityManager.Instance.BuildingConfigDictionary.TryGetValue(posInt, out FloorConfig config2))
            {
                if (config2.baseOptions == null) return null;

                FloorData floor = GameDataSet.Instance.GetFloorData(floorModel.NestData.BaseFloorID);

                return string.Format(iconFormat, floor.IconName.Count > 0 ? floor.IconName[0] : string.Empty, config2.baseOptions[level].Count);
            }

            return null;
        }

        /// <summary>
        /// Uses the same unmet test as GetUpgradeOption and returns the first blocking tile, or
        /// null.
        /// </summary>
        public FloorEntity NeedAdvanceFloor(int level)
        {
            if (upgradeDictionary.TryGetValue(level, out List<FloorUpgradeConfig> configs))
            {
                foreach (FloorUpgradeConfig config in configs)
                {
                    if (config.targetEntity.CurLevel < config.targetEntityLevel && config.targetEntityLevel > 0)
                    {
                        return config.targetEntity;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// On every show the hint moves to the current level's offset if one is set; otherwise it
        /// stays where it was last placed, which starts at zero. Hiding a hint that was never
        /// created does nothing.
        /// </summary>
        private void ShowUpgradeHint(bool show)
        {
            if (show)
            {
                if (!upgradeHint)
                {
                    upgradeHint = Instantiate(FloorEntityManager.Instance.buildHint);
                    upgradeHint.transform.SetParent(entityRoot);
                    upgradeHint.transform.localPosition = Vector3.zero;
                    upgradeHint.transform.localScale = Vector3.one;
                }

                if (upgradeHintDictionary.ContainsKey(curLevel))
                {
                    upgradeHint.transform.localPosition = upgradeHintDictionary[curLevel].offset;
                }

                upgradeHint.SetActive(show);
            }
            else
            {
                if (!upgradeHint) return;
                upgradeHint.SetActive(show);
            }
        }

        private void ShowSelectHint(bool show)
        {
            if (show)
            {
                if (!selectHint)
                {
                    selectHint = Instantiate(FloorEntityManager.Instance.selectHint);
                    selectHint.transform.SetParent(entityRoot);
                    selectHint.transform.localPosition = Vector3.zero;
                    selectHint.transform.localScale = Vector3.one;
                }

                selectHint.SetActive(show);
            }
            else
            {
                if (!selectHint) return;
                selectHint.SetActive(show);
            }
        }

        private void ShowUpgradingHint(bool show)
        {
            if (show)
            {
                if (!upgradingHint)
                {
                    upgradingHint = Instantiate(FloorEntityManager.Instance.upgradingHint);
                    upgradingHint.transform.SetParent(entityRoot);
                    upgradingHint.transform.localPosition = Vector3.zero;
                    upgradingHint.transform.localScale = Vector3.one;
                }

                upgradingHint.SetActive(show);
            }
            else
            {
                if (!upgradingHint) return;
                upgradingHint.SetActive(show);
            }
        }

        /// <summary>
        /// Unlike the other hints, hiding destroys this one, so the next show creates a fresh
        /// instance.
        /// </summary>
        private void ShowCompleteHint(bool show)
        {
            if (show)
            {
                if (!completeHint)
                {
                    completeHint = Instantiate(FloorEntityManager.Instance.completeHint);
                    completeHint.transform.SetParent(entityRoot);
                    completeHint.transform.localPosition = Vector3.zero;
                    completeHint.transform.localScale = Vector3.one;
                }

                completeHint.SetActive(show);
            }
            else
            {
                if (!completeHint) return;

                completeHint.SetActive(show);

                if (completeHint)
                {
                    Destroy(completeHint);
                }
            }
        }

        public void SetCD(float time)
        {
            if (prefabAnimator == null) return;
            // The speed is the inverse of the CD time: a time of 4 gives a speed of 0.25. The
            // division is done in float, so a time of 0 gives infinity rather than an exception.
            prefabAnimator.SetFloat("Speed", 1 / time);
        }

        public void StartCD()
        {
            if (prefabAnimator == null) return;
            prefabAnimator.SetTrigger("StartCD");
        }

        public void EndCD()
        {
            if (prefabAnimator == null) return;
            prefabAnimator.SetTrigger("EndCD");
        }

        public void Complete()
        {
            if (prefabAnimator == null) return;
            prefabAnimator.SetTrigger("Complete");
        }
    }
}
