/*
 * Tests play outside the building: rewards brought in, a stranger's rescue, evacuation, zombies,
 * turrets and path finding. OutdoorTests run typed command scripts on a save edited by EditSave
 * and count lines of the printed output with CountOf. OutdoorInProcessTests reuse that helper,
 * then open the save in this process and step the loop by frames or seconds. They move objects,
 * call game methods and read private fields through Field to check what the scripts can't print.
 * The in-process class is in the InProcess collection, so its tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using Newtonsoft.Json.Linq;
using Unity.Entities;
using Unity.GPUAnimation;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Outside the building: mushrooms, bagged zombies, the stranger to rescue and the evacuation,
    /// through the Player, on a game whose tutorial is done.
    /// </summary>
    public class OutdoorTests
    {
        /// <summary>
        /// Starts a new game, then sets its floors' levels (itemID, level) in the save, with the
        /// tutorial done and no time away to pay for.
        /// </summary>
        internal static void EditSave(PlayerRun player, params (string itemID, int level)[] floors)
        {
            player.EditSaveTutorialDone(save =>
            {
                save["lastExitTime"] = null;
                foreach (var (itemID, level) in floors)
                {
                    // Only the floors listed are touched; the others keep the levels the new game
                    // saved.
                    PlayerRun.SetLevel(save, itemID, level);
                    // No income falls due, so only outside rewards change the gold.
                    PlayerRun.Floor(save, itemID)["lastCollectTime"] = new DateTime(2100, 1, 1);
                }
            });
        }

        [Fact]
        public void ClickedMushroomIsFetchedBySurvivorWhoComesBackInAndIsPaid()
        {
            using (var player = new PlayerRun())
            {
                EditSave(player);
                // Traced: the first click sends a survivor and the mushroom goes, so 12 s later
                // the second click finds no such object; 36 s on, the screen shows the +50; 9 s
                // after that, the gold is 500 + 50 = 550.
                var output = player.Run("click Mushroom(Clone)\nwait 12\nclick Mushroom(Clone)\nwait 36\nscreen\nwait 9\nshow PlayerInfo.ViewGold\n");
                Assert.Contains("click Mushroom(Clone): no such object\n", output);
                // The mushroom's analytics event appears once, so the failed second click added
                // nothing.
                Assert.Equal(1, CountOf(output, "Analytics melravan_game_play {\"name\":\"mush\""));
                Assert.Contains("\n550\n", output);
                Assert.Contains("Text Value: +50\n", output);
            }
        }

        [Fact]
        public void ClickedBaggedZombieIsBroughtDownBySurvivorAndPaid()
        {
            using (var player = new PlayerRun())
            {
                // Two floors built: only bagged zombies come (others wait for a third floor).
                EditSave(player, ("Floor_Canteen", 0));
                // 8 s lets a bagged zombie appear; after the click come 15 s and a screen, 15 s
                // more and the gold, 500 + 80 = 580, then a last screen.
                var output = player.Run("wait 8\nclick BagZombie/Bag\nwait 15\nscreen\nwait 15\nshow PlayerInfo.ViewGold\nscreen\n");
                // A failed click prints a line starting with its name and a colon; none is here,
                // so the click was taken.
                Assert.DoesNotContain("click BagZombie/Bag:", output);
                Assert.Equal(1, CountOf(output, "Analytics melravan_game_play {\"name\":\"kill\""));
                Assert.Contains("\n580\n", output);
                Assert.Contains("Text Value: +80\n", output);
                // The "+80" is gone from the later screen, after its effect's lifetime.
                Assert.Equal(1, CountOf(output, "Text Value: +80\n"));
            }
        }

        [Fact]
        public void SixthFloorBringsTheStrangerWhoIsFreedWalksInAndJoins()
        {
            using (var player = new PlayerRun())
            {
                // A new game played through the tutorial, whose stranger joins; then three floors
                // built, and the sixth brings Catherine.
                var tutorial = "wait 5\nclick TutorialContent\nwait 1.5\nclick TutorialHand\nwait 0.5\ntap FloorViewModel.CurrentModel.UpgradeCommand\n" +
                    "wait 15\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 25\nclick Floor_Canteen\nwait 1\ntap MessageBox.YesCommand\nwait 11\n" +
                    "click TutorialHand\nwait 12\ntap MessageBox.YesCommand\nwait 1.5\nclick TutorialHand\nwait 1\ntap MessageBox.YesCommand\n" +
                    "tap CharacterViewModel.CloseCommand\nwait 15\nclick TutorialContent\nwait 2\nclick TutorialContent\nwait 2\nclick TutorialHand\nwait 20\n";
                // Each of the three floors is clicked, upgraded and given 1 s, so the dorm built
                // after them is the sixth, as FloorCount shows.
                var floors = string.Concat(new[] { "Floor_Landing", "Floor_Farm", "Floor_Workshop" }.Select(floor =>
                    $"click {floor}\ntap FloorViewModel.CurrentModel.UpgradeCommand\nwait 1\n"));
                // The HelpTarget is clicked twice, before the dorm is built and after; the 20
                // screens span 40 s of the rescue.
                var output = player.Run(tutorial + "tap MessageBox.YesCommand\n" + floors + "click Catherine(Clone)/HelpTarget\nclick Floor_Dorm\n" +
                    "tap FloorViewModel.CurrentModel.UpgradeCommand\nwait 1\nshow PlayerInfo.PlayerMsg.LevelState.FloorCount\nclick Catherine(Clone)/HelpTarget\n" +
                    string.Concat(Enumerable.Repeat("wait 2\nscreen\n", 20)) + "show CharacterViewModel.CurrentModel.NestData.ItemID\nshow CharacterViewModel.CurrentModel.Unlocked\n");
                Assert.Contains("newbie_guide {\"stepid\":\"LeadIn\"}", output);
                // Exactly one line reports on a HelpTarget click, so one of the two clicks found
                // nothing to take it: the one before the sixth floor.
                Assert.Equal(1, CountOf(output, "click Catherine(Clone)/HelpTarget:"));
                // FloorCount is 6 once the dorm is built.
                Assert.Contains("\n6\n", output);
                Assert.Contains("MessageBox: NewMemberMessageBox", output);
                Assert.Contains("Text Value: +10\n", output);
                // The last lines show that the character menu's current survivor is the rescued
                // one, now unlocked.
                Assert.EndsWith("\nCatherine\nTrue\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void CompletedLevelEvacuatesByHelicopterAndLoadsTheNextLevel()
        {
            using (var player = new PlayerRun())
            {
                // Income falls due, so the survivors are on their way to collect when the evacuation starts.
                player.EditSaveTutorialDone(save =>
                {
                    // The landing is built and the four other floors are at level 3; a
                    // lastCollectTime an hour back makes their income due at once.
                    PlayerRun.SetLevel(save, "Floor_Landing", 0);
                    foreach (var itemID in new[] { "Floor_Canteen", "Floor_Farm", "Floor_Workshop", "Floor_Dorm" })
                    {
                        PlayerRun.SetLevel(save, itemID, 3);
                        PlayerRun.Floor(save, itemID)["lastCollectTime"] = DateTime.Now.AddHours(-1);
                    }
                });
                // Traced: two screens as the survivors head out; evacuate and confirm, and the
                // canvas hides, so the floor menu tap is refused; 39 s later the last screen shows
                // the map menu; then the level reads 2 and the canteen's level -1.
                var output = player.Run("wait 3\nscreen\nwait 10\nscreen\ntap CharacterViewModel.EvacuateCommand\ntap MessageBox.YesCommand\nwait 1\nscreen\n" +
                    "tap MainMenuViewModel.FloorMenuCommand\nwait 39\nscreen\n" +
                    "show PlayerInfo.PlayerMsg.LevelState.Level\nclick Floor_Canteen\nshow FloorViewModel.CurrentModel.Level\n");
                Assert.Contains("State: Loading > MainMenu > NewsMenu\n", output);
                Assert.Contains("MessageBox: EvacuateMessageBox", output);
                Assert.Contains("Analytics melravan_game_Complete {\"name\":\"3\"}", output);
                Assert.Contains("Canvas: hidden\n", output);
                Assert.Contains("tap MainMenuViewModel.FloorMenuCommand: the canvas is hidden\n", output);
                Assert.Contains("State: Loading > MainMenu > MapMenu\n", output);
                // The box is closed once the survivors are flown out.
                Assert.DoesNotContain("MessageBox:", output.Substring(output.LastIndexOf("State: ")));
                // Level 2, with the canteen at -1, shows the next level loaded with its own floor
                // data.
                Assert.EndsWith("\n2\n-1\nPlayer stopped\n", output);
            }
        }

        private static int CountOf(string text, string part)
        {
            // Split leaves one more piece than there are matches: "a+80b+80" split on "+80" gives
            // three pieces, so 2; matches are taken without overlap.
            return text.Split(part).Length - 1;
        }
    }

    /// <summary>
    /// What the typed commands can't show: zombies roaming and chasing, turrets and the zombies'
    /// GPU animation, and a survivor given a job on the way to the stairs.
    /// </summary>
    [Collection("InProcess")]
    public class OutdoorInProcessTests
    {
        private static T Field<T>(object owner, string name)
        {
            // Reads a non-public instance field by name; GetField on the runtime type finds no
            // private field declared only on a base class, and the cast must match the field's
            // type.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static ZombieController[] Zombies(bool gpu)
        {
            // gpu picks zombies animated through ECS (true) or not (false), among the NormalZombie
            // kind only, so bagged and standing zombies are left out.
            return UnityEngine.Object.FindObjectsOfType<ZombieController>().Where(z => z.useECS == gpu && z.zombieKinds == ZombieKinds.NormalZombie).ToArray();
        }

        [Fact]
        public void ThirdFloorPullsTheCameraBackAndBringsZombiesThatRoamAndChaseASurvivorOutTheDoor()
        {
            using (var player = new PlayerRun())
            {
                // With two floors there are no normal zombies yet, as Assert.Empty shows; the
                // farm's build below makes the third floor.
                OutdoorTests.EditSave(player, ("Floor_Canteen", 0));
                using (new InProcessGame(player.DataPath, 12))
                {
                    var commands = new Player.Commands(TextWriter.Null);
                    // The level's CameraDistanceController sets the distance of a camera that isn't
                    // free (the Player's is, for the pinch).
                    var camera = SceneCameraController.Instance;
                    camera.freeDistance = false;
                    Assert.Equal(30, Vector3.Distance(camera.sceneCamera.transform.position, camera.focusCenter.position), 3);
                    Assert.Empty(Zombies(false));
                    commands.Execute("click Floor_Farm");
                    commands.Execute("tap FloorViewModel.CurrentModel.UpgradeCommand");
                    PlayerLoop.Run(6);
                    // Within 6 s of the upgrade, the camera moves back from 30 to 34 units.
                    Assert.Equal(34, Vector3.Distance(camera.sceneCamera.transform.position, camera.focusCenter.position), 3);
                    var zombies = Zombies(false);
                    Assert.NotEmpty(zombies);
                    var spawned = zombies.Select(z => z.transform.position).ToArray();
                    PlayerLoop.Run(2);
                    // Zip pairs each zombie with its spawn point; every one has moved more than 1
                    // unit in 2 s, so they roam rather than stand.
                    Assert.All(zombies.Zip(spawned), pair => Assert.True(Vector3.Distance(pair.First.transform.position, pair.Second) > 1));

                    commands.Execute("click Mushroom(Clone)");
                    // The survivor sent is the one whose queue holds the mushroom reward action.
                    var survivor = CharacterEntityController.Instance.characters.First(c => c.ActionQueue.Any(a => a.actionType == CharacterActionType.GetMushRoomReward));
                    // The door opens while the survivor is in its doorway.
                    var door = GameObject.Find("LobbyDoor").GetComponent<Animator>();
                    bool opened = false;
                    // Runs up to 1200 frames until the survivor is outside; the door's Door flag
                    // is sampled every frame, since it may be set only while the survivor passes.
                    for (int i = 0; i < 1200 && survivor.pathState != PathState.Outside; i++)
                    {
                        PlayerLoop.Frame();
                        opened |= door.GetBool("Door");
                    }
                    Assert.Equal(PathState.Outside, survivor.pathState);
                    PlayerLoop.Run(0.5f);
                    Assert.True(opened);
                    // Half a second after the survivor is outside, the door is shut again.
                    Assert.False(door.GetBool("Door"));

                    // A zombie two steps ahead of the survivor, facing it.
                    var zombie = zombies.First(z => z);
                    var ahead = survivor.transform.position + survivor.transform.forward * 2;
                    zombie.transform.position = ahead;
                    // Turns the zombie, placed 2 units along the survivor's forward, to face the
                    // survivor.
                    zombie.transform.rotation = Quaternion.LookRotation(survivor.transform.position - ahead);
                    var gold = PlayerCharacter.Instance.Gold;
                    PlayerLoop.Frame();
                    PlayerLoop.Frame();
                    Assert.True(zombie.exclamationPoint.activeSelf);
                    // After two frames the zombie has seen the survivor: its exclamation point is
                    // on and its NavMeshAgent's destination is within 0.1 of the survivor.
                    Assert.InRange(Vector3.Distance(survivor.transform.position, zombie.GetComponent<UnityEngine.AI.NavMeshAgent>().destination), 0, 0.1f);
                    // The survivor strikes it down as they meet.
                    PlayerLoop.Run(3);
                    // Assert.False on a Unity object passes once it is destroyed; the gold rises
                    // by at least 20, more if other rewards fall in the same 3 s.
                    Assert.False(zombie);
                    Assert.True(PlayerCharacter.Instance.Gold >= gold + 20);
                }
            }
        }

        [Fact]
        public void TurretShootsAZombieInRangeDeadAndItsGoldIsPaid()
        {
            using (var player = new PlayerRun())
            {
                // With all five floors built, the scene holds the cannon, minigun and mortar found
                // below.
                OutdoorTests.EditSave(player, ("Floor_Landing", 0), ("Floor_Canteen", 1), ("Floor_Farm", 0), ("Floor_Workshop", 1), ("Floor_Dorm", 1));
                using (new InProcessGame(player.DataPath, 10))
                {
                    var cannon = UnityEngine.Object.FindObjectOfType<Cannon>();
                    // The cannon's private bulletList is held by reference, so the loop below sees
                    // bullets as they are added.
                    var bullets = Field<List<GameObject>>(cannon, "bulletList");
                    Assert.Empty(bullets);
                    var zombie = Zombies(false).First();
                    // Puts the zombie 2 units right, 3 down and 6 back from the cannon, within its
                    // range.
                    zombie.transform.position = cannon.transform.position + new Vector3(2, -3, -6);
                    var gold = PlayerCharacter.Instance.Gold;
                    // Waits up to 600 frames for the first bullet.
                    for (int i = 0; i < 600 && bullets.Count == 0; i++)
                    {
                        PlayerLoop.Frame();
                    }
                    // The zombie steps aside: the muzzle turns after it, the bullet flies straight on.
                    var start = bullets[0].transform.position;
                    zombie.transform.position += new Vector3(-4, 0, 0);
                    PlayerLoop.Run(0.1f);
                    // 0.1 s after the zombie steps 4 units aside, the bullet sits where its
                    // velocity carries it from its start, within 0.01, so it does not follow the
                    // target.
                    Assert.InRange(Vector3.Distance(bullets[0].transform.position, start + bullets[0].GetComponent<Rigidbody>().velocity * 0.1f), 0, 0.01f);
                    PlayerLoop.Run(4);
                    Assert.False(zombie);
                    Assert.True(PlayerCharacter.Instance.Gold >= gold + 20);
                    // The paid gold shows as a Text named Value that reads +20.
                    Assert.Contains(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.name == "Value" && t.text == "+20");

                    // The minigun's and the mortar's target destroyed under fire is dropped.
                    foreach (MonoBehaviour gun in new MonoBehaviour[] { UnityEngine.Object.FindObjectOfType<MiniGunController>(), UnityEngine.Object.FindObjectOfType<Mortar>() })
                    {
                        // A zombie whose collider is still on is placed 8 units across and 6 below
                        // the gun; then up to 600 frames wait for the gun's isAttack flag.
                        Zombies(false).First(z => z.GetComponent<Collider>().enabled).transform.position = gun.transform.position + new Vector3(8, -6, 0);
                        for (int i = 0; i < 600 && !Field<bool>(gun, "isAttack"); i++)
                        {
                            PlayerLoop.Frame();
                        }
                        var targets = Field<List<Transform>>(gun, "zombies");
                        // zombies[targetNum] is the gun's current target; after it is destroyed
                        // mid-fire and 0.5 s are run, the list must hold no destroyed entry (!t).
                        UnityEngine.Object.Destroy(targets[Field<int>(gun, "targetNum")].gameObject);
                        PlayerLoop.Run(0.5f);
                        Assert.DoesNotContain(targets, t => !t);
                    }
                }
            }
        }

        [Fact]
        public void StandingZombieTurnedCrazyWalksToTheWall()
        {
            using (var player = new PlayerRun())
            {
                OutdoorTests.EditSave(player, ("Floor_Canteen", 0), ("Floor_Farm", 0));
                using (new InProcessGame(player.DataPath, 4))
                {
                    // The spawner's first entry is made to spawn StandingZombie, and up to 1200
                    // frames wait for one to appear.
                    CreateEnemy.Instance.zombie[0].type = ZombieKinds.StandingZombie;
                    ZombieController zombie = null;
                    for (int i = 0; i < 1200 && zombie == null; i++)
                    {
                        PlayerLoop.Frame();
                        zombie = UnityEngine.Object.FindObjectsOfType<ZombieController>().FirstOrDefault(z => z.zombieKinds == ZombieKinds.StandingZombie);
                    }
                    PlayerLoop.Run(1);
                    var standing = zombie.transform.position;
                    // After 1 s standing, BecomeCrazyzombie sets it walking: 2 s later it is more
                    // than 1 unit from where it stood.
                    zombie.BecomeCrazyzombie();
                    PlayerLoop.Run(2);
                    Assert.True(Vector3.Distance(zombie.transform.position, standing) > 1);
                }
            }
        }

        [Fact]
        public void MortarShellCoversItsSpeedEachSecondOfFrames()
        {
            using (var player = new PlayerRun())
            {
                OutdoorTests.EditSave(player, ("Floor_Landing", 0), ("Floor_Canteen", 0), ("Floor_Farm", 0), ("Floor_Workshop", 1));
                using (new InProcessGame(player.DataPath, 4))
                {
                    // Unity's default physics step, longer than a frame here.
                    Time.fixedDeltaTime = 0.02f;
                    var target = new GameObject("Target");
                    target.transform.position = new Vector3(8, 0, 0);
                    // A shell is made from the mortar's prefab at the origin, with its target 8
                    // units along x.
                    var shell = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<Mortar>().bullet, Vector3.zero, Quaternion.identity);
                    shell.GetComponent<MortarBullet>().target = target;
                    // Launched on its first frame, then 8 units a second.
                    PlayerLoop.Run(0.5f);
                    // Half a second at 8 units a second gives 4; the range 3.8 to 4.1 leaves room
                    // for the launch frame and physics steps of 0.02 s.
                    Assert.InRange(shell.transform.position.x, 3.8f, 4.1f);
                }
            }
        }

        [Fact]
        public void GpuZombieClipAdvancesEachFrameAndChangesWithItsState()
        {
            using (var player = new PlayerRun())
            {
                OutdoorTests.EditSave(player, ("Floor_Canteen", 0), ("Floor_Farm", 0));
                using (new InProcessGame(player.DataPath, 4))
                {
                    // The default ECS world's EntityManager holds the GPU zombie's animation state
                    // and translation.
                    var manager = World.DefaultGameObjectInjectionWorld.EntityManager;
                    ZombieController zombie = null;
                    for (int i = 0; i < 1200 && zombie == null; i++)
                    {
                        PlayerLoop.Frame();
                        zombie = Zombies(true).FirstOrDefault();
                    }
                    // EcsAnimator's private entity field links the GameObject to its ECS entity.
                    var entity = Field<Entity>(zombie.GetComponent<EcsAnimator>(), "entity");
                    // Spawned idle; its first update walks it on patrol.
                    Assert.Equal(ZombieController.ECS_Idle, manager.GetComponentData<GPUAnimationState>(entity).AnimationClipIndex);
                    PlayerLoop.Frame();
                    var state = manager.GetComponentData<GPUAnimationState>(entity);
                    // One frame later the clip is Walk, with its time reset to 0.
                    Assert.Equal((ZombieController.ECS_Walk, 0f), (state.AnimationClipIndex, state.Time));
                    PlayerLoop.Frame();
                    PlayerLoop.Frame();
                    // Two more frames give 2/60 s, so each frame here moves the clip on by 1/60 s.
                    Assert.Equal(2 / 60f, manager.GetComponentData<GPUAnimationState>(entity).Time, 4);
                    // The entity's Translation follows the GameObject's position.
                    Assert.Equal(zombie.transform.position, (Vector3)manager.GetComponentData<Translation>(entity).Value);

                    // Its spawner away from the origin: the blood still shows where it falls.
                    zombie.transform.parent.position += new Vector3(0, 0, 4);
                    zombie.OnDamage();
                    PlayerLoop.Frame();
                    state = manager.GetComponentData<GPUAnimationState>(entity);
                    // One frame after OnDamage, the clip is Die at time 0.
                    Assert.Equal((ZombieController.ECS_Die, 0f), (state.AnimationClipIndex, state.Time));
                    Assert.InRange(Vector3.Distance(GameObject.Find("Blood(Clone)").transform.position, zombie.transform.position), 0, 0.1f);
                    PlayerLoop.Run(1);
                    // After 1 s the Die clip's time is 1; 1.1 s more and the entity is gone.
                    Assert.Equal(1, manager.GetComponentData<GPUAnimationState>(entity).Time, 3);
                    PlayerLoop.Run(1.1f);
                    Assert.False(manager.Exists(entity));
                }
            }
        }

        [Fact]
        public void SurvivorGivenAJobOnItsWayToTheStairsStillGetsThere()
        {
            using (var player = new PlayerRun())
            {
                OutdoorTests.EditSave(player, ("Floor_Landing", 0));
                using (new InProcessGame(player.DataPath, 4))
                {
                    // A survivor about to step on the stairs, not on them yet.
                    CharacterEntity survivor = null;
                    // Waits up to 6000 frames for a survivor whose next path point is on the
                    // stairs while its current one isn't; ?. with == true counts an empty path as
                    // no match.
                    for (int i = 0; i < 6000 && survivor == null; i++)
                    {
                        PlayerLoop.Frame();
                        survivor = CharacterEntityController.Instance.characters.FirstOrDefault(c =>
                            Field<List<PathPosInfo>>(c, "pathInfos").FirstOrDefault()?.onStair == true && !Field<PathPosInfo>(c, "posInfo").onStair);
                    }
                    Assert.NotNull(survivor);
                    // Evacuate is called at that moment, and 15 s later the survivor has left,
                    // with its GameObject inactive.
                    survivor.Evacuate();
                    PlayerLoop.Run(15);
                    Assert.False(survivor.gameObject.activeSelf);

                    // From the canteen to the dorm: none while the stair's top or the workshop
                    // between is blocked, and again once they are free.
                    var manager = FloorEntityManager.Instance;
                    // Each cell is blocked alone and freed before the next, so each empty path
                    // comes from that one cell.
                    foreach (var cell in new[] { new Vector3Int(0, 1, 0), new Vector3Int(1, 1, 0) })
                    {
                        manager.AddBlock(cell);
                        Assert.Empty(manager.FindPath(new Vector3Int(1, 0, 0), new Vector3Int(2, 1, 0)));
                        manager.RemoveBlock(cell);
                    }
                    // With both cells freed, the path from (1,0,0) to (2,1,0) exists again.
                    Assert.NotEmpty(manager.FindPath(new Vector3Int(1, 0, 0), new Vector3Int(2, 1, 0)));
                }
            }
        }
    }
}
