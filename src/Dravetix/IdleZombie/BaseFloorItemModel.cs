/*
 * Exposes a floor's base-floor variant to the UI. Its static FloorData is looked up by the owning
 * FloorItemModel's BaseFloorID, while Level and RealLevel come from the same FloorItem message the
 * owner uses, so both models follow one live record. Table stats are read at index 0 instead of by
 * level. The constructor subscribes to the floor message, the player message and, when one exists,
 * the stage item. Release must be called to undo those subscriptions. The owner pushes updates
 * through RefreshState and CompletionTrigger.
 */
using UnityEngine;
using Dravetix;
using Dravetix.DataBinding;
using Dravetix.Data;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
    public class BaseFloorItemModel : BindableObject
    {
        /// <summary>
        /// Rich-text prefix for UpgradeCostDesc: an inline quad icon tag wrapped in a fully
        /// transparent color, placed before the cost number.
        /// </summary>
        private const string iconFormat = "<color=\"#00000000\"><quad name=ICON_ZJM_MuCai size=40 offsety=5 scale=1 mode=1 /></color>";
        /// <summary>
        /// Static data of the base floor, resolved in the constructor from the owner's BaseFloorID.
        /// </summary>
        Dravetix.Data.FloorData baseFloorData;
        /// <summary>
        /// Same object the owning FloorItemModel holds, so Level and RealLevel here are the owner's
        /// live values.
        /// </summary>
        Dravetix.LocalServer.FloorItem nestMessage;        
        /// <summary>
        /// Null when no stage item matches the floor's position; Release only unsubscribes when it
        /// was set.
        /// </summary>
        StageItem stageMessage;
        bool selected;
        public Dravetix.Data.FloorData NestData { get { return baseFloorData; } }
        public Dravetix.LocalServer.FloorItem NestMessage { get { return nestMessage; } }        
        #region 数据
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

        public Dravetix.Data.FloorType FloorType { get { return baseFloorData.Type; } }


        public int Level { get { return nestMessage.Level; } }
        public int RealLevel { get { return nestMessage.RealLevel; } }

        public string ItemID { get { return baseFloorData.ItemID; } }

        public long InstanceID { get { return nestMessage.InstanceID; } }

        /// <summary>
        /// The base-floor tables for upgrade time, upgrade cost, spend time and completion are read
        /// at index 0, whatever the current level is.
        /// </summary>
        public float UpgradeTime { get { return baseFloorData.UpgradeTime.GetValue(0); } }

        public int UpgradeCost { get { return baseFloorData.UpgradeCost.GetValue(0); } }

        public string UpgradeCostDesc { get { return string.Format(iconFormat+" {0}", UpgradeCost); } }

        public float SpendTime { get { return baseFloorData.SpendTime.GetValue(0); } }

        /// <summary>
        /// True once the shared level is 0 or higher, so only level -1 counts as not maxed;
        /// ShowMask and BaseFloorState read it.
        /// </summary>
        public bool MaxLevel { get { return nestMessage.Level >= 0; } }

        /// <summary>
        /// False while no scene entity is attached, for example after Release has cleared
        /// floorEntity.
        /// </summary>
        public bool CanUpgarde { get { return floorEntity != null && floorEntity.CanUpgrade; } }

        public bool CanAfford { get { return UpgradeCost <= PlayerCharacter.Instance.Gold; } }

        public bool ShowAttribute
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The base floor's completion value as a share of the player's TotalCompletion;
        /// CompletionDesc formats it with P0, so a ratio of 0.05 shows as +5%.
        /// </summary>
        public float Completion { get { return baseFloorData.Completion.GetValue(0) / PlayerCharacter.Instance.PlayerMsg.LevelState.TotalCompletion; } }

        public string CompletionDesc { get { return string.Format("+{0:P0}",this.Completion); } }

        public string BaseFloorNumDesc
        {
            get
            {
                // Fills a localized format string, looked up by key 111, with the stage's
                // base-floor count and total; NestStage_PropertyChanged re-raises it when
                // BaseFloorCount changes.
                return string.Format(Localization.Instance.Get(111), stageMessage.BaseFloorCount, stageMessage.TotalBaseFloorCount);
            }
        }

        public string UnlockOptionDesc
        {
            get
            {
                return floorEntity.GetUpgradeOption(0);
            }
        }

        public bool ShowMask
        {
            get
            {
                return MaxLevel;
            }
        }

        public bool ShowBaseInfo
        {
            get
            {
                // True only at level -1, the same case in which MaxLevel is false.
                return Level == -1;
            }
        }

         /// <summary>
         /// The setter only stores the value and raises no change notification, unlike the owner's
         /// Selected.
         /// </summary>
         public bool Selected {
                get
                {
                    return selected;
                }
                set
                {
                    selected = value;
                }
            }
        #endregion

        #region 属性

        public FloorUpgradeState BaseFloorState
        {
            get
            {
// Order matters: an upgrade running at level -1 wins first, then any level of 0 or more reports
// MaxLevel. CanUpgrade can therefore only appear at level -1 while no upgrade is running.
if (Level == -1 && floorEntity.UpgradeState == FloorUpgradeState.Upgrading)
                    return FloorUpgradeState.Upgrading;
                if (MaxLevel) return FloorUpgradeState.MaxLevel;                
                if (CanUpgarde) return FloorUpgradeState.CanUpgrade;
                return FloorUpgradeState.None;
            }
        }

        /// <summary>
        /// Set in the constructor to forward to the owner's UpgradeCommand.
        /// </summary>
        public ICommand UpgradeCommand { get; set; }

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
        /// Fired with true by CompletionTrigger, which the owning FloorItemModel calls when level 0
        /// is reached while FloorMenu is the top screen.
        /// </summary>
        private BooleanEvent flyCompletionTrigger = new BooleanEvent();

        CharacterItemModel characterModel;
        public CharacterItemModel CharacterModel
        {
            get
            {
                return characterModel;
            }
            set
            {
                // ShowProgress is re-announced only when SetProperty reports an actual change of
                // the assigned model.
                if (SetProperty(ref characterModel, value))
                {
                    NotifyPropertyChanged("ShowProgress");
                }
            }
        }

        public bool ShowProgress
        {
            get { return false; }
        }

        #endregion
         /// <summary>
         /// Copied from the owner in the constructor and cleared by Release.
         /// </summary>
         public FloorEntity floorEntity;
        #region 事件
        public BaseFloorItemModel(FloorItemModel itemModel)
        {
            this.baseFloorData = GameDataSet.Instance.GetFloorData(itemModel.NestData.BaseFloorID);
            this.nestMessage = itemModel.NestMessage;
            nestMessage.PropertyChanged += NestMessage_PropertyChanged;
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged+=Instance_PropertyChanged;
            StageItem item;
            // Stage items are keyed by the y component of the floor's position.
            if (BagManager.Instance.InventoryMsg.StageItems.TryGetValue(nestMessage.Pos.y, out item))
            {
                stageMessage = item;
                stageMessage.PropertyChanged += NestStage_PropertyChanged;
            }
            floorEntity=itemModel.floorEntity;
            // The lambda reads the owner's UpgradeCommand each time it runs, so a command assigned
            // to the owner later is still the one executed.
            UpgradeCommand = new RelayCommand(() => { itemModel.UpgradeCommand.Execute(); }, null);
        }

        /// <summary>
        /// Undoes each subscription made in the constructor, removing the player-message handler
        /// unconditionally; FloorItemModel.Release calls this.
        /// </summary>
        public void Release()
        {
            if (nestMessage != null)
            {
                nestMessage.PropertyChanged -= NestMessage_PropertyChanged;
            }

            if (stageMessage != null)
            {
                stageMessage.PropertyChanged -= NestStage_PropertyChanged;
            }
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= Instance_PropertyChanged;
            floorEntity = null;
        }

        /// <summary>
        /// A Level change always refreshes BaseFloorState; a RealLevel change refreshes it only
        /// while RealLevel differs from Level.
        /// </summary>
        void NestMessage_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "Level")
            {         
                   NotifyPropertyChanged("BaseFloorState");
            }
            else if (propertyName == "RealLevel")
            {
                if (nestMessage.RealLevel != Level)
                {
                    NotifyPropertyChanged("BaseFloorState");
                }
            }
        }

        void Instance_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "Gold")
            {
                NotifyPropertyChanged("CanAfford");
            }
        }

        void NestStage_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "BaseFloorCount")
                NotifyPropertyChanged("BaseFloorNumDesc");
        }

        #endregion

        /// <summary>
        /// Re-raises every property. The owner calls this when an upgrade starts or completes and
        /// when its upgrade eligibility is rechecked.
        /// </summary>
        internal void RefreshState()
        {
            NotifyAllPropertiesChanged();
        }

        public void CompletionTrigger()
        {
            flyCompletionTrigger.Invoke(true);
        }

        /// <summary>
        /// Re-raises every property so all localized texts are read again.
        /// </summary>
        internal void ChangeLanguage()
        {
            NotifyAllPropertiesChanged();
        }
    }

}
