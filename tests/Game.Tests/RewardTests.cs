/*
 * Checks the reward features by first seeding a save through PlayerRun.EditSaveTutorialDone and
 * then running the Player as a separate process with typed commands, asserting on its printed
 * lines and on the save reloaded afterwards. Most asserted tails end in "Player stopped", so each
 * check depends on the exact last lines a run prints. RewardInProcessTests hosts the game in this
 * process through InProcessGame on the same data path, which lets it reach view models, step
 * PlayerLoop by hand and read a private field. Both classes share AwayThreeHours as a save edit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dravetix.IdleZombie;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rewards: ads, offline income, double income, airdrops, missions and the main menu's
    /// commands, through the Player.
    /// </summary>
    public class RewardTests
    {
        /// <summary>
        /// The farm earns 30 every 12 s, half of it offline: 9000 for the 2 hours that count of
        /// 3 hours away.
        /// </summary>
        internal static void AwayThreeHours(JObject save)
        {
            // Without a built farm no floor earns, so there would be no offline gold to show.
            PlayerRun.SetLevel(save, "Floor_Farm", 1);
            // Worked out: 7200 counted seconds / 12 s = 600 collects × 30 = 18000, halved offline
            // = 9000.
            save["lastExitTime"] = DateTime.Now.AddHours(-3);
        }

        /// <summary>
        /// The seeded count of 5 matches the "/5" that ViewCountDesc prints once one ad has been
        /// watched, so the claim must be refused.
        /// </summary>
        [Fact]
        public void AdPastItsDailyCountIsRefusedWithAToast()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save =>
                {
                    var ad = save["ads"]["Ad_DoubleIncome"];
                    ad["viewCount"] = ad["totalViewCount"] = 5;
                    ad["lastViewTime"] = DateTime.Now;
                    ad["startTime"] = DateTime.Now.AddHours(-1);
                });
                // The second screen comes 2 s after the first, so the toast must be gone by then.
                var output = player.Run("tap MainMenuViewModel.DoubleIncomeCommand\ntap DoubleIncomeViewModel.AdvertisementItem.ClaimCommand\nwait 0.1\nscreen\n" +
                    "show DoubleIncomeViewModel.IsDoubleIncome\nwait 2\nscreen\n");
                // No ad log line may appear, because the refusal happens before any ad plays.
                Assert.DoesNotContain("played", output);
                Assert.Contains("Text Toast 0: No more ads today.\n", output);
                // This is IsDoubleIncome, still off because the refused claim changed nothing.
                Assert.Contains("\nFalse\n", output);
                // Gone once its time is up.
                Assert.DoesNotContain("Toast", output.Substring(output.LastIndexOf("State:")));
            }
        }

        /// <summary>
        /// The Player starts with 500 gold and 50 diamonds, so the first tap on the 100-diamond
        /// claim fails and the box stays open. The free claim then gives 500 + 9000 = 9500.
        /// </summary>
        [Fact]
        public void OfflineIncomeBoxShowsTheGoldOfTheTimeAwayAndItsFreeClaimAddsIt()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(AwayThreeHours);
                var output = player.Run("wait 0.1\nscreen\ntap OfflineIncomeViewModel.BuyOfflineIncome\nshow MessageBox.CurrentOpenMSG\n" +
                    "tap OfflineIncomeViewModel.NormalOfflineIncome\nwait 0.1\nshow MessageBox.CurrentOpenMSG\nshow PlayerInfo.ViewGold\n");
                Assert.Contains("MessageBox: OfflineIncomeMessageBox", output);
                Assert.Contains("Text OfflineGoldText: 9000\nText OfflineTimeText: Offline for 3h 0m", output);
                // The first CurrentOpenMSG shows the box still open after the refused diamond tap,
                // and null shows it closed after the free claim.
                Assert.EndsWith("\nOfflineIncomeMessageBox\nnull\n9500\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void ReturningAfterMoreThanFiveMinutesAwayOpensTheOfflineIncomeBox()
        {
            using (var player = new PlayerRun())
            {
                // Only the farm is set, so the background time alone decides the offline gold.
                player.EditSaveTutorialDone(save => PlayerRun.SetLevel(save, "Floor_Farm", 1));
                // The app goes to the background, where nothing is earned, and comes back.
                var output = player.Run("pause\nshow PlayerInfo.ViewGold\nwait 301\nshow PlayerInfo.ViewGold\nresume\nwait 0.5\n" +
                    "show MessageBox.CurrentOpenMSG\nshow OfflineIncomeViewModel.OfflineGold\n");
                // Gold stays at 500 across the 301 s pause, and only after resume does the box
                // appear, with 376 offered for the time away.
                Assert.EndsWith("\n500\n500\nOfflineIncomeMessageBox\n376\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void QuitSavesTheGameSoTheTimeAwayCountsFromTheQuit()
        {
            using (var player = new PlayerRun())
            {
                // Game time runs ahead of the clock: the quit comes 5 minutes of play after the start.
                player.Run("wait 300\nquit\n");
                // The difference is positive: lastExitTime lies about 5 minutes ahead of the real
                // clock because game time ran ahead.
                Assert.InRange(((DateTime)player.LoadSave()["lastExitTime"] - DateTime.Now).TotalMinutes, 4, 6);
            }
        }

        [Fact]
        public void OfflineAdClaimPlaysItsAdCountsItAndDoublesTheGold()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(AwayThreeHours);
                // Gold is read once straight after the tap and once 0.1 s later, to catch the
                // payment arriving after the ad.
                var output = player.Run("wait 0.1\ntap OfflineIncomeViewModel.AdOfflineIncome\nshow PlayerInfo.ViewGold\nwait 0.1\nshow PlayerInfo.ViewGold\n");
                // The reward arrives only after the ad has played: 500 before, then 500 + 2 × 9000
                // = 18500.
                Assert.EndsWith("[Log] Ad OfflineReward (Nothing) played\n500\n18500\nPlayer stopped\n", output);
                // The ad's view count is written to the save.
                Assert.Equal(1, (int)player.LoadSave()["ads"]["Ad_OfflineReward"]["viewCount"]);
            }
        }

        [Fact]
        public void OfflineDiamondClaimTakesAHundredAndTriplesTheGold()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save =>
                {
                    AwayThreeHours(save);
                    // 150 diamonds covers the 100 the claim costs, unlike the default 50.
                    save["diamond"] = 150;
                });
                // Gold becomes 500 + 3 × 9000 = 27500, and diamonds drop from 150 by 100 to 50.
                Assert.EndsWith("\n27500\n50\nPlayer stopped\n", player.Run("wait 0.1\ntap OfflineIncomeViewModel.BuyOfflineIncome\nwait 0.1\n" +
                    "show PlayerInfo.ViewGold\nshow PlayerInfo.ViewDiamond\n"));
            }
        }

        [Fact]
        public void DoubleIncomeAdPlaysUnderTheWaitMaskDoublesTheFloorsIncomeAndTheBoxShowsTheTimeLeft()
        {
            using (var player = new PlayerRun())
            {
                // Claimed over the offline income's box, which stays.
                player.EditSaveTutorialDone(AwayThreeHours);
                // The 19 two-second screens plus 1.4 s make about 39.4 s after the claim, enough
                // for at least one doubled collect at 30 × 2 = 60.
                var output = player.Run("wait 0.1\ntap MainMenuViewModel.DoubleIncomeCommand\ntap DoubleIncomeViewModel.AdvertisementItem.ClaimCommand\nscreen\n" +
                    "wait 0.5\nshow MessageBox.CurrentOpenMSG\nshow DoubleIncomeViewModel.IsDoubleIncome\nshow AdvertisementViewModel.CurrentItem.ViewCountDesc\n" +
                    "tap OfflineIncomeViewModel.NormalOfflineIncome\n" +
                    string.Concat(Enumerable.Repeat("wait 2\nscreen\n", 19)) + "wait 1.4\nshow PlayerInfo.ViewGold\ntap MainMenuViewModel.DoubleIncomeCommand\nwait 0.1\nscreen\n");
                // While the ad plays, the wait mask is the open panel, and the double income's box
                // sits on top of it.
                Assert.Contains("[Log] Ad DoubleIncome (Nothing) played\nState: Loading > MainMenu\nPanels: MaskMessageBox\nMessageBox: DoubleIncomeMessageBox", output);
                // Half a second on, the offline box is current again and double income is on, with
                // 1 of 5 ads counted.
                Assert.Contains("\nOfflineIncomeMessageBox\nTrue\n1/5\n", output);
                // The claim sets doubleIncomeDate about 30 minutes ahead.
                Assert.InRange(((DateTime)player.LoadSave()["doubleIncomeDate"] - DateTime.Now).TotalMinutes, 29, 31);
                // The offline gold, then one doubled collect or two, as the cooldown falls within the
                // wait; the screen every 2 s, within each "+60"'s lifetime.
                Assert.Matches("\n(9560|9620)\n", output);
                // This is the floating text of a doubled collect.
                Assert.Contains("Text Value: +60\n", output);
                // About 40 s into the 30 minutes, the time left reads 29 m and some twenty
                // seconds.
                Assert.Contains("Text DoubleIncomeTimeText: 29m 2", output);
            }
        }

        [Fact]
        public void DoubleIncomeEndsWhenItsTimeRunsOut()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save =>
                {
                    PlayerRun.SetLevel(save, "Floor_Farm", 1);
                    // Double income has 20 s left, so the 22 s wait passes its end.
                    save["doubleIncomeDate"] = DateTime.Now.AddSeconds(20);
                });
                var output = player.Run("click Floor_Farm\nshow FloorViewModel.CurrentModel.AttributeIncome\n" +
                    "show DoubleIncomeViewModel.IsDoubleIncome\nwait 22\nshow FloorViewModel.CurrentModel.AttributeIncome\nshow DoubleIncomeViewModel.IsDoubleIncome\n");
                // The farm's income reads 60 while double income lasts and its plain 30
                // afterwards.
                Assert.EndsWith("\n60\nTrue\n30\nFalse\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void AirdropLandsAndItsFreeClaimPaysTheRewardAndRemovesTheBag()
        {
            using (var player = new PlayerRun())
            {
                // With two floors standing a bag falls 30 s after the level loads, 10 m at 2 m/s².
                player.EditSaveTutorialDone(save => PlayerRun.SetLevel(save, "Floor_Canteen", 0));
                // The reward reads 0 until the box opens.
                var output = player.Run("show FreeGoodsViewModel.RewardNumber\nwait 30\nclick GiftBag(Clone)\nshow MessageBox.CurrentOpenMSG\nwait 5\nclick GiftBag(Clone)\nwait 0.1\nscreen\n" +
                    "tap FreeGoodsViewModel.FreeGetCommand\nwait 0.1\nshow PlayerInfo.ViewGold\nclick GiftBag(Clone)\n");
                // This is the reward before the box opens, followed by the first click at 30 s:
                // the bag has not yet fallen (10 m at 2 m/s² takes about 3.2 s), so no box opens.
                Assert.Contains("\n0\nnull\n", output);
                Assert.Contains("MessageBox: FreeGoodsMessageBox", output);
                // The box offers 100 gold for free or for 10 diamonds.
                Assert.Contains("Text AirdropRewardText: 100\nText AirdropDiamondText: 10\n", output);
                // The free claim gives 500 + 100 = 600, and the bag is removed, so the last click
                // finds nothing.
                Assert.EndsWith("\n600\nclick GiftBag(Clone): no such object\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void AirdropClaimedForDiamondsPaysThreeTimes()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save => PlayerRun.SetLevel(save, "Floor_Canteen", 0));
                // 35 s covers the 30 s delay plus the fall; the diamond claim gives 500 + 3 × 100
                // = 800 and costs 10 of 50 diamonds.
                Assert.EndsWith("\n800\n40\nPlayer stopped\n", player.Run("wait 35\nclick GiftBag(Clone)\ntap FreeGoodsViewModel.CostDiamondCommand\n" +
                    "wait 0.1\nshow PlayerInfo.ViewGold\nshow PlayerInfo.ViewDiamond\n"));
            }
        }

        [Fact]
        public void PlayingAdvancesTheMissionsAndAFinishedOneShowsItsRedPointAndPaysItsReward()
        {
            using (var player = new PlayerRun())
            {
                // The farm's first collect finishes the banker's 10 (500 gold), a second one follows
                // its cooldown; a first build counts for the architect's 5 floors.
                player.EditSaveTutorialDone(save =>
                {
                    PlayerRun.SetLevel(save, "Floor_Farm", 1);
                    // One more collect brings mission 2002 to its 10.
                    save["missions"]["2002"]["currentValue"] = 9;
                });
                // Gold works out as 500 − 50 for the canteen build + 30 + 30 from two collects +
                // 500 from the mission = 1010.
                var output = player.Run("screen\nclick Floor_Canteen\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 40\nshow PlayerInfo.ViewGold\nscreen\n");
                // The red point appears only once across two screens: the first screen shows none,
                // since nothing was finished yet.
                Assert.Equal(1, output.Split("MissionRedPointNumber").Length - 1);
                Assert.Contains("\n1010\n", output);
                Assert.Contains("Text MissionRedPointNumber: 1\n", output);
                var missions = player.LoadSave()["missions"];
                // The canteen build counts 1 toward mission 2001, which stays accepted.
                Assert.Equal("Accept 1", $"{missions["2001"]["state"]} {missions["2001"]["currentValue"]}");
                // The finished mission is saved as Completed at 10.
                Assert.Equal("Completed 10", $"{missions["2002"]["state"]} {missions["2002"]["currentValue"]}");
                // Still shown after a restart.
                Assert.Contains("Text MissionRedPointNumber: 1\n", player.Run("screen\n"));
            }
        }

        [Fact]
        public void MainMenuCommandsOpenTheirBoxesAndMenusAndClosingGoesBack()
        {
            using (var player = new PlayerRun())
            {
                // The edit is empty; it serves only to mark the tutorial done.
                player.EditSaveTutorialDone(save => { });
                var output = player.Run("tap MainMenuViewModel.SettingCommand\nshow MessageBox.CurrentOpenMSG\ntap GameSettingViewModel.CloseCommand\n" +
                    "tap MainMenuViewModel.DoubleIncomeCommand\nshow MessageBox.CurrentOpenMSG\ntap DoubleIncomeViewModel.CloseCommand\nshow MessageBox.CurrentOpenMSG\n" +
                    "tap MainMenuViewModel.BuildProgressCommand\nscreen\n");
                // Each command opens its box, closing the double income's box leaves none open,
                // and the build progress menu is pushed onto the state stack.
                Assert.Contains("\nSettingMessageBox\nDoubleIncomeMessageBox\nnull\nState: Loading > MainMenu > BuildProgressMenu\nText", output);
            }
        }

        [Fact]
        public void ExceptionInATappedCommandIsLoggedAndThePlayerGoesOn()
        {
            using (var player = new PlayerRun())
            {
                // The ads' exit with no ad's box open.
                var output = player.Run("tap AdvertisementViewModel.ExitMsgBox\nshow PlayerInfo.ViewGold\n");
                // The exception is logged as a line of output rather than stopping the run.
                Assert.Contains("[Exception] NullReferenceException", output);
                // Later commands still run, so the starting 500 gold is shown.
                Assert.EndsWith("\n500\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void InterstitialOffersItsAdEveryFiveMinutesAndItsRewardPopsUp()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save => { });
                // At 295 s no box is open; by 300 s the interstitial offer is open. The first Yes
                // plays the ad, and the second Yes takes the reward.
                var output = player.Run("wait 295\nshow MessageBox.CurrentOpenMSG\nwait 5\nshow MessageBox.CurrentOpenMSG\ntap MessageBox.YesCommand\nwait 0.1\n" +
                    "screen\ntap MessageBox.YesCommand\nshow PlayerInfo.ViewGold\n");
                Assert.Contains("\nnull\nInterstitialAdsMessageBox\n[Log] Ad DefaultInterstitial (Nothing) played\n", output);
                // The reward box lists 100 gold.
                Assert.Contains("MessageBox: RewardMessageBox |  | 100 |  | \n", output);
                // Gold rises from 500 to 600 after the reward is taken.
                Assert.EndsWith("\n600\nPlayer stopped\n", output);
            }
        }
    }

    /// <summary>
    /// What the typed commands can't reach: a dialogue that the game's code opens, and the ad
    /// poll that the offline income's box leaves.
    /// </summary>
    [Collection("InProcess")]
    public class RewardInProcessTests
    {
        [Fact]
        public void DialogueShowsEachPartOnContinueOrItsTimerThenEndsAndCallsBack()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save => { });
                // The save is edited through a separate Player run first; only then is the game
                // hosted here on the same data path.
                using (new InProcessGame(player.DataPath))
                {
                    var screen = new StringWriter();
                    // Commands print into this writer, so the screen text can be checked the same
                    // way as process output.
                    var commands = new Player.Commands(screen);
                    var dialogue = ViewModelManager.Instance.GetViewModel<DialogueViewModel>();
                    bool ended = false;
                    // The callback only sets a flag, so the test can see exactly when the dialogue
                    // ends.
                    Assert.True(dialogue.OpenNewsMenu("Evacuate_1", () => ended = true));
                    commands.Execute("wait 1");
                    commands.Execute("screen");
                    Assert.Contains("State: Loading > MainMenu > NewsMenu\n", screen.ToString());
                    Assert.Contains("Text SpeakerText: Pilot\nText DialogueText: The building is finished. The helicopter is on its way!\n", screen.ToString());

                    // A continue moves on at once and starts the next part's 3 s again.
                    commands.Execute("tap DialogueViewModel.CurrentItemModel.ContinueCommand");
                    Assert.Equal("Tom: Get everyone to the roof.", $"{dialogue.CurrentItemModel.CurrentModel.Name}: {dialogue.CurrentItemModel.DialogueContent}");
                    // 2.5 s is within the part's 3 s, so its text must not change yet.
                    PlayerLoop.Run(2.5f);
                    Assert.Equal("Get everyone to the roof.", dialogue.CurrentItemModel.DialogueContent);
                    // 1 more second makes 3.5 s, past the 3 s timer, so the next part is shown
                    // without any continue.
                    PlayerLoop.Run(1);
                    Assert.Equal("We are leaving this town.", dialogue.CurrentItemModel.DialogueContent);
                    Assert.False(ended);
                    // A continue on the last part ends the dialogue.
                    commands.Execute("tap DialogueViewModel.CurrentItemModel.ContinueCommand");
                    Assert.True(ended);
                    // Ending the dialogue also pops NewsMenu, leaving MainMenu on top of the state
                    // stack.
                    Assert.Equal(ScreenStates.MainMenu, ScreenManagerEx.Instance.GetPeekStateName());
                }
            }
        }

        [Fact]
        public void AirdropFallsAroundItsCenter()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(save => PlayerRun.SetLevel(save, "Floor_Canteen", 0));
                using (new InProcessGame(player.DataPath))
                {
                    var center = GameObject.Find("AirdropCenter").transform;
                    // The center is moved 40 units on x and z before the drop, so a bag placed
                    // around the center's old position would fail the range check.
                    center.position += new Vector3(40, 0, 40);
                    PlayerLoop.Run(30);
                    var offset = GameObject.Find("GiftBag(Clone)").transform.position - center.position;
                    // Only the horizontal distance from the moved center is checked, since the bag
                    // has fallen on y.
                    Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 7.9f, 14 * 1.42f);
                }
            }
        }

        [Fact]
        public void ClosedOfflineIncomeBoxLeavesNoAdPollRunning()
        {
            using (var player = new PlayerRun())
            {
                player.EditSaveTutorialDone(RewardTests.AwayThreeHours);
                using (new InProcessGame(player.DataPath, 3.1f))
                {
                    var offline = ViewModelManager.Instance.GetViewModel<OfflineIncomeViewModel>();
                    // After the boot, the offline box is already open, as AwayThreeHours makes it.
                    Assert.Equal(ScreenStates.OfflineIncomeMessageBox, MessageBoxManager.Instance.CurrentOpenMSG);
                    new Player.Commands(TextWriter.Null).Execute("tap OfflineIncomeViewModel.NormalOfflineIncome");
                    // 11 s of game time lets any pending ad check run.
                    PlayerLoop.Run(11);
                    // The private field adCheck is read by reflection, so renaming it breaks this
                    // test.
                    Assert.Null(typeof(OfflineIncomeViewModel).GetField("adCheck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(offline));
                }
            }
        }
    }
}
