/*
 * Wraps one mission's static config (nestData) and its optional live progress message
 * (nestMessage) as a bindable view model. Every message-derived property reads through to the
 * message and falls back to a default when none is set. The model subscribes to the message's
 * PropertyChanged and to Localization.LanguageChanged and re-raises them as its own notifications,
 * adding notifications for derived properties. A State change also refreshes red points and
 * notifies the owner and callbacks. Release must be called to drop both subscriptions.
 */
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;
using Dravetix.Service;
using System;
using Dravetix.DataBinding;
using ICommand = Dravetix.DataBinding.ICommand;
using Dravetix.Utility;
using UnityEngine.Events;

namespace Dravetix.IdleZombie
{
    public class MissionItemModel : BindableObject, System.IComparable, IMissionItemModel, IDynamicSizeViewItem
    {
        /// <summary>
        /// ViewState casts MissionState to this enum by underlying integer value, so the two enums
        /// must keep matching numeric order for the names to line up.
        /// </summary>
        public enum ComposedState
        {
            NormalUncompleted,
            NormalCompleted,
            NormalClaimed,
            SystemUncompleted,
            SystemCompleted,
            SystemClaimed
        }

        protected Dravetix.Data.MissionItemData nestData;
        /// <summary>
        /// Stays null until a message is supplied by the second constructor or SetMessage, so every
        /// read of it below is null-guarded.
        /// </summary>
        protected Dravetix.LocalServer.MissionMessage nestMessage;
        protected IMissionOwner owner;

        protected ObservableList<RewardItemModel> rewardList;

        #region Properties
        public Dravetix.Data.MissionItemData NestData => nestData;
        public Dravetix.LocalServer.MissionMessage NestMessage => nestMessage;

        public int MissionID => nestData.MissionID;

        /// <summary>
        /// With no message this is the zero value of MissionState, so a fresh model reads as that
        /// state.
        /// </summary>
        public MissionState State => nestMessage?.State ?? default(MissionState);

        public ComposedState ViewState => (ComposedState)State;

        public string Name => Localization.Instance.Get(nestData.AchievmentName);

        public string IconName => nestData.IconName;

        public long TargetValue => nestData.TargetValue;

        public long DisPlayTargetValue => NestData.DisPlayTargetValue;
        public long CurrentValue => nestMessage?.CurrentValue ?? 0;

        public string RewardDetailIcon => nestData.RewardDetailIcon;

        /// <summary>
        /// Once CurrentValue reaches TargetValue, the display target is shown on both sides: with
        /// current 150, target 100 and display target 100 the text is "100/100", and with current
        /// 40 it is "40/100".
        /// </summary>
        public virtual string ProgressDesc => string.Format("{0}/{1}", CurrentValue >= TargetValue ? DisPlayTargetValue : CurrentValue, DisPlayTargetValue);

        public float Progress
        {
            get
            {
                // Completed returns 1 before the value checks, so a completed mission reads as
                // full whatever its stored values.
                if (State == MissionState.Completed)
                {
                    return 1;
                }
                // Also guards the division below against a zero TargetValue, returning a small
                // non-zero value rather than 0.
                if (CurrentValue <=0 || TargetValue ==0)
                {
                    return 0.001f;
                }

                var config = GameDataSet.Instance.GetKPIConfig(nestData.Type);
                // For Equal-type KPIs progress is all or nothing: the current value must match the
                // target exactly.
                if (config.Function == KPICompleteFunction.Equal)
                {
                    return (nestMessage?.CurrentValue) == nestData.TargetValue ? 1 : 0;
                }

                // The ratio is not clamped: current 30 of target 120 gives 0.25, and current 150
                // of target 100 gives 1.5.
                return CurrentValue * 1f / TargetValue;
            }
        }

        public string Description
        {
            get
            {
                string context = Localization.Instance.Get(nestData.Description);
                if (string.IsNullOrEmpty(context))
                {
                    // A missing translation shows the raw key followed by a notice text instead of
                    // an empty string.
                    return string.Format(nestData.Description + " Please confirm mission description had been configured");
                }
                else
                {
                    // A text with "{0}" only gets the target; a text with "{1}" gets current value
                    // then target.
                    if (context.Contains("{0}") && !context.Contains("{1}"))
                    {
                        return string.Format(context, nestData.TargetValue);
                    }
                    else if(context.Contains("{1}"))
                    {
                        // For example, "{0}/{1}" with current 3 and target 10 becomes "3/10"; with
                        // no message the current value is 0.
                        return string.Format(context, nestMessage?.CurrentValue ?? 0, nestData.TargetValue);
                    }
                    else
                    {
                        return context;
                    }
                }
            }
        }
        public string ShorDesc
        {
            get
            {
                string context = Localization.Instance.Get(nestData.ShortDesc);
                if (string.IsNullOrEmpty(context))
                {
                    return string.Format(nestData.ShortDesc + " Please confirm mission description had been configured");
                }
                else
                {
                    // As in Description, a text with "{1}" gets current value then target.
                    if (context.Contains("{0}") && !context.Contains("{1}"))
                    {
                        return string.Format(context, nestData.TargetValue);
                    }
                    else if (context.Contains("{1}"))
                    {
                        return string.Format(context, nestMessage?.CurrentValue ?? 0, nestData.TargetValue);
                    }
                    return context;
                }
            }
        }

        public MissionCategory Category => nestData.Category;

        public KPIType KPIType => nestData.Type;

        public int SortOrder => nestData.SortOrder;


        /// <summary>
        /// Returns null when the mission has no rewards; MainRewardCount then reads 0.
        /// </summary>
        public RewardItemModel MainReward
        {
            get
            {
                if (rewardList.Count > 0)
                {
                    return rewardList[0];
                }
                return null;
            }
        }
        public int MainRewardCount => MainReward?.IntAmount ?? 0;

        /// <summary>
        /// CreateRewardsModel fills this in the constructors, so it is never null unless the setter
        /// assigns null.
        /// </summary>
        public ObservableList<RewardItemModel> RewardList
        {
            get => rewardList;
            set => rewardList = value;
        }

        #endregion

        #region Flags

        private bool lastMission;
        public bool LastMission
        {
            get => lastMission;
            set => SetProperty(ref lastMission, value);
        }

        private bool focusMission;
        public bool FocusMission
        {
            get => focusMission;
            set => SetProperty(ref focusMission, value);
        }
        #endregion

        #region Ucit Requriement
        /// <summary>
        /// The composed state doubles as the item-size index, which is why OnItemSizeChanged fires
        /// whenever State changes.
        /// </summary>
        public int ItemSizeIndex => (int)ViewState;

        public bool Completed => State == MissionState.Completed;

        public ICommand SelectCommand { get; set; }

        public System.Action OnItemSizeChanged { get; set; }

        public System.Action OnMissionStateChanged { get; set; }

        private string skeletonSkin;
        public string SkeletonSkin
        {
            get => skeletonSkin;
            set => SetProperty(ref skeletonSkin, value);
        }

        private string talk;
        public string Talk
        {
            get => talk;
            set => SetProperty(ref talk, value);
        }

        private string talkLocalization;
        public string TalkLocalization
        {
            get => talkLocalization;
            set => SetProperty(ref talkLocalization, value);
        }


        private bool handHint;
        public bool HandHint
        {
            get => handHint;
            set => SetProperty(ref handHint, value);
        }
        #endregion

        /// <summary>
        /// Without a message, State is the default value and CurrentValue is 0 until SetMessage is
        /// called.
        /// </summary>
        public MissionItemModel(Dravetix.Data.MissionItemData data)
        {
            nestData = data;

            Localization.Instance.LanguageChanged += OnLocalize;
            CreateRewardsModel();
        }

        public MissionItemModel(Dravetix.Data.MissionItemData data, Dravetix.LocalServer.MissionMessage message)
        {
            nestData = data;

            Localization.Instance.LanguageChanged += OnLocalize;
            CreateRewardsModel();

            // A null message is tolerated here and leaves the model in the same message-less state
            // as the other constructor.
            if (message != null)
            {
                nestMessage = message;
                nestMessage.PropertyChanged += NestMessage_PropertyChanged;
            }
        }

        /// <summary>
        /// Despite the name, this builds nothing: it returns whatever GameStateManager holds for
        /// the mission ID.
        /// </summary>
        public static MissionItemModel CreateMissionModel(MissionItemData data)
        {
            return GameStateManager.Instance.TryGetMissionModel(data.MissionID);
        }

        public void SetMissionOwner(IMissionOwner missionOwner)
        {
            owner = missionOwner;
        }

        /// <summary>
        /// A null message is ignored. The earlier message is unsubscribed before the new one is
        /// subscribed.
        /// </summary>
        public virtual void SetMessage(Dravetix.LocalServer.MissionMessage message)
        {
            if (message != null)
            {
                if (nestMessage != null)
                {
                    nestMessage.PropertyChanged -= NestMessage_PropertyChanged;
                }
                nestMessage = message;
                nestMessage.PropertyChanged += NestMessage_PropertyChanged;
                // All properties are re-announced because every message-derived value may differ.
                // This path does not refresh red points or raise OnItemSizeChanged, unlike a State
                // change arriving through the message.
                NotifyAllPropertiesChanged();

                if (owner != null)
                {
                    owner.OnMissionStateChange();
                }

                OnMissionStateChanged?.Invoke();
            }
        }

        /// <summary>
        /// Both subscriptions keep this model referenced by the message and by the Localization
        /// singleton until this is called.
        /// </summary>
        public void Release()
        {
            if(nestMessage != null)
            {
                nestMessage.PropertyChanged -= NestMessage_PropertyChanged;
            }
            Localization.Instance.LanguageChanged -= OnLocalize;
        }

        /// <summary>
        /// Orders FinalUncompleted missions last, then Completed missions first, then by higher
        /// Progress first, and otherwise returns 0. For example, a Completed mission compared with
        /// an uncompleted one at 0.9 returns -1. A null or non-MissionItemModel argument fails on
        /// model.State, and any exception surfaces as a plain System.Exception carrying only the
        /// message.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                MissionItemModel model = obj as MissionItemModel;

                if (State == MissionState.FinalUncompleted && model.State != MissionState.FinalUncompleted)
                {
                    return 1;
                }
                if (State != MissionState.FinalUncompleted && model.State == MissionState.FinalUncompleted)
                {
                    return -1;
                }


                if (State == MissionState.Completed && model.State != MissionState.Completed)
                {
                    return -1;
                }
                if (State != MissionState.Completed && model.State == MissionState.Completed)
                {
                    return 1;
                }

                if(Progress > model.Progress)
                {
                    return -1;
                }
                if(Progress < model.Progress)
                {
                    return 1;
                }


                return 0;
            } 
            catch(System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// Red points are keyed by the mission ID string within the category's red point type. A
        /// completed mission registers its key, and an uncompleted one unregisters it. A claimed
        /// mission leaves the current registration unchanged.
        /// </summary>
        public virtual void RefreshRedPointState(int respawnLevel = 0)
        {
            if (ViewModelManager.Instance == null)
            {
                return;
            }

            var redPointType = GetRedPointType(nestData.Category);
            if(redPointType == RedPointType.None)
            {
                return;
            }


            bool finish = State == MissionState.Completed;
            if(State == MissionState.Claimed)
            {
                return;
            }


            // This is reached only for non-Claimed states, so finish decides between registering
            // and unregistering.
            var redPointModel = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
            if (finish)
            {
                redPointModel.RegisterRedPoint(redPointType, nestData.MissionID.ToString());
            }
            else
            {
                redPointModel.UnegisterRedPoint(redPointType, nestData.MissionID.ToString());
            }
        }

        /// <summary>
        /// Weekly missions share the DailyMission red point type with daily missions, and
        /// categories not listed get None, which skips red points entirely.
        /// </summary>
        RedPointType GetRedPointType(MissionCategory category)
        {
            switch(category)
            {
                case MissionCategory.Achievement:
                    return RedPointType.AchievementMission;
                case MissionCategory.Dailiy:
                    return RedPointType.DailyMission;
                case MissionCategory.Weekly:
                    return RedPointType.DailyMission;
                case MissionCategory.BattlePath:
                    return RedPointType.BattlePath;
                default:
                    return RedPointType.None;
            }
        }
        /// <summary>
        /// One reward model is created per configured reward, in order, so the first becomes
        /// MainReward. Each reward gets the mission's detail icon. No rewards leaves an empty list.
        /// </summary>
        private void CreateRewardsModel()
        {
            rewardList = new ObservableList<RewardItemModel>();
            foreach (var reward in nestData.Rewards)
            {
                var rewardModel = new RewardItemModel(reward);
                rewardModel.DetailIconName = nestData.RewardDetailIcon;
                rewardList.Add(rewardModel);
            }
        }
        /// <summary>
        /// Only these three properties read Localization, so they are the only ones re-announced
        /// when the language changes.
        /// </summary>
        protected virtual void OnLocalize()
        {
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("Description");
            NotifyPropertyChanged("ShorDesc");
        }

        /// <summary>
        /// The message's property name is forwarded unchanged, so same-named properties here update
        /// directly. Properties derived from State or CurrentValue need the explicit notifications
        /// below.
        /// </summary>
        protected virtual void NestMessage_PropertyChanged(object sender, string propertyName)
        {
            NotifyPropertyChanged(propertyName);


            if(propertyName == "State")
            {
                NotifyPropertyChanged("Completed");
                NotifyPropertyChanged("ViewState");
                NotifyPropertyChanged("ItemSizeIndex");
                // Red points, the owner, and the callbacks run after the bindable notifications,
                // so listeners see the new state values.
                RefreshRedPointState();

                if (owner != null)
                {
                    owner.OnMissionStateChange();
                }
                OnItemSizeChanged?.Invoke();
                OnMissionStateChanged?.Invoke();


                CheckBattlePathTutorial();
            }

            if(propertyName == "CurrentValue")
            {
                NotifyPropertyChanged("ProgressDesc");
                NotifyPropertyChanged("Progress");
            }
        }

        private void CheckBattlePathTutorial()
        {
            if(this.Category != MissionCategory.BattlePath)
            {
                return;
            }

            if(TutorialManager.Instance ==null)
            {
                return;
            }
        }
    }
}
