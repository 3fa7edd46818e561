/*
 * Checks the settings and the data-bound UI, partly through separate Player runs that print their
 * results and partly with the game hosted in this process. The in-process parts inspect audio
 * sources, the vibration flag and lists built or reconfigured at run time, then step PlayerLoop
 * and read layout values. The class belongs to the "InProcess" xUnit collection, so its tests do
 * not run in parallel with others in that collection.
 */
using System;
using System.Linq;
using System.Reflection;
using Dravetix.DataBinding;
using Dravetix.IdleZombie;
using Dravetix.Platform;
using UnityEngine;
using UnityEngine.UI;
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
                // The first run turns all three switches off; the second run, a fresh process,
                // reads them back from the save.
                Assert.Contains("True\nFalse\n", player.Run("show GameSettingViewModel.SoundSwitch\ntap GameSettingViewModel.SwitchSoundCommand\nshow GameSettingViewModel.SoundSwitch\n"
                    + "tap GameSettingViewModel.SwitchEffectCommand\ntap GameSettingViewModel.SwitchVibrationCommand\n"));
                Assert.Contains("False\nFalse\nFalse\n", player.Run("show GameSettingViewModel.SoundSwitch\nshow GameSettingViewModel.EffectSwitch\nshow GameSettingViewModel.VibrationSwitch\n"));
                // The hosted game loads the same save, so the switches must reach the audio
                // sources and the vibration manager themselves.
                using (new InProcessGame(player.DataPath))
                {
                    Assert.True(GameAudioManager.Instance.loopBgm.mute);
                    // The gold sound is looked up by name among the inactive children too, because
                    // of the true argument.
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
                // Each language switch is followed by a 0.6 s wait so that listening texts can
                // update before the screen is printed.
                var output = player.Run("click Floor_Canteen\ntap GameSettingViewModel.NextLanguage\nwait 0.6\nscreen\ntap GameSettingViewModel.LastLanguage\nwait 0.6\nscreen\n");
                Assert.Contains("Text FloorDescriptionText: 可以建造的楼层。\n", output);
                Assert.Contains("Text FloorDescriptionText: A floor to build on.\n", output);
                // The completion and loading texts change together with the floor's description.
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
                // The diamonds are shown after the restore to prove that nothing was added to the
                // default 50.
                var output = player.Run("tap GameSettingViewModel.RestoreCommand\nwait 0.1\nshow PlayerInfo.ViewDiamond\n");
                // The tap ran: neither refused nor thrown.
                Assert.DoesNotContain("tap GameSettingViewModel.RestoreCommand:", output);
                // Any failed command would show up either as a "tap …:" line or as an exception
                // line.
                Assert.DoesNotContain("[Exception]", output);
                Assert.EndsWith("\n50\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void HudTextsFollowTheirValuesAndTheListMovesItsFocus()
        {
            using (var player = new PlayerRun())
            {
                // The 50 gold that a build reserves is gone from the text before the server answers.
                var output = player.Run("click Floor_Dorm\ntap FloorViewModel.CurrentModel.UpgradeCommand\nshow PlayerInfo.ViewGold\n" +
                    "click AddWoodButton\nscreen\nclick SurvivorNextButton\nwait 0.5\nscreen\n");
                Assert.Contains("\n450\nState", output);
                // The wood button shows 10450, which is 10000 more than the 450 left after the
                // build.
                Assert.Contains("Text GoldText: 10450\n", output);
                Assert.Contains("Text SurvivorItem 0: Tom\nText SurvivorItem 1: Lily\nState", output);
                // After the next button, the list's focus moves one item on, bringing into view an
                // item shown as "???".
                Assert.EndsWith("Text SurvivorItem 1: Lily\nText SurvivorItem 2: ???\nPlayer stopped\n", output);
            }
        }

        /// <summary>
        /// This is the smallest possible IDynamicSizeViewItem: it has size index 0 and a callback
        /// that the binder may set.
        /// </summary>
        private class SizedItem : IDynamicSizeViewItem
        {
            public int ItemSizeIndex => 0;
            public Action OnItemSizeChanged { get; set; }
        }

        [Fact]
        public void ListsSnapTheirParentShowTheirArrowsAndScrollAcrossToTheirFocus()
        {
            using (var player = new PlayerRun())
            using (new InProcessGame(player.DataPath))
            {
                // A list nested in the survivors' list, enabled before its Start: its drag end snaps
                // the survivors' list to the nearest item.
                var list = GameObject.Find("SurvivorList").GetComponent<CustomDynamicBinder>();
                var content = list.GetComponent<ScrollRect>().content;
                // The private static CreateList is invoked by reflection to nest a new list inside
                // the survivors' list with an item size of 100.
                var nested = (CustomDynamicBinder)typeof(Player.Scenes).GetMethod("CreateList", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { list.gameObject, "NestedList", "CharacterViewModel.CharacterModels", "NestedItem", "Name", 100f });
                // At 60 the content is nearer 100 than 0, so the snap should land on 100.
                content.anchoredPosition = new Vector2(0, 60);
                PlayerLoop.Run(0.1f);
                // A drag end on the nested list must snap its parent, the survivors' list.
                nested.OnEndDrag(null);
                PlayerLoop.Run(0.5f);
                Assert.Equal(100, content.anchoredPosition.y, 2);

                // Across, four items in a view of three: the first focus lays it out at its start,
                // with no previous arrow; the second scrolls it to its end, with no next arrow.
                list.viewType = CustomDynamicBinder.ScrollViewType.Horizontal;
                list.prevArrow = new GameObject("PrevArrow");
                list.nextArrow = new GameObject("NextArrow");
                // The same focus is set twice: the first time lays the list out at its start, and
                // the second time scrolls it to its end.
                list.FocusIndex = 3;
                PlayerLoop.Run(0.5f);
                Assert.False(list.prevArrow.activeSelf);
                list.FocusIndex = 3;
                PlayerLoop.Run(0.5f);
                Assert.False(list.nextArrow.activeSelf);

                // A list of sized items across, after an item of no size: laid out, and its bound
                // focus scrolls it to its item.
                var sized = new GameObject("SizedList", typeof(RectTransform));
                var scrollRect = sized.AddComponent<ScrollRect>();
                scrollRect.viewport = sized.GetComponent<RectTransform>();
                scrollRect.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
                // The first item is a plain string with no size; the other three are sized items,
                // and the focus is index 2.
                sized.AddComponent<DataContext>().Source = new { Items = new object[] { "plain", new SizedItem(), new SizedItem(), new SizedItem() }, Focus = 2 };
                var binder = sized.AddComponent<MultiItemSizeDynamicBinder>();
                binder.path = "Items";
                binder.focusPath = "Focus";
                binder.itemPrefab = list.itemPrefab;
                // The single size of 100 is used for every sized item's size index 0.
                binder.itemSize = new[] { 100f };
                binder.offset = new float[0];
                binder.viewType = MultiItemSizeDynamicBinder.ScrollViewType.Horizontal;
                PlayerLoop.Run(0.5f);
                // The width is 3 sized items × 100 = 300, and the plain item adds nothing.
                Assert.Equal(new Vector2(300, 0), scrollRect.content.sizeDelta);
                // Item 2, the second sized item, starts at 100 after item 1 at 0, so the content
                // moves to −100.
                Assert.Equal(-100, scrollRect.content.anchoredPosition.x, 2);
            }
        }

        [Fact]
        public void HeldContinuousButtonRepeatsFasterAsItIsHeld()
        {
            using (var player = new PlayerRun())
            {
                // Past the tutorial, whose unlock shows the survivors menu's button; each repeat of
                // its command pushes the menu once more.
                player.EditSaveTutorialDone(save => { });
                // Each hold is followed by a screen, and the final wait of 1 s shows that no
                // repeats come after release.
                var output = player.Run("hold SurvivorMenuButton 1.5\nscreen\nhold SurvivorMenuButton 2.5\nwait 1\nscreen\n");
                // Each screen's State line counts how many times CharacterMenu has been pushed so
                // far.
                var counts = output.Split('\n').Where(line => line.StartsWith("State:")).Select(line => line.Split("CharacterMenu").Length - 1).ToArray();
                // 4 to 8 repeats come in the first 1.5 s.
                Assert.InRange(counts[0], 4, 8);
                // The second hold's last second, after the same first 1.5 s; none after the release.
                Assert.InRange(counts[1] - 2 * counts[0], 8, 11);
            }
        }
    }
}
