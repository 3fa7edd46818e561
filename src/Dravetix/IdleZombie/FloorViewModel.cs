/*
 * Drives the floor menu. It groups the player's floor models into stages, lists the floors of the
 * selected stage, picks one base floor to feature, and handles selecting, upgrading and finishing
 * upgrades. LoadData runs whenever the level, round or scene changes: it wires commands on every
 * floor model from BagManager, groups the models into stages by the y of their position, and links
 * each one to its scene entity by position. SelectStage then fills the per-stage lists and calls
 * CheckCurrentBaseFloor. Per-frame and per-second hooks refresh screen positions, floor states and
 * an upgrade cooldown, and server replies to collect checks release the floor's pending flag.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class FloorViewModel : BindableObject, IViewModel
    {
        public string ViewModel { get => "FloorViewModel"; }
        public ObservableList<FloorItemModel> CurItemModels { get => curItemModels; }
        public ObservableList<FloorItemModel> CompletedItemModels { get => completedItemModels; }
        public FloorItemModel CurrentModel
        {
            get => currentModel;
            set => SetProperty(ref currentModel, value);
        }
        public ObservableList<StageItemModel> StageItemModels { get => stageItemModels; }
        public BaseFloorItemModel BaseFloorModel
        {
            get => baseFloorModel;
            set => SetProperty(ref baseFloorModel, value);
        }
        public FloorItemModel ShowInfoModel
        {
            get => showInfoModel;
            set => SetProperty(ref showInfoModel, value);
        }

        #region Field
        private ObservableList<FloorItemModel> curItemModels = new ObservableList<FloorItemModel>();
        private ObservableList<FloorItemModel> completedItemModels = new ObservableList<FloorItemModel>();
        private ObservableList<StageItemModel> stageItemModels = new ObservableList<StageItemModel>();

        /// <summary>
        /// Maps a stage number (the y of a floor's position) to the floors at that height; LoadData
        /// rebuilds it.
        /// </summary>
        private Dictionary<int, List<FloorItemModel>> stageFloorDic = new Dictionary<int, List<FloorItemModel>>();
        private List<BaseFloorItemModel> baseFloorItemModels = new List<BaseFloorItemModel>();
        private List<FloorItemModel> stairItemModels = new List<FloorItemModel>();

        /// <summary>
        /// SelectStage returns at once when asked for a stage equal to this value.
        /// </summary>
        private int curStageNum = -1;
        private FloorItemModel currentModel;
        private BaseFloorItemModel baseFloorModel;
        private FloorItemModel showInfoModel = null;

        public ICommand CloseFloorInfoCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        /// <summary>
        /// Holds each base floor whose entity reports a floor to advance, paired with that floor's
        /// model; every CheckCurrentBaseFloor call refills it.
        /// </summary>
        private Dictionary<BaseFloorItemModel, FloorItemModel> advanceFloorDic = new Dictionary<BaseFloorItemModel, FloorItemModel>();

        private MainMenuViewModel mainMenuVM = null;

        /// <summary>
        /// Minimum seconds between accepted upgrade clicks; upgradeValid and upgradeTimer carry out
        /// the gate in Update and UpgradeFloor.
        /// </summary>
        private const float upgradeCD = .1f;
        private bool upgradeValid = false;
        private float upgradeTimer = 0f;
        #endregion

        #region Func
        public void Initialize()
        {
            CloseFloorInfoCommand = new RelayCommand(() => { ShowFloorInfo(false); });
            CloseCommand = new RelayCommand(ScreenManagerEx.Instance.PopState);
            ExitCommand = new RelayCommand(Close);

            ClientService.Instance.ReplyCheckFloorCollectEvent += Instance_ReplyCheckFloorCollectEvent;
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged += LevelState_PropertyChanged;
            TimeService.Instance.OnSecondEvent += CheckFloorState;

            // Screen positions are refreshed on every late update, floor states once a second and
            // the upgrade gate on every frame.
            UpdateMono.RegisterLateUpdate(this.ViewModel, UpdateScreenPos, TimeSpan.Zero);
            UpdateMono.RegisterUpdate(this.ViewModel, this.Update, TimeSpan.Zero);
            ScreenManagerEx.Instance.RegisterStateEvent(ScreenStates.FloorMenu, OnEnterFloorMenu);

            Localization.Instance.LanguageChanged += Instance_LanguageChanged;
        }

        public void Release()
        {
            ClientService.Instance.ReplyCheckFloorCollectEvent -= Instance_ReplyCheckFloorCollectEvent;
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged -= LevelState_PropertyChanged;
            if (TimeService.Instance)
            {
                TimeService.Instance.OnSecondEvent -= CheckFloorState;
            }
            UpdateMono.UnegisterLateUpdate(this.ViewModel);
            UpdateMono.UnegisterUpdate(this.ViewModel);
            if (ScreenManagerEx.Instance)
            {
                ScreenManagerEx.Instance.UnregisterStateEvent(ScreenStates.FloorMenu, OnEnterFloorMenu);
            }
            Localization.Instance.LanguageChanged -= Instance_LanguageChanged;
        }

        private void Instance_LanguageChanged()
        {
            BaseFloorModel?.ChangeLanguage();
        }

        public void Close()
        {
            MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.No);
        }

        public void LoadData()
        {
            CurrentModel = null;
            Dictionary<UnityEngine.Vector3Int, FloorEntity> entityDic = FloorEntityManager.Instance?.FloorEntityDictionary;
            stageFloorDic.Clear();
            StageItemModels.Clear();

            //init level floor models
            foreach (KeyValuePair<Vec3PosInt, FloorItemModel> item in BagManager.Instance.FloorItemModels)
            {
                // The lambdas capture the foreach variable, which is a new variable on each
                // iteration, so each command acts on its own floor.
                item.Value.SelectCommand = new RelayCommand(() => { SelectFloor(item.Value); });
                item.Value.UpgradeCommand = new RelayCommand(() => { UpgradeFloor(item.Value); });
                item.Value.UpgradeCompletedCommand = new RelayCommand(() => { SyncFloorLevel(item.Value); });
                // LoadData passes true to UpdateState, while the per-second CheckFloorState passes
                // false.
                item.Value.UpdateState(true);
                item.Value.SetStageMessage();
                item.Value.RefreshRedPoint();
                item.Value.RefreshAbilityValue();
                item.Value.baseItemModel = new BaseFloorItemModel(item.Value);
                // Floors that share a y coordinate form one stage; the first floor seen at a new y
                // also creates that stage's toggle model.
                int item2 = item.Key.y;
                if (stageFloorDic.ContainsKey(item2))
                {
                    stageFloorDic[item2].Add(item.Value);
                }
                else
                {
                    stageFloorDic.Add(item2, new List<FloorItemModel> { item.Value });
                    StageItemModel stageItemModel = new StageItemModel(item2);
                    stageItemModel.SelectStageCommand = new RelayCommand(() => { SelectStage(stageItemModel.Stage); });
                    stageItemModel.ShowToggle = true;
                    stageItemModels.Add(stageItemModel);
                }

                // An entity that already has a model keeps it; only an unlinked entity at the same
                // position is paired with this floor.
                if (entityDic != null && entityDic.TryGetValue(item.Key, out FloorEntity entity) && entity.floorModel == null)
                {
                    entity.floorModel = item.Value;
                    item.Value.floorEntity = entity;
                }
            }
            // FirstOrDefault yields 0 when no floors exist, and SelectStage then finds no stored
            // stage 0 and returns.
            SelectStage(stageFloorDic.Keys.FirstOrDefault());
        }

        private void OnEnterFloorMenu()
        {
            SelectStage(stageFloorDic.Keys.FirstOrDefault());
        }

        private void UpdateScreenPos()
        {
            foreach (KeyValuePair<Vec3PosInt, FloorItemModel> item in BagManager.Instance.FloorItemModels)
            {
                item.Value.RefreshScreenPos();
            }
        }

        private void Update()
        {
            if (!upgradeValid)
            {
                // The timer runs only while the gate is closed. Example: at 0.03 s per frame it
                // reaches 0.12 on the fourth frame, which exceeds 0.1 and reopens the gate.
                upgradeTimer += Time.deltaTime;
                if (upgradeTimer > upgradeCD)
                {
                    upgradeValid = true;
                    upgradeTimer = 0f;
                }
            }
        }

        private void CheckFloorState()
        {
            foreach (KeyValuePair<Vec3PosInt, FloorItemModel> item in BagManager.Instance.FloorItemModels)
            {
                item.Value.UpdateState(false);
            }
        }

        private void SelectFloor(FloorItemModel itemModel)
        {
            CurrentModel = itemModel;
            ShowFloorInfo(true);
        }

        private void UpgradeFloor(FloorItemModel itemModel)
        {
            if (!upgradeValid)
            {
                return;
            }
            // The gate closes on every click it accepts, even one that then fails the
            // affordability check.
            upgradeValid = false;

            if (!itemModel.CanAfford)
            {
                return;
            }

            CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.UpgradeFloor, itemModel.NestMessage.Pos, null);
            ShowFloorInfo(false);
            itemModel.StartUpgrade();
        }

        private void SyncFloorLevel(FloorItemModel itemModel)
        {
            itemModel.SyncLevel();
            // A floor whose real level is below 1 after syncing shows no detail box.
            if (itemModel.RealLevel < 1)
            {
                return;
            }
            ShowInfoModel = itemModel;

            // Input for this view model stays off until the delayed task turns it back on after
            // MsgOpenDelay seconds.
            ScreenManagerEx.Instance.SetInputState(ViewModel, false);
            TimeService.Instance.StartCoroutine(DelayShowDetailTask(itemModel.NestData.MsgOpenDelay));
        }

        private IEnumerator DelayShowDetailTask(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Input comes back before the box opens. The box is not opened again when the
            // description box is already the one open.
            ScreenManagerEx.Instance.SetInputState(ViewModel, true);

            //show the desc messagebox
            if (!string.Equals(MessageBoxManager.Instance.CurrentOpenMSG, ScreenStates.BuildingDescMessageBox))
                MessageBoxManager.Instance.Open(ScreenStates.BuildingDescMessageBox, ScreenStates.DummyMsgboxArgs);
        }

        private void ShowFloorInfo(bool show)
        {
            if (currentModel != null)
            {
                currentModel.Selected = show;
                if (!show)
                {
                    currentModel.CancelSelect();
                }
            }

            // The main menu view model is fetched once and cached for later calls.
            if (mainMenuVM == null)
            {
                mainMenuVM = ViewModelManager.Instance.GetViewModel<MainMenuViewModel>();
            }
            mainMenuVM.ShowFloorInfo = show;
        }

        private void SelectStage(int stageNum)
        {
            if (stageNum == curStageNum) { return; }

            // Every stage toggle is updated, even when the requested stage turns out to have no
            // stored floors.
            foreach (StageItemModel stageItemModel in stageItemModels)
            {
                stageItemModel.Selected = stageItemModel.Stage == stageNum;
            }

            if (stageFloorDic.TryGetValue(stageNum, out List<FloorItemModel> floorItemModels) == false)
            {
                return;
            }
            baseFloorItemModels.Clear();
            stairItemModels.Clear();
            curItemModels.Clear();
            foreach (var item in floorItemModels)
            {
                // A floor can land in more than one list. Base candidates are level -1 floors with
                // a target level of 0 or more, stairs are floors flagged IsStairUp, and the
                // visible list holds floors whose target level is above 0.
                if (item.NestMessage.Level == -1 && item.NestMessage.TargetLevel >= 0) baseFloorItemModels.Add(item.baseItemModel);
                if (item.NestMessage.IsStairUp) { stairItemModels.Add(item); }
                if (item.NestMessage.TargetLevel > 0) { curItemModels.Add(item); }
            }

            CheckCurrentBaseFloor();
        }

        private void LevelState_PropertyChanged(object sender, string propertyName)
        {
            // Any of these level-state changes rebuilds all stages and floor links.
            if (propertyName == "Level" || propertyName == "Round" || propertyName == "SceneName")
            {
                LoadData();
            }
        }

        private void Instance_ReplyCheckFloorCollectEvent(InventoryResult result, Vec3PosInt posInt)
        {
            if (BagManager.Instance.FloorItemModels.TryGetValue(posInt, out FloorItemModel floorItem))
            {
                // The pending flag is cleared for every result so the floor can send another
                // request; only a success queues the collect action.
                floorItem.WaitRequest = false;
            }

            if (result != InventoryResult.Success)
            {
                return;
            }
            CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.Collect, posInt, null);
        }

        /// <summary>
        /// Chooses BaseFloorModel by preference. First, the first level -1 base floor that can
        /// upgrade and is affordable; otherwise the last level -1 base floor that can upgrade.
        /// Next, among base floors whose entity returns a floor from NeedAdvanceFloor(0), the first
        /// whose advance floor can upgrade and is affordable, then any collected one whose advance
        /// floor can upgrade. Finally, the first current floor's base model.
        /// </summary>
        public void CheckCurrentBaseFloor()
        {
            BaseFloorItemModel last = null;
            foreach (BaseFloorItemModel baseFloorModel in baseFloorItemModels)
            {
                // Example: with level -1 base floors A then B that can both upgrade, A
                // unaffordable and B affordable, B is chosen. If both are unaffordable, B is held
                // as the last candidate and chosen after the loop.
                if (baseFloorModel.Level == -1 && baseFloorModel.CanUpgarde)
                {
                    last = baseFloorModel;
                    if (baseFloorModel.CanAfford)
                    {
                        BaseFloorModel = baseFloorModel;
                        return;
                    }
                }
            }
            if (last != null)
            {
                BaseFloorModel = last;
                return;
            }

            advanceFloorDic.Clear();
            foreach (BaseFloorItemModel baseFloorItem in baseFloorItemModels)
            {
                FloorEntity floorEntity = baseFloorItem.floorEntity.NeedAdvanceFloor(0);
                if (floorEntity != null)
                {
                    if (floorEntity.floorModel.CanUpgarde && floorEntity.floorModel.CanAfford)
                    {
                        BaseFloorModel = baseFloorItem;
                        return;
                    }

                    advanceFloorDic.Add(baseFloorItem, floorEntity.floorModel);
                }
            }

            foreach (KeyValuePair<BaseFloorItemModel, FloorItemModel> item in advanceFloorDic)
            {
                if(item.Value.CanUpgarde)
                {
                    BaseFloorModel = item.Key;
                    return;
                }
            }

            // Requires at least one floor in curItemModels when no earlier rule applies.
            BaseFloorModel = curItemModels[0].baseItemModel;
        }
        #endregion
    }

    /// <summary>
    /// Toggle model for one stage; the stage number is fixed at construction.
    /// </summary>
    public class StageItemModel : BindableObject
    {
        private int stage;
        private bool showToggle;
        private bool selected;
        public int Stage { get => stage; }
        public bool ShowToggle
        {
            get => showToggle;
            set => SetProperty(ref showToggle, value);
        }
        public bool Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

        public ICommand SelectStageCommand { get; set; }
        public StageItemModel(int stage)
        {
            this.stage = stage;
        }

    }
}
