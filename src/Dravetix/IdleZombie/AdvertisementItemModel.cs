/*
 * Wraps an advertisement reward entry for data binding. Static config comes from GameDataSet by
 * item id or category. A mutable AdvertisementItemState, swapped in with SetItemState, supplies
 * view counts, item state and mission state. Getters combine both to derive display strings, free
 * and valid flags, and the reward icon and amount from the first configured reward.
 * OnStatePropertyChanged turns changes raised by the state object into notifications for every
 * dependent property, language changes re-notify localized text, and Release must be called to
 * detach the language and state handlers.
 */
using System;
using System.Linq;
using System.Text;
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using Dravetix.Utility;

namespace Dravetix.IdleZombie
{
public class AdvertisementItemModel : BindableObject
{
    internal Action<bool> BuyCallback;
    internal Action<bool> CancelCallback;
    internal Func<bool> CheckConfirm;
    /// <summary>
    /// Falls back to Gold when the entry has no reward, and this also decides FlyRewardIcon's
    /// default icon.
    /// </summary>
    public UIItemFlyManager.TargetType TargetType => rewardItemModel?.TargetType ?? UIItemFlyManager.TargetType.Gold;

    //Countdown format
    private string countDownFormat;

    public string CountDownFormat
    {
        get { return countDownFormat; }
        set
        {
            // SetProperty returns true only on an actual change, so FormatDescription is
            // re-notified only then.
            if (SetProperty(ref countDownFormat, value))
            {
                NotifyPropertyChanged("FormatDescription");
            }
        }
    }


    private AdvertisementItem nestData;

    public AdvertisementItem NestData
    {
        get { return nestData; }
    }

    private AdvertisementItemState nestState;

    public AdvertisementItemState NestState
    {
        get { return nestState; }
    }

    private RewardItemModel rewardItemModel;

    public RewardItemModel RewardItemModel
    {
        get { return rewardItemModel; }
    }

    public bool IsCountDown
    {
        get { return nestState.ItemState == AdsItemState.CountDown; }
    }

    public AdsItemState ItemState
    {
        get { return nestState.ItemState; }
    }

    public AdMissionState MissionState
    {
        get { return nestState?.MissionState ?? AdMissionState.None; }
    }

    public bool CanViewAd
    {
        get { return nestState.ItemState == AdsItemState.Ready; }
    }

    public int ViewAdCount
    {
        get { return nestState.ViewCount; }
    }

    public int DailyViewCount
    {
        get { return nestData.DailyCount; }
    }

    /// <summary>
    /// Shows views so far against the daily cap, e.g. 3 views of 5 gives "3/5".
    /// </summary>
    public string ViewCountDesc
    {
        get { return $"{ViewAdCount}/{DailyViewCount}"; }
    }

    public string ItemID => nestData.ItemID;
    public string ItemName => global::Localization.Instance.Get(nestData.ItemName);

    public string Description => global::Localization.Instance.Get(nestData.Description);

    public string RemainCountDesc => $"{nestData.DailyCount - nestState.ViewCount}/{nestData.DailyCount}";

    public bool EnableDailyCount => nestData.EnableDailyCount;

    public string RewardIcon => rewardItemModel == null ? "" : rewardItemModel.ItemData.IconName;

    /// <summary>
    /// Resolution order: empty when there is no reward, then the configured fly icon, then a
    /// diamond or gold icon chosen by TargetType.
    /// </summary>
    public string FlyRewardIcon
    {
        get
        {
            if (rewardItemModel == null)
            {
                return "";
            }

            if (!string.IsNullOrEmpty(nestData.FlyRewardIcon))
            {
                return nestData.FlyRewardIcon;
            }

            if (TargetType == UIItemFlyManager.TargetType.Diamond)
            {
                return "Icon_zuanshi";
            }

            return "ICON_jinbi";
        }
    }

    /// <summary>
    /// The reward amount is cast to int, and is 0 when there is no reward.
    /// </summary>
    public int RewardAmount => rewardItemModel == null ? 0 : (int)rewardItemModel.Amount;

    /// <summary>
    /// Compares against FreeCount using today's views when free views reset daily, otherwise
    /// lifetime views; e.g. FreeCount 2 with 1 view is free. With a null state the lifted
    /// comparison yields false.
    /// </summary>
    public bool IsFree
    {
        get
        {
            if (nestData.DailyResetFree)
            {
                return nestState?.ViewCount < nestData.FreeCount;
            }
            else
            {
                return nestState?.TotalViewCount < nestData.FreeCount;
            }
        }
    }

    /// <summary>
    /// With the daily cap enabled, the item becomes invalid once ViewCount reaches DailyCount;
    /// otherwise only a running countdown makes it invalid. A null state fails the cap check but
    /// passes the countdown check.
    /// </summary>
    public bool Valid
    {
        get
        {
            bool dailyCountValid = true;
            if (nestData.EnableDailyCount)
            {
                dailyCountValid = nestState?.ViewCount < nestData.DailyCount;
            }

            if (dailyCountValid)
            {
                return nestState?.ItemState != AdsItemState.CountDown;
            }

            return false;
        }
    }

    public ICommand ClaimCommand
    {
        get { return claimCommand; }
        set { SetProperty(ref claimCommand, value); }
    }

    public bool AdRemoved => nestData.SupportRemove || IsFree;

    public AdCategory Category => nestData.Category;

    public global::BooleanEvent GetRewardTrigger
    {
        get { return getRewardTrigger; }
        set { getRewardTrigger = value; }
    }


    public bool IsAdReady
    {
        get { return isAdReady; }
        set { SetProperty(ref isAdReady, value); }
    }

    public string RewardInfo
    {
        get { return rewardInfo; }
        set { SetProperty(ref rewardInfo, value); }
    }

    public PlayableTrigger CollectTrigger
    {
        get { return collectTrigger; }
        set { SetProperty(ref collectTrigger, value); }
    }

    global::BooleanEvent getRewardTrigger = new global::BooleanEvent();
    PlayableTrigger collectTrigger = new PlayableTrigger();

    /// <summary>
    /// Both constructors start from a fresh empty state until SetItemState supplies the real one,
    /// and both subscribe to language changes that Release removes.
    /// </summary>
    public AdvertisementItemModel(string itemID)
    {
        nestData = GameDataSet.Instance.GetAdvertisementItemData(itemID);
        nestState = new AdvertisementItemState();
        global::Localization.Instance.LanguageChanged += OnLocalize;
        InitRewardItemModel();
    }

    public AdvertisementItemModel(AdCategory itemCategory)
    {
        nestData = GameDataSet.Instance.GetAdvertisementItemData(itemCategory);
        nestState = new AdvertisementItemState();
        global::Localization.Instance.LanguageChanged += OnLocalize;
        InitRewardItemModel();
    }


    public void Release()
    {
        global::Localization.Instance.LanguageChanged -= OnLocalize;
        if (nestState != null)
        {
            nestState.PropertyChanged -= OnStatePropertyChanged;
        }
    }

    void OnLocalize()
    {
        NotifyPropertyChanged("ItemName");
        NotifyPropertyChanged("Description");
        NotifyPropertyChanged("CanViewAd");
    }

    /// <summary>
    /// Only the first configured reward is modelled; with an empty list rewardItemModel stays null
    /// and the reward getters return their empty defaults.
    /// </summary>
    void InitRewardItemModel()
    {
        if (nestData.RewardItems.Count > 0)
        {
            var reward = nestData.RewardItems.FirstOrDefault();
            rewardItemModel = new RewardItemModel(reward);
        }
    }

    string rewardInfo;
    ICommand claimCommand = null;
    bool isAdReady = false;

    public ICommand BuyCommand { get; set; } = null;

    /// <summary>
    /// Subscribes to the new state and re-notifies every binding, because all derived properties
    /// may have changed.
    /// </summary>
    public void SetItemState(AdvertisementItemState msg)
    {
        nestState = msg;
        nestState.PropertyChanged += OnStatePropertyChanged;
        NotifyAllPropertiesChanged();
    }

    private void OnStatePropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "ItemState")
        {
            NotifyPropertyChanged("ItemState");
            NotifyPropertyChanged("CanViewAd");
            NotifyPropertyChanged("IsCountDown");
            NotifyPropertyChanged("CanClaim");
            NotifyPropertyChanged("Valid");
            // The text is built from the configured CountDown span, not a remaining time, and
            // total hours are not capped at 24: a span of 1 day 2 h 3 min 4 s becomes "26:03:04".
            if (nestState.ItemState == AdsItemState.CountDown)
            {
                var span = NestData.CountDown;
                var sb = new StringBuilder();
                CountDownFormat = sb.AppendFormat("{0:D2}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes,
                    span.Seconds).ToString();
            }
        }
        else if (propertyName == "ViewCount")
        {
            // A view count change affects counts, free status, ad removal, validity and derived
            // state, so every dependent property is re-notified.
            NotifyPropertyChanged("ItemState");
            NotifyPropertyChanged("ViewAdCount");
            NotifyPropertyChanged("ViewCountDesc");
            NotifyPropertyChanged("RemainCountDesc");
            NotifyPropertyChanged("CanViewAd");
            NotifyPropertyChanged("IsFree");
            NotifyPropertyChanged("AdRemoved");
            NotifyPropertyChanged("Valid");
        }
        else if (propertyName == "MissionState")
        {
            NotifyPropertyChanged("MissionState");
        }
    }
}
}
