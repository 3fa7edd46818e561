/*
 * Binds one floor to the UI and drives its gameplay side, combining static FloorData with the live
 * FloorItem message. It answers level-dependent text and state queries and forwards upgrade,
 * collect and sync calls to the server service. Message changes flow through
 * NestMessage_PropertyChanged into the scene FloorEntity, the ability modifiers, reserved upgrade
 * gold, the completed hint, the red point and FloorViewModel checks. A companion
 * BaseFloorItemModel shows the base floor at level -1 and is refreshed alongside this model.
 * floorEntity and baseItemModel are assigned from outside after construction and must be in place
 * before the members that use them run. Release unwinds the subscriptions and the ability
 * modifier.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Dravetix;
using Dravetix.DataBinding;
using Dravetix.Data;
using Dravetix.LocalServer;


namespace Dravetix.IdleZombie
{
    public class FloorItemModel : BindableObject,IDataModifier
    {
        /// <summary>
        /// Rich-text prefix for UpgradeCostDesc: an inline quad icon tag wrapped in a fully
        /// transparent color.
        /// </summary>
        private const string iconFormat = "<color=\"#00000000\"><quad name=ICON_ZJM_MuCai size=40 offsety=5 scale=1 mode=1 /></color>";
        Dravetix.Data.FloorData nestData;
        public Dravetix.Data.FloorData NestData { get {return nestData; } }
        /// <summary>
        /// Live floor record; SetMessage replaces it and moves the PropertyChanged subscription
        /// with it.
        /// </summary>
        Dravetix.LocalServer.FloorItem nestMessage;
        public Dravetix.LocalServer.FloorItem NestMessage { get {return nestMessage; } }
        /// <summary>
        /// Set only by SetStageMessage and null until then.
        /// </summary>
        StageItem stageMessage;
        /// <summary>
        /// Static data of the base floor, used for the Base* texts shown while the floor is
        /// selected at level -1.
        /// </summary>
        Dravetix.Data.FloorData baseFloorData;
        /// <summary>
        /// Modifier values handed to AbilityManager through Modify; RefreshAbilityValue rebuilds it
        /// with a single entry.
        /// </summary>
        Dictionary<ModifyDataType, double> abilityValues;
        bool selected;

        #region 数据

        /// <summary>
        /// Name, Description and IconName switch to the base floor's data only while the floor is
        /// selected and still at level -1.
        /// </summary>
        public string Name
        {
            get
            {
                if (Level == -1 && selected)
                    return BaseName;
                return Localization.Instance.Get(nestData.Name);
            }
        }
        public string Description {
            get
            {
                if (Level == -1 && selected)
                    return BaseDescription;
                return Localization.Instance.Get(nestData.Description);
            }
         }
         public string IconName {
            get
            {
                if (Level == -1 && selected)
                    return BaseIconName;
                // The icon index is Level+1, clamped to at least 1 and at most TargetLevel. With
                // TargetLevel 5: level -1 or 0 gives 1, level 2 gives 3 and level 5 gives 5, so
                // entry 0 is never used here.
                return nestData.IconName[Mathf.Min(Mathf.Max(1, Level + 1),nestMessage.TargetLevel)];
            }
        }

        public string BaseName
        { get { return Localization.Instance.Get(baseFloorData.Name); } }

        public string BaseDescription
        {
            get
            {
                return Localization.Instance.Get(baseFloorData.Description);
            }
        }

        public string BaseIconName
        { get { return baseFloorData.IconName[0]; } }

        public Dravetix.Data.FloorType FloorType { get { return nestData.Type; } }

        public int Level { get { return nestMessage.Level; } }
        public int RealLevel { get { return nestMessage.RealLevel; } }

        public string ItemID {get{return nestData.ItemID;}}

        public long InstanceID {get{return nestMessage.InstanceID;}}

        /// <summary>
        /// Upgrade time, spend time and cooldown are read at the current level, while UpgradeCost
        /// is read one level ahead.
        /// </summary>
        public float UpgradeTime {get{return nestData.UpgradeTime.GetValue(Level);}}

        /// <summary>
        /// Indexed by the next level: level -1 reads entry 0 and level 3 reads entry 4.
        /// </summary>
        public int UpgradeCost{get{return nestData.UpgradeCost.GetValue(Level+1);}}

        public string UpgradeCostDesc { get { return string.Format(iconFormat + " {0}",UpgradeCost); } }

        public float SpendTime {get{return nestData.SpendTime.GetValue(Level);}}

        public bool MaxLevel { get { return nestMessage.Level >= nestMessage.TargetLevel; } }

        public bool CanUpgarde { get { return floorEntity != null && floorEntity.CanUpgrade; } }

        public bool CanAfford { get { return UpgradeCost <= PlayerCharacter.Instance.Gold; } }

        public float CoolDown {get{return nestData.CoolDown.GetValue(Level);}}

        /// <summary>
        /// Clamped so that a level above TargetLevel reads the TargetLevel entry.
        /// </summary>
        public float AttributeValue {get{return nestData.AttributeValue.GetValue(Mathf.Min(Level, nestMessage.TargetLevel));}}

        /// <summary>
        /// Without an AbilityManager this is the raw table value truncated to int. Otherwise it is
        /// the BuildingOut value for this instance multiplied by the GlobalOut value, both resolved
        /// for the player's level, then truncated.
        /// </summary>
        public int AttributeIncome
        {
            get
            {
                if (AbilityManager.Instance == null)
                    return (int)AttributeValue;
                return (int)(AbilityManager.Instance.GetAttributeValue(ModifyDataType.BuildingOut, InstanceID.ToString(), PlayerCharacter.Instance.PlayerMsg.LevelState.Level) * AbilityManager.Instance.GetAttributeValue(ModifyDataType.GlobalOut, null, PlayerCharacter.Instance.PlayerMsg.LevelState.Level));
            }
        }
        /// <summary>
        /// Level clamped into 1..TargetLevel for display, so level -1 or 0 previews level 1's
        /// value.
        /// </summary>
        public int TempLevel { get { return Mathf.Min(Mathf.Max(1, Level) ,nestMessage.TargetLevel); } }

        public float AttributeValueDesc { get { return nestData.AttributeValue.GetValue(TempLevel);}}
        /// <summary>
        /// Capped at TargetLevel, so at the cap it equals the current value.
        /// </summary>
        public float NextAttributeValueDesc { get { return nestData.AttributeValue.GetValue(Mathf.Min(TempLevel + 1, nestMessage.TargetLevel));}}
        public string AttributeDesc 
        { 
            get
            { 
                // Income floors show only the current value at level 0 or below or at max level,
                // and otherwise show current→next. IncomeNormal truncates to int (+12→+15),
                // IncomeRate uses P0 (0.1 shows as +10%), and other types give an empty string.
                switch (nestData.Type)
                {
                    case FloorType.IncomeNormal:
                        if (Level <= 0)
                          return string.Format("+{0}",(int)AttributeValueDesc);
                        if (MaxLevel)
                            return string.Format("+{0}",(int)AttributeValueDesc);
                            return string.Format("+{0}→+{1}",(int)AttributeValueDesc,(int)NextAttributeValueDesc);
                    case FloorType.IncomeRate:
                        if (Level <= 0)
                          return string.Format("+{0:P0}",AttributeValueDesc);
                        if (MaxLevel)
                            return string.Format("+{0:P0}",AttributeValueDesc);
                            return string.Format("+{0:P0}→+{1:P0}",AttributeValueDesc,NextAttributeValueDesc);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same formats as AttributeDesc, but without the arrow to the next level.
        /// </summary>
        public string BuildingDescAttributeDesc
        {
            get
            {
                switch (nestData.Type)
                {
                    case FloorType.IncomeNormal:
                        return string.Format("+{0}",(int)AttributeValueDesc);
                    case FloorType.IncomeRate:
                        return string.Format("+{0:P0}",AttributeValueDesc);
                    default:
                        return string.Empty;
                }
            }
        }

        public bool ShowAttribute
        {
            get
            {
                // Hidden while base-floor info is shown; otherwise shown only for the two income
                // types.
                if (selected && Level == -1)
                return false;
                return (FloorType == FloorType.IncomeRate) || (FloorType == FloorType.IncomeNormal);
            }
        }

        /// <summary>
        /// Completion entry for the next level, capped at TargetLevel, as a share of the player's
        /// TotalCompletion; level -1 reads entry 0.
        /// </summary>
        public float Completion { get{return nestData.Completion.GetValue(Mathf.Min(Level + 1, nestMessage.TargetLevel))/ PlayerCharacter.Instance.PlayerMsg.LevelState.TotalCompletion;}}

        public string CompletionDesc {get {return string.Format("+{0:P0}",this.Completion);}}

        public string BaseFloorNumDesc
        {
            get
            {
                return string.Format(Localization.Instance.Get(111), stageMessage.BaseFloorCount, stageMessage.TotalBaseFloorCount);
            }
        }

        public string UnlockOptionDesc
        {
            get
            {
                // Null while base-floor info is shown; otherwise it uses the same 1..TargetLevel
                // clamp as IconName.
                if (selected && Level == -1)
                    return null;

                return floorEntity.GetUpgradeOption(Mathf.Min(Mathf.Max(1, Level + 1), nestMessage.TargetLevel));
            }
        }

        public bool ShowMask
        {
            get
            {
                // The mask is left off only when the floor is not maxed, the entity can upgrade,
                // and the floor is either selected or built and outside its first build.
                return MaxLevel || !CanUpgarde || (CanUpgarde && !selected && (Level < 0 || firstBuild));
            }
        }

        public bool ShowBaseInfo
        {
            get
            {
                return selected && Level == -1;
            }
        }
        #endregion 

         public bool Selected {
                get
                {
                    return selected;
                }
                set
                {
                    // Re-raises every property because Name, Description, IconName, ShowMask and
                    // others depend on selection.
                    selected = value;
                    NotifyAllPropertiesChanged();
                }
            }
        #region 属性

        public FloorUpgradeState UpgradeShowState
        {
            get
            {
                // Checked in order: an upgrade running on a built floor, an unapplied completion
                // (RealLevel ahead of Level), max level, and an unselected unbuilt floor showing
                // nothing. CanUpgrade is suppressed during the first build.
                if (Level >= 0 && floorEntity.UpgradeState == FloorUpgradeState.Upgrading) return FloorUpgradeState.Upgrading;
                if (RealLevel > Level) return FloorUpgradeState.UpgradeComplete;
                if (MaxLevel) return FloorUpgradeState.MaxLevel;
                if (!selected && Level < 0) return FloorUpgradeState.None;
                if (CanUpgarde && !firstBuild) return FloorUpgradeState.CanUpgrade;
                return FloorUpgradeState.None;
            }
        }

        /// <summary>
        /// Unlike UpgradeShowState, a running upgrade is reported at any level, and level 0 counts
        /// as MaxLevel for the base floor.
        /// </summary>
        public FloorUpgradeState BaseFloorState
        {
            get
            {
                if (floorEntity.UpgradeState == FloorUpgradeState.Upgrading)
                    return FloorUpgradeState.Upgrading;
                if (RealLevel > Level) return FloorUpgradeState.UpgradeComplete;
                if (Level == 0) return FloorUpgradeState.MaxLevel;
                if (CanUpgarde) return FloorUpgradeState.CanUpgrade;
                return FloorUpgradeState.None;
            }
        }

        public ICommand SelectCommand { get; set; }

        public ICommand UpgradeCommand { get; set; }

        public ICommand UpgradeCompletedCommand { get; set; }

        public ICommand CollectCommand { get; set; }

        public Vector2 ScreenPos
        {
            get
            {
                // Without an entity the fallback is (10000, 10000). Otherwise the entity position
                // plus uiOffset is projected through the scene camera. No change event is tied to
                // this getter, so RefreshScreenPos re-raises it.
                if (floorEntity == null)
                    return Vector2.one * 10000;
                return SceneCameraController.Instance.sceneCamera.WorldToScreenPoint(floorEntity.position + floorEntity.uiOffset);
            }
        }

        CharacterItemModel characterModel;
        public CharacterItemModel CharacterModel
        {
            get
            {
                return characterModel;
            }
            set
            {
                if (SetProperty(ref characterModel, value))
                {
                    NotifyPropertyChanged("ShowProgress");
                }
            }
        }

        public bool ShowProgress
        {
            // True only for a built floor with a character assigned that is not in its first
            // build.
            get { return characterModel != null && Level >= 0 && !firstBuild; }
        }

        bool showCompletedHint;
        public bool ShowCompletedHint
        {
            get { return showCompletedHint; }
            set
            {
                // SetHintActive sets this and keeps FloorViewModel's list in step with it.
                SetProperty(ref showCompletedHint, value);
            }
        }

        /// <summary>
        /// Set to true by RquestCollect; while it stays true, UpdateState sends no further collect
        /// request.
        /// </summary>
        public bool WaitRequest { get; set; }

        #endregion
        
        public BooleanEvent FlyCompletionTrigger
        {
            get
            {
                return flyCompletionTrigger;
            }
            private set
            {
                flyCompletionTrigger = value;
            }
        }

        /// <summary>
        /// Fired by UpdateTrigger when a level above 0 is reached with FloorMenu as the top screen.
        /// </summary>
        private BooleanEvent flyCompletionTrigger = new BooleanEvent();

        /// <summary>
        /// Companion base-floor model; Release, StartUpgrade and SetCharacterModel require it to be
        /// set.
        /// </summary>
        public BaseFloorItemModel baseItemModel;

        public FloorEntity floorEntity;

        /// <summary>
        /// Subscribes to the message, the player's gold event and language changes, which Release
        /// undoes. cd is taken from CoolDown at the message's current level. initCollect records
        /// whether income was already collectable at creation, so that UpdateState sends one
        /// request for it.
        /// </summary>
        public FloorItemModel(Dravetix.Data.FloorData data, Dravetix.LocalServer.FloorItem message)
        {
            this.nestData = data;
           if (message != null)
            {
                this.nestMessage = message;
                nestMessage.PropertyChanged += NestMessage_PropertyChanged;
            }            
            PlayerCharacter.Instance.OnGoldChanged+=Gold_PropertyChanged;
            baseFloorData=GameDataSet.Instance.GetFloorData(data.BaseFloorID);
            Localization.Instance.LanguageChanged+=OnLocalize;
            cd=TimeSpan.FromSeconds(CoolDown);
            initCollect=message.CanCollect;
            WaitRequest=false;             
            abilityValues=new Dictionary<ModifyDataType, double>();
        }

        /// <summary>
        /// A null message is ignored. Otherwise the handler moves from the old message to the new
        /// one and every property is re-raised.
        /// </summary>
        public void SetMessage(Dravetix.LocalServer.FloorItem message)
        {
            if(message==null)return;
            if(nestMessage!=null)
            {
                nestMessage.PropertyChanged-= NestMessage_PropertyChanged;
            }
            this.nestMessage=message;
            nestMessage.PropertyChanged+= NestMessage_PropertyChanged;
            NotifyAllPropertiesChanged();
        }

        public void SetStageMessage()
        {
            StageItem item;
            if (BagManager.Instance.InventoryMsg.StageItems.TryGetValue(nestMessage.Pos.y, out item))
            {
                stageMessage = item;
                stageMessage.PropertyChanged += NestStage_PropertyChanged;
            }
        }

        /// <summary>
        /// Needs baseItemModel and AbilityManager.Instance. It releases the companion model and
        /// removes the ability modifier that UpdateState(true) registered.
        /// </summary>
        public void Release()
        {
            if(nestMessage!=null)
            {
                nestMessage.PropertyChanged-= NestMessage_PropertyChanged;
            }

            if (stageMessage != null)
            {
                stageMessage.PropertyChanged -= NestStage_PropertyChanged;
            }
            PlayerCharacter.Instance.OnGoldChanged-=Gold_PropertyChanged;
            floorEntity=null;
            baseItemModel.Release();
            Localization.Instance.LanguageChanged-=OnLocalize;
            AbilityManager.Instance.RemoveDataModifier(this,true);
        }

        public void RefreshScreenPos()
        {
            NotifyPropertyChanged("ScreenPos");
        }

        #region 事件 

         /// <summary>
         /// With init true, it shows the completed hint when an upgrade has finished but is not yet
         /// applied, and registers this model as an ability modifier. The collection logic below
         /// runs only for built IncomeNormal floors.
         /// </summary>
         public void UpdateState(bool init=false)
        {
            if(init)
            {
            if (nestMessage.RealLevel > nestMessage.Level)
                SetHintActive(true);
            AbilityManager.Instance.AddDataModifier(this,true);
            }

            if (FloorType != FloorType.IncomeNormal)
                return;
            if (Level <= 0)
                return;
            // The tutorial result is cached once true, but the call that first sees it complete
            // still returns without collecting.
            if (!tutorialCompleted)
            {
                tutorialCompleted=TutorialManager.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.FloorFullState);
                return;
            }
            if (CharacterEntityController.Instance == null)
                return;
            if (WaitRequest)
                return;
            // If income is already collectable, a request goes out only for the state found at
            // creation. Otherwise one is sent once more than cd has passed since LastCollectTime,
            // for example cd 30 s and a last collect 31 s ago.
            if (nestMessage.CanCollect)
            {
                if (initCollect)
                {
                    RquestCollect();
                    initCollect = false;
                }
                return;
            }
            if(TimeUtility.Now()-nestMessage.LastCollectTime>cd)
            {
                RquestCollect();
            }
        }

        /// <summary>
        /// Only these texts are re-raised on a language change.
        /// </summary>
        void OnLocalize()
        {
            NotifyPropertyChanged("Description");
            NotifyPropertyChanged("BaseDescription");
            NotifyPropertyChanged("BaseName");
            NotifyPropertyChanged("BaseFloorNumDesc");
        }

        /// <summary>
        /// A Level change rebuilds ability values, releases reserved gold, applies the level to the
        /// entity and plays feedback for built levels. A RealLevel change releases reserved gold
        /// and, while RealLevel differs from Level, completes the entity's upgrade and shows the
        /// completed hint. A CanCollect change toggles the entity's cooldown display.
        /// </summary>
        void NestMessage_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "Level")
            {
                RefreshAbilityValue();
                RegisterAdvanceGold(false);
                CheckLevelState();
                if (Level > 0)
                    UpdateTrigger();
            }
            else if (propertyName == "RealLevel")
            {
                RegisterAdvanceGold(false);
                if (nestMessage.RealLevel != Level)
                {
                    floorEntity.CompleteUpgrade(Level, true);
                    CheckCurrentBaseFloor();
                    SetHintActive(true);
                }


                NotifyAllPropertiesChanged();
            }            
            if (propertyName == "CanCollect")
            {
                // When income is collectable the cooldown ends; otherwise it restarts with the
                // current level's CoolDown seconds.
                if (nestMessage.CanCollect)
                    floorEntity.EndCD();
                else
                {
                    floorEntity.SetCD(CoolDown);
                    floorEntity.StartCD();
                }
            }
        }

        /// <summary>
        /// The entity takes the new level and cd is recomputed for it. The completed hint is
        /// cleared both here and in FloorViewModel, then base-floor and red-point state are
        /// rechecked.
        /// </summary>
        void CheckLevelState()
        {
            floorEntity.CompleteUpgrade(Level, false);
            cd=TimeSpan.FromSeconds(CoolDown);
            ShowCompletedHint = false;
            NotifyAllPropertiesChanged();
            SetHintActive(false);
            CheckCurrentBaseFloor();
        }

        /// <summary>
        /// Feedback plays only while FloorMenu is the top screen: level 0 fires the base model's
        /// trigger and higher levels fire this model's trigger.
        /// </summary>
        void UpdateTrigger()
        {   
            if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.FloorMenu)
                return;
            if (Level == 0 && baseItemModel != null)
            {
                baseItemModel.CompletionTrigger();
            }
            if (Level > 0)
                flyCompletionTrigger.Invoke(true);
        }

        /// <summary>
        /// FloorViewModel is looked up once and cached in floorVM.
        /// </summary>
        void CheckCurrentBaseFloor()
        {
            if (baseItemModel != null)
                baseItemModel.RefreshState();
            if (floorVM == null)
                floorVM = ViewModelManager.Instance.GetViewModel<FloorViewModel>();
            floorVM.CheckCurrentBaseFloor();
            RefreshRedPoint();
        }

        /// <summary>
        /// A gold change can flip both CanAfford and the red point.
        /// </summary>
        void Gold_PropertyChanged()
        {
            NotifyPropertyChanged("CanAfford");
            RefreshRedPoint();
        }

        void NestStage_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "BaseFloorCount")
                NotifyPropertyChanged("BaseFloorNumDesc");
        }
        #endregion

        #region 请求
        
        /// <summary>
        /// Only a first build (level below 0) sends the server request here and sets firstBuild.
        /// The upgrade cost is then reserved until a later Level or RealLevel change releases it.
        /// </summary>
        public void StartUpgrade()
        {
            floorEntity.StartUpgrade(Level);
            if (Level < 0)
            {
                firstBuild = true;
                ClientService.Instance.ServerService.UpgradeFloorLevel(InstanceID,true);
            }
            RegisterAdvanceGold(true);
            NotifyPropertyChanged("UpgradeShowState");
            NotifyPropertyChanged("BaseFloorState");
            baseItemModel.RefreshState();
        }

        public void CancelSelect()
        {
            floorEntity.Select(false);
        }

        /// <summary>
        /// Above level 0 the server applies the level. At level 0 a first build completes locally
        /// on the entity and plays feedback, while any other case at level 0 still goes to the
        /// server. At level -1 nothing is sent. firstBuild is cleared in every case.
        /// </summary>
        public void CompleteUpgrade()
        {
            if (Level > 0)
            {
                ClientService.Instance.ServerService.UpgradeFloorLevel(InstanceID, false);
            }
            else if (Level == 0)
            {
                if (firstBuild)
                {
                    floorEntity.BaseFloorCompleted();
                    UpdateTrigger();
                }
                else
                {
                    ClientService.Instance.ServerService.UpgradeFloorLevel(InstanceID, false);
                }
            }
            firstBuild = false;
            NotifyAllPropertiesChanged();
            CheckCurrentBaseFloor();
        }

        public void SyncLevel()
        {
            ClientService.Instance.ServerService.SyncFloorLevel(InstanceID);
        }
      
        /// <summary>
        /// An unbuilt floor hands the character to the base model; a built floor takes the
        /// character itself and clears it from the base model.
        /// </summary>
        public void SetCharacterModel(CharacterItemModel itemModel)
        {
            if (Level < 0)
            {
                baseItemModel.CharacterModel = itemModel;
            }
            else
            {
                if (baseItemModel.CharacterModel != null)
                    baseItemModel.CharacterModel = null;
                CharacterModel = itemModel;
            }
        }

        internal void CheckUpgradeState()
        {
            NotifyPropertyChanged("CanUpgarde");
            NotifyPropertyChanged("UpgradeShowState");
            NotifyPropertyChanged("ShowMask");
            NotifyPropertyChanged("UnlockOptionDesc");
            if (baseItemModel != null)
                baseItemModel.RefreshState();
            RefreshRedPoint();
        }

        /// <summary>
        /// Keeps FloorViewModel.CompletedItemModels free of duplicates by adding once on show and
        /// removing on hide. Without a FloorViewModel, only the local flag changes.
        /// </summary>
        public void SetHintActive(bool show)
        {
            ShowCompletedHint = show;
            if (floorVM == null)
                floorVM = ViewModelManager.Instance.GetViewModel<FloorViewModel>();
            if (floorVM == null)
                return;
            if (show)
            {
                if(!floorVM.CompletedItemModels.Contains(this))
                floorVM.CompletedItemModels.Add(this);
            }
            else
            {
                if (floorVM.CompletedItemModels.Contains(this))
                    floorVM.CompletedItemModels.Remove(this);
            }
        }        

        /// <summary>
        /// Only IncomeNormal floors request collection.
        /// </summary>
        public void RquestCollect()
        {
            if (FloorType != FloorType.IncomeNormal)
                return;
            ClientService.Instance.ServerService.CheckFloorCollect(InstanceID);
            WaitRequest = true;
        }

        #region 飞金币
        /// <summary>
        /// Amount reserved by the last registration; exactly this amount is unregistered, even if
        /// UpgradeCost has changed since.
        /// </summary>
        long advanceGold;
        bool goldRegistered;
        /// <summary>
        /// Repeated calls with the current state are ignored, so two register(true) calls reserve
        /// once, and register(false) then releases that single amount.
        /// </summary>
        public void RegisterAdvanceGold(bool register)
        {
            if (register == goldRegistered)
                return;
            if(register)
            {
                advanceGold = UpgradeCost;
                PlayerCharacter.Instance.RegisterAdvance(advanceGold);
            }
            else
            {
                PlayerCharacter.Instance.UnregisterAdvance(advanceGold);
            }            
            goldRegistered = register;
        }
        #endregion

        FloorViewModel floorVM;
        #region 红点
        RedPointViewModel redPointVM;
        /// <summary>
        /// Registers the BuildFloor red point for this instance when the player can afford the
        /// upgrade and the entity can upgrade, and unregisters it otherwise. Does nothing without a
        /// ViewModelManager.
        /// </summary>
        public void RefreshRedPoint()
        {
            if (ViewModelManager.Instance == null)
                return;
            bool flag = CanAfford && CanUpgarde;
            if (redPointVM == null)
                redPointVM = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
            if (flag)
                redPointVM.RegisterRedPoint(RedPointType.BuildFloor, InstanceID.ToString(), 1);
            else
                redPointVM.UnegisterRedPoint(RedPointType.BuildFloor, InstanceID.ToString(), 1);
        }
        #endregion 
        
        #endregion

        /// <summary>
        /// Interval between automatic collect requests, taken from CoolDown at the current level;
        /// set in the constructor and in CheckLevelState.
        /// </summary>
        TimeSpan cd;
        bool initCollect ;
        bool tutorialCompleted;
        bool firstBuild=false;

        /// <summary>
        /// Reports each stored value as an Add. GlobalOut entries are keyed by the level key for
        /// the player's level, and other entries by this floor's InstanceID.
        /// </summary>
        public void Modify(Action<double, ModifyDataType, AbilityOperation, string> modifyFunc)
        {
            foreach (var item in abilityValues)
            {
                modifyFunc(item.Value, item.Key, AbilityOperation.Add, item.Key==Data.ModifyDataType.GlobalOut?AbilityManager.Instance.GetLevelKey(PlayerCharacter.Instance.PlayerMsg.LevelState.Level) : InstanceID.ToString());
            }
        }

         /// <summary>
         /// Replaces the stored values with one entry, the floor's AbilityType mapped to
         /// AttributeValue at the current level without the TargetLevel clamp, then has
         /// AbilityManager recompute.
         /// </summary>
         public void RefreshAbilityValue()
        {
            abilityValues.Clear();
            int level = Level;
            abilityValues.Add(nestData.AbilityType, nestData.AttributeValue.GetValue(level));
            AbilityManager.Instance.Refresh();
        }
    }

}
