/*
 * Tracks the player's double-income end time and turns it into display text, a progress value and
 * an active flag. A one-second tick and any change of the player's DoubleIncomeDate both run
 * UpdateState, which compares the current time with that date. A change of the active flag asks
 * the ability manager to refresh, and the manager calls Modify, which adds the buff only while the
 * flag is set. Initialize registers the view model as a data modifier and event listener, and
 * Release undoes those registrations.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Shows the remaining double-income time and, while the buff is active, adds a buff of 1 to
    /// the floors' output (BuildingOut) through Modify.
    /// </summary>
    public class DoubleIncomeViewModel : BindableObject, IViewModel, IDataModifier
    {
        private string doubleIncomeTime;
        private string shortIncomeTime;
        private float progress;
        private bool isDoubleIncome;
        private AdvertisementItemModel advertisementItem;
        string timeRemain;

        public string ViewModel => "DoubleIncomeViewModel";
        public string DoubleIncomeTime
        {
            get => doubleIncomeTime;
            set => SetProperty(ref doubleIncomeTime, value);
        }

        public AdvertisementItemModel AdvertisementItem
        {
            get => advertisementItem;
            set => SetProperty(ref advertisementItem, value);
        }

        public string TimeRemain
        {
            get => timeRemain;
            set => SetProperty(ref timeRemain, value);
        }

        public bool IsDoubleIncome
        {
            get => isDoubleIncome;
            set
            {
                // Refresh runs only when the value actually changes, so the per-second UpdateState
                // does not recompute abilities on every tick.
                if (!SetProperty(ref isDoubleIncome, value))
                    return;
                AbilityManager.Instance.Refresh();
            }
        }

        public float Progress
        {
            get => progress;
            set => SetProperty(ref progress, value);
        }

        public string ShortIncomeTime
        {
            get => shortIncomeTime;
            set => SetProperty(ref shortIncomeTime, value);
        }

        public AdMissionState MissionState
        {
            // Reports Unavailable when no advertisement item is loaded.
            get => advertisementItem?.MissionState ?? AdMissionState.Unavailable;
        }

        public ICommand CloseCommand { get; set; }

        public void Initialize()
        {
            LoadData();

            CloseCommand = new RelayCommand(OnExitMessageBox);

            TimeService.Instance.OnSecondEvent += OneSecondCallback;
            MessageBoxManager.Instance.RegisterStateEvent(ScreenStates.DoubleIncomeMessageBox, OnEnterDoubleIncome);
            Localization.Instance.LanguageChanged += OnLocalize;
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsgOnPropertyChanged;
            AbilityManager.Instance.AddDataModifier(this, true);
        }

        public void Release()
        {
            if (TimeService.Instance)
            {
                TimeService.Instance.OnSecondEvent -= OneSecondCallback;
            }
            Localization.Instance.LanguageChanged -= OnLocalize;
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsgOnPropertyChanged;
            AbilityManager.Instance.RemoveDataModifier(this, true);
        }

        private void OnExitMessageBox()
        {
            MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.No);
        }

        public void OnLocalize()
        {
            // Raises change notifications for all properties so that bound text re-reads its
            // localized strings.
            NotifyAllPropertiesChanged();
        }

        private void LoadData()
        {
            advertisementItem = GameStateManager.Instance.GetAdvertisementItemModel(AdCategory.AdMissionIncome);

            _ = advertisementItem.NestData.AdMissions;
        }

        private void OnEnterDoubleIncome()
        {
        }

        private void PlayerMsgOnPropertyChanged(object sender, string propertyName)
        {
            // Reacts at once to a new end date instead of waiting for the next tick, then closes
            // the current message box.
            if (propertyName == "DoubleIncomeDate")
            {
                UpdateState();
                OnExitMessageBox();
            }
        }

        private void UpdateState()
        {
            IsDoubleIncome = TimeUtility.Now() < PlayerCharacter.Instance.PlayerMsg.DoubleIncomeDate;
            if (isDoubleIncome)
            {
                var timeSpan = PlayerCharacter.Instance.PlayerMsg.DoubleIncomeDate - TimeUtility.Now();
                // Hours come from TotalHours and do not wrap at 24: with 26 h 5 min 3 s left the
                // text is "26:05:03".
                DoubleIncomeTime = $"{(int)timeSpan.TotalHours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";

                string shortIncomeFormat = null;
                // The short text picks a format by the time left. Under a minute it passes whole
                // seconds, under an hour it passes whole minutes and seconds, otherwise hours,
                // minutes and seconds. Example: with 90 seconds left the minutes form gets 1 and
                // 30.
                if (timeSpan.TotalMinutes < 1)
                {
                    shortIncomeFormat = Localization.Instance.Get(99);
                    ShortIncomeTime = string.Format(shortIncomeFormat, (int) timeSpan.TotalSeconds);
                }
                else if (timeSpan.TotalHours < 1)
                {
                    shortIncomeFormat = Localization.Instance.Get(98);

                    ShortIncomeTime = string.Format(shortIncomeFormat, (int) timeSpan.TotalMinutes, timeSpan.Seconds);
                }
                else
                {
                    shortIncomeFormat = Localization.Instance.Get(97);

                    ShortIncomeTime = string.Format(shortIncomeFormat, (int) timeSpan.TotalHours, timeSpan.Minutes,
                        timeSpan.Seconds);
                }

                // The bar is full for an hour or more; with 30 minutes left it reads 1800 / 3600 =
                // 0.5.
                Progress = Mathf.Clamp01((float)timeSpan.TotalSeconds / 3600);
            }
            else
            {
                Progress = 0;
                DoubleIncomeTime = "00:00:00";
            }
        }

        private void OneSecondCallback()
        {
            UpdateState();
        }

        public void Modify(Action<double, ModifyDataType, AbilityOperation, string> modifyFunc)
        {
            // Reads the field that UpdateState sets, so the buff matches the most recently
            // computed state.
            if (isDoubleIncome)
            {
                modifyFunc(1, ModifyDataType.BuildingOut, AbilityOperation.Add, "Buff");
            }
        }
    }
}
