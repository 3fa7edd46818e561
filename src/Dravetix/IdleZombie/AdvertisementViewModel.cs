/*
 * Shows rewarded ads and tracks their state for the data-binding layer: on Start it gives every ad
 * model in GameStateManager a claim command that calls ViewAd, subscribes to the server's view-ad
 * and countdown replies, and refreshes countdown text every second. ViewAd sends the request and,
 * for most ad types, opens a mask panel with a timeout; OnReplyViewAdEvent closes the mask and
 * then reports failure by toast or pays the reward. The currentItem set by ViewAd is the item the
 * reply handler and the message-box helpers act on later, so a reply is taken to belong to the
 * most recent ViewAd call.
 */
using Dravetix.DataBinding;
using Dravetix.Data;
using UnityEngine;
using System.Collections;
using System;
using Dravetix.LocalServer;
using System.Text;
using Dravetix.Utility;
using Dravetix.Service;

namespace Dravetix.IdleZombie
{
    public class AdvertisementViewModel : BindableMonoBehaviour
    {
        const string BindingName = "AdvertisementViewModel";

        [SerializeField]
        private float waitTime = 10f;

        /// <summary>
        /// Seconds between playing the collect effect and firing the reward trigger when a message
        /// box is closed after success.
        /// </summary>
        private float fxDelayTime = 0.4f;
        private GameStateManager gsm { get; set; }
        private IEnumerator timeoutTask { get; set; }
        private Timer timer { get; set; }
        private IEnumerator delayTask { get; set; }

        private AdvertisementItemModel currentItem;
        public AdvertisementItemModel CurrentItem { get => currentItem; set => SetProperty(ref currentItem, value); }

        private string doubleSpeedGold;
        public string DoubleSpeedGold { get => doubleSpeedGold; set => SetProperty(ref doubleSpeedGold, value); }

        public ICommand ExitMsgBox { get; set; }

        static AdvertisementViewModel instance;

        /// <summary>
        /// Returns the object that Awake registered, falling back to a scene search; OnDestroy sets
        /// it back to null.
        /// </summary>
        public static AdvertisementViewModel Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = FindObjectOfType<AdvertisementViewModel>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// gsm must be set before LoadData, which reads its ad dictionary; the server countdown
        /// request is sent only after the reply handler is subscribed.
        /// </summary>
        void Start()
        {
            timeoutTask = null;
            gsm = GameStateManager.Instance;
            timer = new Timer(1f);
            ExitMsgBox = new RelayCommand(() => { ExitMessageBox(true); });
            LoadData();
            
            BindUtility.AddSource(this, BindingName);
            ClientService.Instance.ReplyViewAdEvent += OnReplyViewAdEvent;
            ClientService.Instance.ReplyGetViewAdCountDownEvent += OnReplyGetViewAdCountDownEvent;
            ClientService.Instance.ServerService.GetViewAdCountDown();
            // Calls the countdown handler once a second, starting after one second, so the
            // countdown text updates locally between server replies.
            InvokeRepeating("OnReplyGetViewAdCountDownEvent", 1f, 1f);
        }

        /// <summary>
        /// Clears every ad model's ClaimCommand so the shared models no longer hold commands that
        /// call into this destroyed object, and stops any pending timeout.
        /// </summary>
        private void OnDestroy()
        {
            BindUtility.RemoveSource(this);
            foreach (var ad in gsm.AdItemModelDic.Values)
            {
                ad.ClaimCommand = null;
            }
            ClientService.Instance.ReplyViewAdEvent -= OnReplyViewAdEvent;
            ClientService.Instance.ReplyGetViewAdCountDownEvent -= OnReplyGetViewAdCountDownEvent;
            ResumeGameAudio();
            if (timeoutTask != null)
            {
                TimeService.Instance.StopTask(timeoutTask);
                timeoutTask = null;
            }
            instance = null;
        }

        /// <summary>
        /// Handles both the server reply and the repeating local tick. For each ad whose countdown
        /// is enabled and running, it either formats the time left or, once the countdown has
        /// elapsed, marks a refresh; several expired ads still lead to a single server request.
        /// </summary>
        private void OnReplyGetViewAdCountDownEvent()
        {
            var RemainTime = TimeSpan.Zero;
            var needUpdate = false;
            foreach (var item in gsm.AdItemModelDic.Values)
            {
                if (item.NestData != null && item.NestData.EnableCountdown && item.IsCountDown)
                {
                    if (TimeUtility.Now() - item.NestState.StartTime > item.NestData.CountDown)
                    {
                        needUpdate = true;
                    }
                    else
                    {
                        RemainTime = item.NestData.CountDown - (TimeUtility.Now() - item.NestState.StartTime);
                        StringBuilder sb = new StringBuilder();
                        // TotalHours keeps hours past a day, so 1 day 2 h 3 min 4 s becomes
                        // "26:03:04" instead of wrapping to "02:03:04".
                        item.CountDownFormat = sb.AppendFormat("{0:D2}:{1:D2}:{2:D2}",
                            (int)RemainTime.TotalHours,
                            RemainTime.Minutes,
                            RemainTime.Seconds).ToString();
                    }
                }
            }
            if (needUpdate)
                ClientService.Instance.ServerService.GetViewAdCountDown();
        }

        private void LoadData()
        {
            foreach (var ad in gsm.AdItemModelDic.Values)
            {
                AdvertisementItemModel curItem = ad;
                // Each command captures its own item; CanExecute reads CanViewAd every time it is
                // asked, so the button follows the item's current state.
                ad.ClaimCommand = new RelayCommand(
                    () => { ViewAd(curItem.NestData.Category); },
                    () => { return curItem.CanViewAd; });
            }
        }

        /// <summary>
        /// The category's data must have an ItemID that is a key in AdItemModelDic; otherwise the
        /// lookup throws.
        /// </summary>
        public void ViewAd(AdCategory category)
        {
            var adData = GameDataSet.Instance.GetAdvertisementItemData(category);
            CurrentItem = GameStateManager.Instance.AdItemModelDic[adData.ItemID];
            // CheckConfirm acts as a one-time gate: if it returns false the view stops and the
            // check stays set for the next attempt; if it passes or is absent, it is cleared so it
            // does not affect later views.
            if (currentItem.CheckConfirm != null)
            {
                if(!currentItem.CheckConfirm())
                {
                    return;
                }
            }
            currentItem.CheckConfirm = null;
            if(category == AdCategory.DeadReborn)
            {
                PlayerCharacter.Instance.LockPlayerMessage(true);
            }
            ClientService.Instance.ServerService.ViewAd(category);
            // SwitchView and FloatCoin ads get no mask or timeout, and the reply handler also
            // returns early for them, so the two stay matched.
            if (adData.ItemAdsType == AdsType.SwitchView || adData.ItemAdsType == AdsType.FloatCoin)
                return;
            StartTimeout();
        }

        /// <summary>
        /// Static entry that does nothing when no instance exists, for example before Awake or
        /// after OnDestroy.
        /// </summary>
        public static void PlayAd(AdCategory category)
        {
            if (instance == null)
                return;
            instance.ViewAd(category);
        }

        private void OnReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg)
        {
            // A paused game is resumed before the reply is handled.
            if( Time.timeScale == 0)
            {
                Time.timeScale = 1;
            }
            var adData = GameDataSet.Instance.GetAdvertisementItemData(replyMsg.Category);
            if (adData.ItemAdsType == AdsType.SwitchView || adData.ItemAdsType == AdsType.FloatCoin)
                return;
            StopTimeout();
            // A failed ad that uses a message box closes it as cancelled, which passes false to
            // BuyCallback.
            if (adData.EnableMsgBox && result != ViewAdResult.Success)
                ExitMsgBox.Execute();
            // TimesLimit and PlayerLocked show the same localized text 179; every other
            // non-success result shows text 209.
            if(result == ViewAdResult.TimesLimit)
            {
                ToastController.Instance.Show(Localization.Instance.Get(179));
                return;
            }
            else if(result == ViewAdResult.PlayerLocked)
            {
                ToastController.Instance.Show(Localization.Instance.Get(179));
                return;
            }
            else if (result != ViewAdResult.Success)
            {
                ToastController.Instance.Show(Localization.Instance.Get(209)); //Check network status.
                return;
            }
            ViewAdMissionSuccess(replyMsg.Category);
        }

        /// <summary>
        /// With a message box, the reward is delayed through CloseMessageBox; without one, the
        /// reward and collect triggers fire at once. BuyCallback receives true in both cases.
        /// </summary>
        private void ViewAdMissionSuccess(AdCategory category)
        {
            if (Screen.orientation != ScreenOrientation.Portrait)
                Screen.orientation = ScreenOrientation.Portrait;
            if (currentItem != null)
            {
                if (currentItem.NestData.EnableMsgBox)
                    CloseMessageBox();
                else
                {
                    currentItem.GetRewardTrigger.Invoke(true);
                    if(currentItem.RewardItemModel != null)
                    {
                        currentItem.RewardItemModel.CollectTrigger.Invoke(PlayableAction.Play);
                    }
                }
                if(currentItem.BuyCallback != null)
                {
                    currentItem.BuyCallback(true);
                }
            }
        }

        #region Timeout
        /// <summary>
        /// Does nothing while a timeout is already pending, so repeated views do not stack mask
        /// panels or scheduled tasks.
        /// </summary>
        void StartTimeout()
        {
            if (timeoutTask != null)
                return;
            ScreenManagerEx.Instance.OpenPanel(ScreenStates.MaskMessageBox);
            timeoutTask = TimeService.Instance.CreateScheduledAction(WaitTimeoutShowVideoAd, TimeSpan.FromSeconds(waitTime));
            TimeService.Instance.StartTask(timeoutTask);
        }

        /// <summary>
        /// Runs after waitTime seconds without a reply. It closes the mask and clears timeoutTask
        /// so the next ViewAd can start a new timeout.
        /// </summary>
        void WaitTimeoutShowVideoAd()
        {
            ScreenManagerEx.Instance.ClosePanel(ScreenStates.MaskMessageBox);
            if (timeoutTask != null)
            {
                TimeService.Instance.StopTask(timeoutTask);
                timeoutTask = null;
            }
            ResumeGameAudio();
        }

        /// <summary>
        /// Called when the reply arrives; it undoes StartTimeout so the scheduled close never runs
        /// afterwards.
        /// </summary>
        void StopTimeout()
        {
            ScreenManagerEx.Instance.ClosePanel(ScreenStates.MaskMessageBox);
            ResumeGameAudio();
            if (timeoutTask != null)
            {
                TimeService.Instance.StopTask(timeoutTask);
                timeoutTask = null;
            }
        }
        #endregion

        public void MuteGameAudio()
        {
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.MuteAllAudio();
            }
        }

        private void ResumeGameAudio()
        {
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.ResumeAllAudio();
            }
        }

        private void ExitMessageBox(bool cancel)
        {
            MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.Close);
            // A success's close tells the buy callback nothing; ViewAdMissionSuccess tells it true.
            if(cancel && currentItem.BuyCallback != null)
            {
                currentItem.BuyCallback(false);
            }
            // CancelCallback is called on both paths and receives false when the box closes after
            // a success.
            currentItem.CancelCallback?.Invoke(cancel);
        }

        /// <summary>
        /// Blocks input under the "DelayFx" key and plays the collect effect. DelayCloseMessageBox
        /// fires the reward fxDelayTime seconds later (0.4 s by default) and turns input back on.
        /// </summary>
        private void CloseMessageBox()
        {
            ExitMessageBox(false);
            ScreenManagerEx.Instance.SetInputState("DelayFx", false);
            currentItem.CollectTrigger.Invoke(PlayableAction.Play);
            delayTask = TimeService.Instance.CreateScheduledAction(DelayCloseMessageBox, fxDelayTime);
            TimeService.Instance.StartTask(delayTask);
        }

        private void DelayCloseMessageBox()
        {
            delayTask = null;
            currentItem.GetRewardTrigger.Invoke(true);
            ScreenManagerEx.Instance.SetInputState("DelayFx", true);
        }
    }
}
