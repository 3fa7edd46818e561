using System.Linq;
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.IdleZombie;
using Dravetix.Platform;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    [Collection("InProcess")]
    public class SettingsTests
    {
        [Fact]
        public void SwitchesAreSavedAndHeldAfterARestart()
        {
            using (var player = new PlayerRun())
            {
                Assert.Contains("True\nFalse\n", player.Run("show GameSettingViewModel.SoundSwitch\ntap GameSettingViewModel.SwitchSoundCommand\nshow GameSettingViewModel.SoundSwitch\n"
                    + "tap GameSettingViewModel.SwitchEffectCommand\ntap GameSettingViewModel.SwitchVibrationCommand\n"));
                Assert.Contains("False\nFalse\nFalse\n", player.Run("show GameSettingViewModel.SoundSwitch\nshow GameSettingViewModel.EffectSwitch\nshow GameSettingViewModel.VibrationSwitch\n"));
                using (new InProcessGame(player.DataPath))
                {
                    Assert.True(GameAudioManager.Instance.loopBgm.mute);
                    Assert.True(GameAudioManager.Instance.GetComponentsInChildren<AudioSource>(true).First(a => a.name == AudioName.GetGold.ToString()).mute);
                    Assert.False(VibrationManager.Instance.enabledVibration);
                }
            }
        }

        [Fact]
        public void NextLanguageReachesEveryTextThatListens()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("click Floor_Canteen\ntap GameSettingViewModel.NextLanguage\nwait 0.6\nscreen\ntap GameSettingViewModel.LastLanguage\nwait 0.6\nscreen\n");
                Assert.Contains("Text FloorDescriptionText: 可以建造的楼层。\n", output);
                Assert.Contains("Text FloorDescriptionText: A floor to build on.\n", output);
                Assert.Contains("Text CompletionText: 建筑 0 %\nText LoadingText: 加载中", output);
                Assert.Contains("Text LanguageText: 简体中文\n", output);
                Assert.Contains("Text CompletionText: Building 0 %\nText LoadingText: Loading", output);
                Assert.Contains("Text LanguageText: English\n", output);
            }
        }

        [Fact]
        public void RestorePurchasesRestoresNothing()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("tap GameSettingViewModel.RestoreCommand\nshow PlayerInfo.ViewDiamond\n");
                Assert.Contains("nothing was paid for", output);
                Assert.EndsWith("50\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void HudTextsFollowTheirValuesAndTheListMovesItsFocus()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("click AddWoodButton\nscreen\nclick SurvivorNextButton\nwait 0.5\nscreen\n");
                Assert.Contains("Text GoldText: 10500\n", output);
                Assert.Contains("Text SurvivorItem 0: Tom\nText SurvivorItem 1: Lily\nState", output);
                Assert.EndsWith("Text SurvivorItem 1: Lily\nText SurvivorItem 2: ???\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void HeldContinuousButtonRepeatsFasterAsItIsHeld()
        {
            using (var player = new PlayerRun())
            {
                // Past the first tutorial stage: a held press is cancelled while a step is active.
                player.EditSave(save => save["tutorialFlag"] = (ulong)ConditionTutorialStage.FloorFullState);
                using var game = new InProcessGame(player.DataPath);
                var source = new CommandCounter();
                BindUtility.AddSource(source, "Counter");
                var button = new GameObject("Hold").AddComponent<ContinuousButton>();
                button.path = "Counter.Command";
                button.holdMaxTime = 0.5f;
                button.continuousRange = new Vector2(0.3f, 0.1f);
                button.speedLerpTime = 1;
                PlayerLoop.Frame();
                button.OnPointerDown(new PointerEventData(EventSystem.current));
                Assert.Equal(1, source.Count);
                PlayerLoop.Run(1.5f);
                var firstCount = source.Count;
                PlayerLoop.Run(1);
                var secondCount = source.Count - firstCount;
                button.OnPointerUp(new PointerEventData(EventSystem.current));
                PlayerLoop.Run(1);
                Assert.InRange(firstCount, 4, 8);
                Assert.InRange(secondCount, 8, 11);
                Assert.Equal(firstCount + secondCount, source.Count);
                BindUtility.RemoveSource(source);
            }
        }

        private class CommandCounter
        {
            public int Count;

            public CommandCounter()
            {
                Command = new RelayCommand(() => Count++);
            }

            public ICommand Command { get; }
        }
    }
}
