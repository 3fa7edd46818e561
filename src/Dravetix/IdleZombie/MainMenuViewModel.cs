/*
 * Backs the main menu's bindings. Initialize builds commands that push screen states or open
 * message boxes, and hooks item-fly, screen-state, per-frame update and ad-reward events; Release
 * unhooks them. While the main menu is the top screen, no message box is open and an interstitial
 * is available, Update runs a 300-second timer; once it lapses, a later qualifying frame opens a
 * prompt whose callback shows the ad. A successful ad view asks the server for its reward, and the
 * reply event opens a reward box for the first returned entry. Entering and leaving the main menu
 * state switches the scene camera on and off.
 */
using System;
using Dravetix;
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using Dravetix.Service;
using Dravetix.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dravetix.IdleZombie
{
    public class MainMenuViewModel : BindableObject, IViewModel
    {
        bool showFloorInfo = false;

        bool startEvacuate = false;

        /// <summary>
        /// Binding and update key. ViewModelManager files this model under this name, and Update is
        /// registered and removed under the same name, so it must stay unique and unchanged.
        /// </summary>
        public string ViewModel => "MainMenuViewModel";

        public bool ShowGMTool => false;

        public bool ShowFloorInfo
        {
            get { return showFloorInfo; }
            set
            {
                SetProperty(ref showFloorInfo, value, nameof(ShowFloorInfo));

            }
        }



        Camera sceneCamera;
        int cullingMask;
        /// <summary>
        /// Set when a timer period lapses; the prompt opens on a later Update pass that still meets
        /// all three gating conditions.
        /// </summary>
        bool showInterstitial;
        /// <summary>
        /// Start of the current interstitial timer period; set in Initialize and reset each time a
        /// period lapses.
        /// </summary>
        DateTime lastShow;

        public ICommand FloorMenuCommand { get; private set; }

        public ICommand CharacterMenuCommand { get; private set; }

        public ICommand SettingCommand { get; private set; }

        public ICommand DoubleIncomeCommand { get; private set; }

        public ICommand BuildProgressCommand { get; private set; }

        public void Initialize()
        {
            FloorMenuCommand = new RelayCommand(() =>
            {
                ScreenManagerEx.Instance.PushState(ScreenStates.FloorMenu);
            });

            CharacterMenuCommand = new RelayCommand(() =>
            {
                ScreenManagerEx.Instance.PushState(ScreenStates.CharacterMenu);
            });

            SettingCommand = new RelayCommand(() =>
            {
                MessageBoxManager.Instance.Open(ScreenStates.SettingMessageBox, ScreenStates.DummyMsgboxArgs);
            });

            DoubleIncomeCommand = new RelayCommand(() =>
            {
                MessageBoxManager.Instance.Open(ScreenStates.DoubleIncomeMessageBox, ScreenStates.DummyMsgboxArgs);
            });

            BuildProgressCommand = new RelayCommand(() =>
            {
                ScreenManagerEx.Instance.PushState(ScreenStates.BuildProgressMenu);
            });

            // Every item fly that reaches its target unlocks player messages; Release removes this
            // handler.
            UIItemFlyManager.Instance.ItemReachTarget += RefreshView;

            // The timer starts at initialization, so the first prompt comes no sooner than 300
            // seconds later.
            lastShow = TimeUtility.Now();
            // The zero interval runs Update through UpdateMono on every tick; Release unregisters
            // it by the same ViewModel name.
            UpdateMono.RegisterUpdate(ViewModel, Update, TimeSpan.Zero);
            // Camera toggling is tied to the enter and exit events of the MainMenu screen state.
            ScreenManagerEx.Instance.RegisterStateEvent(ScreenStates.MainMenu, OnEnterMainScene, OnExitMainScene);
            ClientService.Instance.ReplyClaimAdRewardEvent += Instance_ReplyClaimAdRewardEvent;
        }

        public void Release()
        {
            // The managers are checked for existence before unsubscribing; ClientService and
            // UpdateMono are called without such a check.
            if (UIItemFlyManager.Instance)
            {
                UIItemFlyManager.Instance.ItemReachTarget -= RefreshView;
            }

            if (ScreenManagerEx.Instance)
            {
                ScreenManagerEx.Instance.UnregisterStateEvent(ScreenStates.MainMenu, OnEnterMainScene, OnExitMainScene);
            }

            UpdateMono.UnegisterUpdate(ViewModel);
            ClientService.Instance.ReplyClaimAdRewardEvent -= Instance_ReplyClaimAdRewardEvent;
        }

        /// <summary>
        /// Both arguments are ignored; any arrival releases the player message lock.
        /// </summary>
        private void RefreshView(UIItemFlyManager.TargetType arg1, double arg2)
        {

            PlayerCharacter.Instance.LockPlayerMessage(false);
        }

        private void OnExitMainScene()
        {
            SceneCameraActive(false);
        }

        private void OnEnterMainScene()
        {

            SceneCameraActive(true);
        }

        /// <summary>
        /// Does nothing when no SceneCameraController exists.
        /// </summary>
        public void SceneCameraActive(bool enable)
        {
            if (SceneCameraController.Instance)
            {
                SceneCameraController.Instance.SceneCameraActive(enable);
            }
        }

        /// <summary>
        /// While any early return fires, the timer is not checked and lastShow is not reset, so a
        /// lapsed period waits. For example, if the player spends 400 seconds in another menu, the
        /// first main-menu frame sets the flag and the next frame opens the prompt.
        /// </summary>
        private void Update()
        {
            if (!AdvertisementManager.Instance.IsFullScreenVideoAvailable("DefaultInterstitial"))
            {
                return;
            }
            if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu)
            {
                return;
            }
            if (!string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG))
            {
                return;
            }
            // showInterstitial is cleared at once, so the prompt opens only once per timer period;
            // its answer shows the interstitial.
            if (showInterstitial)
            {
                MessageBoxManager.MessageBoxArgs msgBoxArgs = new MessageBoxManager.MessageBoxArgs();
                msgBoxArgs.resultCallback = ShowIntersitial;
                MessageBoxManager.Instance.Open(ScreenStates.InterstitialAdsMessageBox, msgBoxArgs);
                showInterstitial = false;
            }
            else
            {
                // The timer resets when the flag is set, not when the prompt opens, so the next
                // 300 seconds count from here.
                if (TimeUtility.Now() - lastShow > TimeSpan.FromSeconds(300))
                {
                    showInterstitial = true;
                    lastShow = TimeUtility.Now();
                }
            }
        }

        private void ShowIntersitial(MessageBoxResult result)
        {
            if (AdvertisementManager.Instance != null)
            {
                // Only a Success result claims the server reward for the DefaultInterstitial
                // placement; the server reply arrives through Instance_ReplyClaimAdRewardEvent.
                AdvertisementManager.Instance.ShowImmediately("DefaultInterstitial", AdsType.Nothing, (res) =>
                {
                    if (res == AdsResult.Success)
                    {
                        ClientService.Instance.ServerService.ClaimAdReward("DefaultInterstitial");
                    }

                }
                );
            }
        }

        /// <summary>
        /// adSceneID is not checked, so the box opens for any successful reply this event delivers.
        /// A failed result or an empty or null entry list opens nothing, and only the first entry's
        /// icon and amount are shown.
        /// </summary>
        private void Instance_ReplyClaimAdRewardEvent(string adSceneID, InventoryResult result, ViewAdReplyMessage reply)
        {
            if (result != InventoryResult.Success)
            {
                return;
            }
            if (reply.EntryList == null || reply.EntryList.Count == 0)
            {
                return;
            }
            var currencyItemData = GameDataSet.Instance.GetCurrencyItemData(reply.EntryList[0].ItemID);
            var msgBoxArgs = new MessageBoxManager.MessageBoxArgs();
            msgBoxArgs.iconName = currencyItemData.IconName;
            // For example, an entry amount of 250 gives the text "250".
            msgBoxArgs.messageText = string.Format("{0}", reply.EntryList[0].Amount);
            MessageBoxManager.Instance.Open(ScreenStates.RewardMessageBox, msgBoxArgs);
        }
    }


}
