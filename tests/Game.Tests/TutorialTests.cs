using System.IO;
using System.Linq;
using Dravetix.Data;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial's stages from their tables, through the Player.
    /// </summary>
    public class TutorialTests
    {
        /// <summary>
        /// A save whose first stage is done, as its collect leaves it: the stage's flag saved and
        /// the collect's unlock mission complete; alsoDone adds later stages' flags.
        /// </summary>
        private static void FinishFirstStage(PlayerRun player, ConditionTutorialStage alsoDone = 0)
        {
            player.EditSave(save =>
            {
                save["tutorialFlag"] = (ulong)(ConditionTutorialStage.FloorFullState | alsoDone);
                save["missions"]["1002"]["state"] = "Completed";
            });
        }

        [Fact]
        public void NewGameRunsTheFirstStageStepByStepOnThePlayersActionsAndSavesIt()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("wait 2\nscreen\nwait 3\nclick TutorialHand\nclick TutorialContent\nwait 1.5\n" +
                    "click TutorialHand\nwait 0.5\nshow FloorViewModel.CurrentModel.ItemID\n" +
                    "tap FloorViewModel.CurrentModel.UpgradeCommand\nwait 15\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 25\n" +
                    "click Floor_Canteen\nwait 1\ntap MessageBox.YesCommand\nwait 11\nshow PlayerInfo.ViewGold\nclick TutorialHand\nwait 10\nshow PlayerInfo.ViewGold\n");
                Assert.Contains("State: Loading > MainMenu\nText TutorialContentText: Zombies are everywhere. Build the canteen to feed your survivors!\n", output);
                // The floor's step waits for the intro's answer, the collect for the player's tap
                // once the canteen is built and its income ready.
                Assert.Contains("click TutorialHand: no such object\n", output);
                var steps = new[] { "Intro", "BaseFloor", "Collect" }.Select(step => output.IndexOf("newbie_guide {\"stepid\":\"" + step + "\"}")).ToArray();
                Assert.True(steps[0] > 0 && steps[0] < steps[1] && steps[1] < steps[2], output);
                Assert.Contains("\nFloor_Canteen\n", output);
                Assert.Contains("\n350\n", output);
                Assert.EndsWith("\n370\nPlayer stopped\n", output);

                var save = player.LoadSave();
                Assert.NotEqual(0UL, (ulong)save["tutorialFlag"] & (ulong)ConditionTutorialStage.FloorFullState);
            }
        }

        [Fact]
        public void AfterARestartTheSavedStageIsSkippedAndTheUnlockAndHintPopupsOpenAndTheirAnswersMoveOn()
        {
            using (var player = new PlayerRun())
            {
                FinishFirstStage(player);
                // The unlock's answer points at the unlocked button, whose menu brings the hint; the
                // hint's answer brings the stage's dialogue once the main menu is back.
                var output = player.Run("wait 2\nscreen\ntap MessageBox.YesCommand\nwait 1.5\nclick TutorialHand\nwait 1\nscreen\n" +
                    "tap MessageBox.YesCommand\ntap CharacterViewModel.CloseCommand\nwait 1\nscreen\n");
                var restart = output.Substring(0, output.IndexOf("State: Loading > MainMenu > CharacterMenu"));
                Assert.DoesNotContain("TutorialContentText", restart);
                // The unlock's description keeps its words together with no-break spaces.
                Assert.Contains("MessageBox: SystemUnlockMessageBox | Survivors | " + "The survivors menu is open: see who works for you.".Replace(" ", "\u00A0") + " | Go", restart);
                Assert.Contains("State: Loading > MainMenu > CharacterMenu\nMessageBox: TutorialHintMessageBox | Survivors | Survivors build the floors and collect their income.", output);
                Assert.Contains("State: Loading > MainMenu > NewsMenu\n", output);
            }
        }

        [Fact]
        public void AfterTheSurvivorsCutSceneAStrangerAndAZombieAppearAndTheLeadInWalksHerInAndSavesTheStage()
        {
            using (var player = new PlayerRun())
            {
                FinishFirstStage(player, ConditionTutorialStage.row_4);
                // The survivors' hint and dialogue lead to the cut-scene, whose end shows the stage's
                // scripts; its two texts are answered, on the panel and on the overlay (whose tap while
                // the text opens is ignored), then the tap on the stranger leads her in.
                var output = player.Run("wait 2\ntap MainMenuViewModel.CharacterMenuCommand\nwait 1\ntap MessageBox.YesCommand\n" +
                    "tap CharacterViewModel.CloseCommand\nwait 8\nclick Survivor_Anna(Clone)/Model\nclick StandingZombie(Clone)\n" +
                    "wait 7\nclick TutorialContent\nwait 1\nclick TutorialManager\nwait 2\nclick TutorialManager\nwait 2\nclick TutorialHand\nwait 20\n");
                Assert.Contains("click Survivor_Anna(Clone)/Model: nothing there takes a click\nclick StandingZombie(Clone): nothing there takes a click\n", output);
                var steps = new[] { "IntroScene", "SurvivorAppear", "ZombieAppear", "LeadIn" }.Select(step => output.IndexOf("newbie_guide {\"stepid\":\"" + step + "\"}")).ToArray();
                Assert.True(steps[0] > 0 && steps[0] < steps[1] && steps[1] < steps[2] && steps[2] < steps[3], output);

                var save = player.LoadSave();
                Assert.NotEqual(0UL, (ulong)save["tutorialFlag"] & (ulong)ConditionTutorialStage.Tutorial_CharacterAdd);
                Assert.NotEqual(0UL, (ulong)save["tutorialFlag"] & (ulong)ConditionTutorialStage.Tutorial_Body);
            }
        }

        [Fact]
        public void AfterARestartPastTheSurvivorsHintTheStrangerStillComesAndHerStageIsSaved()
        {
            using (var player = new PlayerRun())
            {
                FinishFirstStage(player, ConditionTutorialStage.row_4);
                // The hint saves the survivors' stage, so its cut-scene, which brings her, is skipped
                // after the restart.
                player.Run("wait 2\ntap MainMenuViewModel.CharacterMenuCommand\nwait 1\n");
                var output = player.Run("wait 2\nclick TutorialContent\nwait 2\nclick TutorialContent\nwait 2\nclick TutorialHand\nwait 20\n");
                Assert.DoesNotContain("newbie_guide {\"stepid\":\"IntroScene\"}", output);
                Assert.NotEqual(0UL, (ulong)player.LoadSave()["tutorialFlag"] & (ulong)ConditionTutorialStage.Tutorial_CharacterAdd);
            }
        }
    }

    [Collection("InProcess")]
    public class TutorialInProcessTests
    {
        [Fact]
        public void StepWhoseItemIsMissingWaitsAndRunsOnceItRegisters()
        {
            using (var player = new PlayerRun())
            {
                // The canteen's upgrade is done but not yet taken: its props, which carry the
                // collect step's item, show once the floor's step clicks it. The collect step waits
                // for its item, then for its delay (the income's cooldown), showing nothing.
                player.EditSave(save => PlayerRun.Floor(save, "Floor_Canteen")["realLevel"] = 1);
                using (new InProcessGame(player.DataPath, 5))
                {
                    var commands = new Player.Commands(TextWriter.Null);
                    var tutorial = TutorialManager.Instance;
                    commands.Execute("click TutorialContent");
                    PlayerLoop.Run(1.5f);
                    commands.Execute("click TutorialHand");
                    Assert.True(tutorial.InTutorialStep(GuideStepType.Collect));
                    Assert.False(tutorial.hand.activeSelf);

                    PlayerLoop.Run(1);
                    commands.Execute("tap MessageBox.YesCommand");
                    PlayerLoop.Run(5);
                    Assert.False(tutorial.hand.activeSelf);
                    PlayerLoop.Run(6);
                    Assert.True(tutorial.InTutorialStep(GuideStepType.Collect));
                    Assert.True(tutorial.hand.activeSelf);
                    Assert.True(tutorial.circleMask.activeSelf);
                }
            }
        }

        [Fact]
        public void TwoStagesSavedBeforeTheServerRepliesAreBothKept()
        {
            using (var player = new PlayerRun())
            {
                using (new InProcessGame(player.DataPath))
                {
                    // The camera's turn and the first stage's collect, saved in one frame.
                    TutorialManager.Instance.SaveConditonTutorialState(ConditionTutorialStage.RotateCamera);
                    TutorialManager.Instance.SaveConditonTutorialState(ConditionTutorialStage.FloorFullState);
                    PlayerLoop.Run(0.1f);
                    Assert.True(TutorialManager.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.RotateCamera));
                }
                Assert.Equal((ulong)(ConditionTutorialStage.RotateCamera | ConditionTutorialStage.FloorFullState), (ulong)player.LoadSave()["tutorialFlag"]);
            }
        }
    }
}
