/*
 * Drives the main scene in two ways. MainSceneTests feed typed command scripts to a fresh Player
 * run per test and compare its printed lines, editing the save first where a case needs other gold
 * or levels. MainSceneInProcessTests are in the InProcess collection, so they run one at a time.
 * They open the same data path in this process, call the game's singletons and camera directly,
 * and step the loop themselves between assertions.
 */
using System;
using System.IO;
using System.Linq;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main scene: the building's floors, its survivors and its income, through the Player.
    /// </summary>
    public class MainSceneTests
    {
        [Fact]
        public void ClickSelectsAFloorAndShowsItsInfoAndAnotherClickMovesIt()
        {
            using (var player = new PlayerRun())
            {
                // The lobby can't go up: its collider is off.
                var output = player.Run("click Floor_Lobby\nclick Floor_Canteen\nshow FloorViewModel.CurrentModel.ItemID\nshow MainMenuViewModel.ShowFloorInfo\n" +
                    "click Floor_Farm\nshow FloorViewModel.CurrentModel.ItemID\nshow MainMenuViewModel.ShowFloorInfo\n");
                Assert.Contains("click Floor_Lobby: hits nothing, its collider is off\n", output);
                // Each show prints one line: the canteen's ID and True after the second click,
                // then the farm's ID and True after the third, so a click on another floor moves
                // the selection and the info stays open.
                Assert.EndsWith("\nFloor_Canteen\nTrue\nFloor_Farm\nTrue\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void UpgradeTakesTheGoldASurvivorClimbsTheStairsToBuildAndTheLevelRisesAndIsSaved()
        {
            using (var player = new PlayerRun())
            {
                // The dorm is upstairs: built at once for 50 gold, the survivor climbs and works,
                // then the next level costs 250 and is reached when the work is done.
                var output = player.Run("click Floor_Dorm\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 0.1\nshow PlayerInfo.ViewGold\nwait 10\n" +
                    "show FloorViewModel.CurrentModel.CharacterModel.CurTaskType\nshow FloorViewModel.CurrentModel.CharacterModel.characterEntity.transform.position\n" +
                    "wait 5\nshow FloorViewModel.CurrentModel.CharacterModel\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 20\n" +
                    "show FloorViewModel.CurrentModel.RealLevel\nshow PlayerInfo.ViewGold\n");
                // Traced: 500 - 50 = 450 once the dorm is built; after 10 s the survivor's task is
                // Build, at (7.6, 3.1, 0.0) upstairs; 5 s later the floor has no survivor; the
                // next level costs 250, so 450 - 250 = 200, and RealLevel is 1 after 20 s.
                Assert.EndsWith("\n450\nBuild\n(7.6, 3.1, 0.0)\nnull\n1\n200\nPlayer stopped\n", output);
                // A second run starts from the save: one completed floor model shows the finished
                // level was written and read back.
                Assert.EndsWith("\n1\nPlayer stopped\n", player.Run("show FloorViewModel.CompletedItemModels.Count\n"));
            }
        }

        [Fact]
        public void UpgradeWithTooLittleGoldStartsNothing()
        {
            using (var player = new PlayerRun())
            {
                // 10 gold is below the 50 a first build takes (see the red point test), so the
                // gold stays 10, Level stays -1 and the floor's UpgradeState is None even after 6
                // s.
                player.EditSave(save => save["gold"] = 10);
                Assert.EndsWith("\n10\n-1\nNone\nPlayer stopped\n", player.Run("click Floor_Canteen\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 6\n" +
                    "show PlayerInfo.ViewGold\nshow FloorViewModel.CurrentModel.Level\nshow FloorViewModel.CurrentModel.floorEntity.UpgradeState\n"));
            }
        }

        [Fact]
        public void ClickOnAFinishedUpgradeSyncsTheLevelShowsThePropsAndOpensTheDescription()
        {
            using (var player = new PlayerRun())
            {
                // The save's realLevel is put ahead of the dorm's level; the props don't exist
                // until a click on the dorm syncs the two, so the first props click finds no such
                // object.
                player.EditSave(save => PlayerRun.Floor(save, "Floor_Dorm")["realLevel"] = 1);
                var output = player.Run("click Floor_Dorm_Props\nclick Floor_Dorm\nscreen\nclick Floor_Canteen\nwait 1\nscreen\n" +
                    "show FloorViewModel.ShowInfoModel.Level\nclick Floor_Dorm_Props\n");
                Assert.Contains("click Floor_Dorm_Props: no such object\n", output);
                // Input stays off until the description opens.
                Assert.Contains("State: Loading > MainMenu\nInput: off\n", output);
                // The canteen click comes while input is off, so it is refused instead of
                // selecting the canteen.
                Assert.Contains("click Floor_Canteen: input is off\n", output);
                Assert.Contains("MessageBox: BuildingDescMessageBox", output);
                // After the description, ShowInfoModel shows level 1, and the props now exist but
                // take no click.
                Assert.EndsWith("\n1\nclick Floor_Dorm_Props: nothing there takes a click\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void SurvivorCollectsTheIncomeOnceTheCooldownHasPassed()
        {
            using (var player = new PlayerRun())
            {
                player.EditSave(save =>
                {
                    // Sets the tutorial stage to FloorFullState and the farm to level 1, so the
                    // farm has income for the survivors to collect.
                    save["tutorialFlag"] = (ulong)Dravetix.Data.ConditionTutorialStage.FloorFullState;
                    PlayerRun.SetLevel(save, "Floor_Farm", 1);
                });
                // The screen every 2 s, within each "+30"'s lifetime, then the gold: one collect or
                // two, as the cooldown falls within the 40 s.
                var output = player.Run(string.Concat(Enumerable.Repeat("wait 2\nscreen\n", 20)) + "show PlayerInfo.ViewGold\n");
                // Gold starts at 500 and each collect adds 30: 530 after one, 560 after two.
                Assert.Matches("\n(530|560)\n", output);
                Assert.Contains("Text Value: +30\n", output);
                // Each survivor is sent, only the first to finish collects.
                Assert.DoesNotContain("has no income to collect", output);
            }
        }

        [Fact]
        public void FloorMenuShowsTheFirstStageFloorsAStageTabShowsItsOwnAndItsCloseCommandPopsIt()
        {
            using (var player = new PlayerRun())
            {
                // Traced: the floor menu is pushed over MainMenu; it has two stage tabs and shows
                // two floors for the first stage; tapping the tab at index 1 puts Floor_Workshop
                // first; its close command pops back to MainMenu.
                var output = player.Run("tap MainMenuViewModel.FloorMenuCommand\nscreen\nshow FloorViewModel.StageItemModels.Count\n" +
                    "show FloorViewModel.CurItemModels.Count\ntap FloorViewModel.StageItemModels.1.SelectStageCommand\nshow FloorViewModel.CurItemModels.0.ItemID\n" +
                    "tap FloorViewModel.CloseCommand\nscreen\n");
                Assert.Contains("State: Loading > MainMenu > FloorMenu\n", output);
                Assert.Contains("\n2\n2\nFloor_Workshop\nState: Loading > MainMenu\n", output);
            }
        }

        [Fact]
        public void RedPointShowsWhileAFloorIsAffordableAndGoesWhenNoneIs()
        {
            using (var player = new PlayerRun())
            {
                player.EditSave(save => save["gold"] = 50);
                // Traced: with 50 gold a floor is affordable, so the point shows BuildFloor; the
                // canteen's build takes all 50, leaving 0 and no point (None); AddWoodButton's
                // gold makes a floor affordable again.
                Assert.EndsWith("\nBuildFloor\n0\nNone\nBuildFloor\nPlayer stopped\n", player.Run("show RedPointViewModel.PointValue\n" +
                    "click Floor_Canteen\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 0.1\nshow PlayerInfo.ViewGold\nshow RedPointViewModel.PointValue\n" +
                    "click AddWoodButton\nwait 0.1\nshow RedPointViewModel.PointValue\n"));
            }
        }
    }

    /// <summary>
    /// What the typed commands can't reach: the server's unlock of a survivor, and the camera's
    /// angle and distance.
    /// </summary>
    [Collection("InProcess")]
    public class MainSceneInProcessTests
    {
        [Fact]
        public void CharacterMenuListsTheSurvivorsInOrderAndAnUnlockOpensTheNewMemberBox()
        {
            using (var player = new PlayerRun())
            using (new InProcessGame(player.DataPath, 6))
            {
                // Output goes to TextWriter.Null: these tests check the game's state, not the
                // printed lines.
                var commands = new Player.Commands(TextWriter.Null);
                var survivors = ViewModelManager.Instance.GetViewModel<CharacterViewModel>();
                commands.Execute("tap MainMenuViewModel.CharacterMenuCommand");
                // GetPeekStateName gives the top screen state, so the tap pushed CharacterMenu,
                // and the close below pops it back to MainMenu.
                Assert.Equal(ScreenStates.CharacterMenu, ScreenManagerEx.Instance.GetPeekStateName());
                // The menu's list is compared in its own order, unlike the bag's keys, which are
                // sorted, so this order is part of what is checked.
                Assert.Equal(new[] { "Survivor_Tom", "Survivor_Lily", "Catherine", "Survivor_Anna" }, survivors.CharacterModels.Select(c => c.NestData.ItemID));
                commands.Execute("tap CharacterViewModel.CloseCommand");
                Assert.Equal(ScreenStates.MainMenu, ScreenManagerEx.Instance.GetPeekStateName());

                // The unlock is called on the model directly; one frame later the new member box
                // is open and the view model's current survivor is the one unlocked.
                BagManager.Instance.CharacterItemModels["Catherine"].UnlockCharacter();
                PlayerLoop.Frame();
                Assert.Equal(ScreenStates.NewMemberMessageBox, MessageBoxManager.Instance.CurrentOpenMSG);
                Assert.True(survivors.CurrentModel.Unlocked);
                Assert.Equal("Catherine", survivors.CurrentModel.NestData.ItemID);
            }
        }

        [Fact]
        public void ServerRemovalsDropTheItemsModelsAndASurvivorSentToAGoneFloorIsFreeAgain()
        {
            using (var player = new PlayerRun())
            using (new InProcessGame(player.DataPath, 6))
            {
                // The server drops a survivor and pushes it again, drops the wood and a floor.
                var bag = BagManager.Instance;
                // InventoryMsg's collections are changed in place, and the asserts show the bag's
                // models following each change at once, with no frame run between.
                var items = bag.InventoryMsg;
                items.CharacterItems.TryGetValue("Survivor_Anna", out var anna);
                items.CharacterItems.Remove("Survivor_Anna");
                // The same message object is added back, so Assert.Same requires the model to hold
                // that very instance.
                items.CharacterItems.Add("Survivor_Anna", anna);
                Assert.Same(anna, bag.CharacterItemModels["Survivor_Anna"].NestMessage);
                items.FragmentItems.Remove("Fragment_Wood");
                Assert.Empty(bag.RawMaterials);
                var farm = items.FloorItems.First(f => f.Value.ItemID == "Floor_Farm").Value;
                // Floors are keyed by InstanceID, so the farm is found by its ItemID first, then
                // removed by its key.
                items.FloorItems.Remove(farm.InstanceID);
                Assert.Null(bag.GetFloorEntity(farm.Pos));

                // A survivor sent to build the gone floor is free again once there.
                var survivor = CharacterEntityController.Instance.characters[0];
                // The survivor is queued to upgrade at the removed floor's position; after 20 s it
                // holds no action and an empty queue, so the missing floor freed it instead of
                // leaving it stuck.
                survivor.AddAction(CharacterActionType.UpgradeFloor, farm.Pos, null);
                PlayerLoop.Run(20);
                Assert.Null(survivor.curAction);
                Assert.Empty(survivor.ActionQueue);
            }
        }

        [Fact]
        public void CameraTurnsOnADragZoomsOnAPinchAndGlidesToAFocus()
        {
            using (var player = new PlayerRun())
            using (new InProcessGame(player.DataPath, 6))
            {
                var controller = SceneCameraController.Instance;
                var camera = controller.sceneCamera.transform;
                var center = controller.focusCenter.position;
                // The camera starts 30 units from the focus center, checked to 3 decimals.
                Assert.Equal(30, Vector3.Distance(camera.position, center), 3);

                // A drag of 6 pixels to the right turns the camera by 20 degrees around the building.
                var commands = new Player.Commands(TextWriter.Null);
                commands.Execute("drag SceneCameraController 6 0");
                // 6 pixels give 20 degrees, about 3.33 degrees a pixel, and the distance stays 30,
                // so a drag orbits without zooming.
                Assert.Equal(20, camera.rotation.eulerAngles.y, 2);
                Assert.Equal(30, Vector3.Distance(camera.position, center), 3);

                // Two fingers that come a pixel closer zoom out by 6 units.
                commands.Execute("pinch -1");
                // A pinch of -1 pixel adds 6 units: 30 becomes 36.
                Assert.Equal(36, Vector3.Distance(camera.position, center), 3);

                // The focus glides over 1 s (the field is spelled duation) to yaw 90, pitch 10 and
                // distance 20; half way through, the yaw lies strictly between the start's 20 and
                // the end's 90.
                controller.SetFocusTarget(new FocusTarget { duation = 1, targetAngle = new Vector3(10, 90, 0), targetDistance = 20 });
                PlayerLoop.Run(0.5f);
                Assert.InRange(camera.rotation.eulerAngles.y, 21, 89);
                PlayerLoop.Run(1);
                // After 1.5 s in all, the glide has ended exactly on its target angles and
                // distance.
                Assert.Equal(90, camera.rotation.eulerAngles.y, 2);
                Assert.Equal(10, camera.rotation.eulerAngles.x, 2);
                Assert.Equal(20, Vector3.Distance(camera.position, center), 3);

                // A follow moves the camera onto its target, at the camera's own depth.
                controller.FollowTarget(controller.focusCenter, true);
                // Following the focus center itself ends with the camera at distance 0 from it.
                PlayerLoop.Run(1);
                Assert.Equal(0, Vector3.Distance(camera.position, center), 2);
            }
        }
    }
}
