/*
 * Drives the offline-income message box. When the server's offline-gold reply arrives, the handler
 * fills the time, gold, progress and manager texts and, once per visit, opens the box directly or
 * after the current tutorial ends. Three claim commands (normal, ad, paid) lock input and send one
 * claim request; the claim reply closes the box, stops ad polling, then plays reward effects or
 * shows an error toast. While the box is open, ad availability is polled through a rescheduling
 * TimeService task that the box's exit stops. Apart from their public setters, lockInput and
 * enterOfflineMenu are cleared only by the exit command.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using Dravetix.Service;
using Dravetix.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Dravetix.IdleZombie
{
    public class OfflineIncomeViewModel : BindableObject, IViewModel
    {
        internal bool claimOfflineReward;
        /// <summary>
        /// Handle of the current ad-poll task; null when no poll is held.
        /// </summary>
        private IEnumerator adCheck;
        private bool isAdReady;
        private bool canAfford;

        /// <summary>
        /// Set once the box has been opened for a reply, so later replies only refresh texts until
        /// the exit command clears it.
        /// </summary>
        private bool enterOfflineMenu;
        /// <summary>
        /// Set by any claim and read by all three command guards, so a second claim cannot be sent
        /// before exit.
        /// </summary>
        private bool lockInput = false;

        private const int MaxGoldEffectNumber = 10;

        #region ViewModel Property
        public string ViewModel => "OfflineIncomeViewModel";


        public bool EnterOfflineMenu
        {
            get => enterOfflineMenu;
            set => enterOfflineMenu = value;
        }


        public bool LockInput
        {
            get => lockInput;
            set => lockInput = value;
        }

        private long offlineGold;
        public string OfflineGold
        {
            // Formatted on each read from the raw offlineGold, with 10000d passed to the
            // converter; the property has no setter, so the reply handler raises its change notice
            // by name.
            get => Data.GoldNumberJsonConverter.ConvertNumberToString(offlineGold, 10000d);
        }
        private string offlineTime;
        public string OfflineTime
        {
            get => offlineTime;
            set => SetProperty(ref offlineTime, value, nameof(OfflineTime));
        }

        private string maxOfflineDesc;
        /// <summary>
        /// 可叠加的离线收益时间
        /// </summary>
        public string MaxOfflineDesc
        {
            get => maxOfflineDesc;
            set => SetProperty(ref maxOfflineDesc, value, nameof(MaxOfflineDesc));
        }

        public float Progress
        {
            get
            {
                var maxOfflineTimeMin = 2;
                // Fraction of a fixed two-hour cap. For example, 1 hour offline gives 3600 / 7200
                // = 0.5, and 3 hours clamps to 1. The cap is fixed here and does not come from the
                // reply's totalTicks.
                return Mathf.Clamp01((float)offlineTimeSpan.TotalSeconds / (maxOfflineTimeMin * 60 * 60));
            }
        }
        /// <summary>
        /// Diamond price compared in CanBuyOfflineReward.
        /// </summary>
        public int OfflineRewardPrice => 100;

        // 播放获得奖励
        public BooleanEvent GetRewardTrigger
        {
            get => getRewardTrigger;
            set => getRewardTrigger = value;
        }
        // 播放表现
        public PlayableTrigger EffectTrigger
        {
            get => effectTrigger;
            set => effectTrigger = value;
        }

        private int goldEffectNumber;
        /// <summary>
        /// 金币数量
        /// </summary>
        public int GoldEffectNumber
        {
            get => goldEffectNumber;
            set => SetProperty(ref goldEffectNumber, value, nameof(GoldEffectNumber));
        }

        public bool IsAdReady
        {
            get { return isAdReady; }
            set
            {
                SetProperty(ref isAdReady, value, nameof(IsAdReady));
            }
        }

        public bool CanAfford
        {
            get { return canAfford; }
            set
            {
                SetProperty(ref canAfford, value, nameof(CanAfford));

            }
        }
        #region 升级提示
        private string managerDesc;
        /// <summary>
        /// 管理员特权
        /// </summary>
        public string ManagerDesc
        {
            get => managerDesc;
            set => SetProperty(ref managerDesc, value, nameof(ManagerDesc));
        }

        private string managerMaxTime;
        /// <summary>
        /// 管理员特权
        /// </summary>
        public string ManagerMaxTime
        {
            get => managerMaxTime;
            set => SetProperty(ref managerMaxTime, value, nameof(ManagerMaxTime));
        }

        private string managerIncome;
        /// <summary>
        /// 管理员特权
        /// </summary>
        public string ManagerIncome
        {
            get => managerIncome;
            set => SetProperty(ref managerIncome, value, nameof(ManagerIncome));
        }

        private bool overNormalMaxTime;
        /// <summary>
        /// 超过普通管理员的最大时长。否则将会显示当前满2小时的最大时间
        /// </summary>
        public bool OverNormalMaxTime
        {
            get => overNormalMaxTime;
            set => SetProperty(ref overNormalMaxTime, value, nameof(OverNormalMaxTime));
        }
        #endregion
        public ICommand NormalOfflineIncome { get; set; }
        public ICommand AdOfflineIncome { get; set; }
        public ICommand BuyOfflineIncome { get; set; }
        public ICommand ExitCommand { get; set; }
        #endregion

        /// <summary>
        /// Each claim command pairs its action with a guard, and all three guards read lockInput.
        /// </summary>
        public void Initialize()
        {
            ExitCommand = new RelayCommand(OnExitCommand);
            NormalOfflineIncome = new RelayCommand(() =>
            {
                OnClaimOfflineReward(OfflineRewardState.NormalReward);
            }, AcceptInput);
            AdOfflineIncome = new RelayCommand(() =>
            {
                OnClaimOfflineReward(OfflineRewardState.AdReward);
            }, CanViewOfflineRewardAd);
            BuyOfflineIncome = new RelayCommand(() =>
            {
                OnClaimOfflineReward(OfflineRewardState.BuyReward);
            }, CanBuyOfflineReward);

            ClientService.Instance.ReplyOfflineGoldEvent += Instance_ReplyOfflineGoldEvent;
            ClientService.Instance.ReplyClaimOfflineGoldEvent += Instance_ReplyClaimOfflineGoldEvent;
            // Entering and leaving the offline box state start and stop the ad poll.
            MessageBoxManager.Instance.RegisterStateEvent(ScreenStates.OfflineIncomeMessageBox, OnEnterOfflineMenu, OnExitOfflineMenu);
        }

        public void Release()
        {
            ClientService.Instance.ReplyOfflineGoldEvent -= Instance_ReplyOfflineGoldEvent;
            ClientService.Instance.ReplyClaimOfflineGoldEvent -= Instance_ReplyClaimOfflineGoldEvent;
        }

        void OnExitCommand()
        {
            MessageBoxManager.Instance.CloseCurrentMessagebox(true);
            // Unlocks input so claims work on the next visit; enterOfflineMenu is cleared last, so
            // the next offline reply can open the box again.
            lockInput = false;
            CheckDailySign();
            enterOfflineMenu = false;
        }

        private void SubNotification(MessageBoxResult result)
        {
            CheckDailySign();
        }

        private void CheckDailySign()
        {
        }

        private void OnEnterOfflineMenu()
        {
            OnCheckAdState();
        }

        private void OnExitOfflineMenu()
        {
            // Returns early when no poll is held, so the claim reply can call this
            // unconditionally.
            if (adCheck == null)
            {
                return;
            }
            TimeService.Instance.StopTask(adCheck);
            adCheck = null;
        }

        private void OnCheckAdState()
        {
            // Reads availability for the OfflineReward ad scene, then schedules itself again with
            // an interval argument of 5, so each pass replaces adCheck with a new task.
            var adsItem = LocalServer.GameDataSet.Instance.GetAdvertisementItemData(AdCategory.OfflineReward);
            // The setter updates the bound view; CanViewOfflineRewardAd reads the field.
            IsAdReady = AdvertisementManager.Instance.IsRewardVideoAvailable(adsItem.AdSceneID);

            adCheck = TimeService.Instance.CreateScheduledAction(OnCheckAdState, 5);
            TimeService.Instance.StartTask(adCheck);
        }

        /// <summary>
        /// Offline duration from the last reply; only Progress reads it.
        /// </summary>
        TimeSpan offlineTimeSpan;

        private void Instance_ReplyOfflineGoldEvent(OfflineRewardMessage message)
        {
            if (adCheck != null)
            {
                // Restarts the held poll task, if one exists.
                TimeService.Instance.StartTask(adCheck);
            }

            // A zero-tick reply changes nothing: no texts are set and no box opens.
            if (message.ticks == 0)
            {
                return;
            }
            TimeSpan loginWorldSpan = new TimeSpan(message.ticks);
            var localizedTimeDesc = global::Localization.Instance.Get((int)TextID.离线时间格式);
            // Hours use Math.Floor of TotalHours, so durations over a day keep counting; 26 h 5 m
            // 9 s formats with 26, 5 and 9.
            OfflineTime = string.Format(localizedTimeDesc, Math.Floor(loginWorldSpan.TotalHours), loginWorldSpan.Minutes, loginWorldSpan.Seconds);
            offlineGold = message.offlineGold;
            NotifyPropertyChanged("OfflineGold");
            offlineTimeSpan = loginWorldSpan;
            NotifyPropertyChanged("Progress");
            // Opens the box only on the first reply of a visit; later replies only refresh the
            // texts.
            if (!enterOfflineMenu)
            {
                if (delayOpen != null)
                {
                    // Stops any earlier delayed-open coroutine, so two waits cannot each open the
                    // box.
                    TimeService.Instance.StopCoroutine(delayOpen);
                    delayOpen = null;
                }

                // During a tutorial, the box waits until no tutorial is current.
                if (TutorialManager.Instance.GetCurrentTutorial() != null)
                {
                    DelayOpenOfflineMsg();
                }
                else
                {
                    MessageBoxManager.Instance.Open(ScreenStates.OfflineIncomeMessageBox, ScreenStates.DummyMsgboxArgs);
                }

                // Set before a delayed box actually opens, so replies during the wait do not start
                // another open.
                enterOfflineMenu = true;

            }

            GoldEffectNumber = MaxGoldEffectNumber; // 10对应的表现主要是打开的时候的弹出对话，写死的

            // Extra offline time beyond the cap; zero shows only the cap-reached text.
            TimeSpan extraOfflineew = new TimeSpan(message.extraTicks);

            if (message.extraTicks == 0)
            {
                MaxOfflineDesc = global::Localization.Instance.Get((int)TextID.离线收益已达上限__游戏主界面);
            }
            else
            {
                // Extra time under one hour selects a different localized template. For example,
                // 45 minutes selects the first template with 0, 45, 0, while 2 h 10 m selects the
                // second with 2, 10, 0.
                var descTemplate = extraOfflineew.Ticks < TimeSpan.FromHours(1).Ticks ? global::Localization.Instance.Get((int)TextID.假期管理员离线上限额外增加不超过_1小时_游戏主界面) : global::Localization.Instance.Get((int)TextID.假期管理员离线上限额外增加_1小时_游戏主界面);
                var dynamicTime = string.Format(descTemplate, Math.Floor(extraOfflineew.TotalHours), extraOfflineew.Minutes, extraOfflineew.Seconds);
                MaxOfflineDesc = global::Localization.Instance.Get((int)TextID.离线收益已达上限__游戏主界面) + dynamicTime;
            }

            #region 管理员特权
            localizedTimeDesc = global::Localization.Instance.Get((int)TextID.你可以再次离线_XX小时XX分钟XX秒领取_X_游戏主界面);
            TimeSpan maxDuration = new TimeSpan(message.totalTicks);
            TimeSpan offlineDuration = new TimeSpan(message.offlineTicks);

            var template = global::Localization.Instance.Get((int)TextID.管理员离线_描述_游戏主界面);
            // The same template is formatted twice, once with the login span and once with
            // offlineTicks, and both results feed the manager description.
            var offlineTime = string.Format(localizedTimeDesc, (int)loginWorldSpan.TotalHours, loginWorldSpan.Minutes, loginWorldSpan.Seconds);
            var maxOflineTime = string.Format(global::Localization.Instance.Get((int)TextID.管理员最大领取时长_X小时_游戏主界面), (int)maxDuration.TotalHours, maxDuration.Minutes, maxDuration.Seconds);
            var oflineTime = string.Format(localizedTimeDesc, (int)offlineDuration.TotalHours, offlineDuration.Minutes, offlineDuration.Seconds);
            ManagerDesc = string.Format(template, offlineTime, oflineTime);
            ManagerMaxTime = maxOflineTime;
            ManagerIncome = string.Format(global::Localization.Instance.Get((int)TextID.管理员每小时收入_XX_游戏主界面), Data.GoldNumberJsonConverter.ConvertNumberToString(message.managerGold, 10000d));
            OverNormalMaxTime = message.overNormalMaxTime;
            #endregion
        }

        Coroutine delayOpen;
        private void DelayOpenOfflineMsg()
        {

            delayOpen = TimeService.Instance.StartTask(OpenOfflineMsg());
        }

        /// <summary>
        /// Yields one frame at a time until no tutorial is current, then opens the box once.
        /// </summary>
        private IEnumerator OpenOfflineMsg()
        {
            while (true)
            {
                if (TutorialManager.Instance.GetCurrentTutorial() == null)
                {
                    break;
                }
                yield return null;
            }
            MessageBoxManager.Instance.Open(ScreenStates.OfflineIncomeMessageBox, ScreenStates.DummyMsgboxArgs);
        }

        private void Instance_ReplyClaimOfflineGoldEvent(OfflineRewardResult result, OfflineRewardState rewardState, double gold)
        {
            // Stops ad polling and closes the box before reacting, whatever the result.
            OnExitOfflineMenu();
            MessageBoxManager.Instance.CloseCurrentMessagebox(true);
            if (result == OfflineRewardResult.Success)
            {
                // Success fires the bound reward and effect triggers; audio plays only when an
                // audio manager exists.
                getRewardTrigger.Invoke(true);
                effectTrigger.Invoke(PlayableAction.Play);
                if (GameAudioManager.Instance)
                {
                    GameAudioManager.Instance.PlaySingleAudio(AudioName.GetGold);
                }
            }
            else
            {
                // On failure lockInput stays set, so claims remain disabled until exit.
                ToastController.Instance.Show(global::Localization.Instance.Get((int)TextID.离线收益读取错误_请稍后重试_));
            }
        }

        private bool AcceptInput()
        {
            return !lockInput;
        }

        private bool CanBuyOfflineReward()
        {
            // Also writes CanAfford, so the bound view updates each time the guard is evaluated;
            // for example, 99 diamonds against the price of 100 gives false.
            return CanAfford = (PlayerCharacter.Instance.Diamond >= OfflineRewardPrice) && !lockInput;
        }

        private bool CanViewOfflineRewardAd()
        {
            // Reads the field, so the value comes from the latest poll.
            return !lockInput && isAdReady;
        }

        private void OnClaimOfflineReward(OfflineRewardState rewardState)
        {
            // Locks before sending, so the guards reject repeated taps while the request is
            // pending.
            lockInput = true;
            ClientService.Instance.ServerService.ClaimOfflineGold(rewardState);

        }

        //播放表现
        private BooleanEvent getRewardTrigger = new BooleanEvent();
        /// <summary>
        /// Created at construction; a successful claim reply invokes both triggers.
        /// </summary>
        private PlayableTrigger effectTrigger = new PlayableTrigger();
    }
}
