// The Player's level scenes: the building that SceneSwitchController loads, additively, under the
// scene name of the level's data; and the survivor prefabs that CharacterEntityController loads.
using System.Collections.Generic;
using System.Linq;
using Dravetix.Data;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The prefab names of Characters.json, each a survivor under Resources/Character/.</summary>
        private static readonly string[] SurvivorPrefabs = { "Survivor_Tom", "Survivor_Lily", "Catherine", "Survivor_Anna" };

        private static void RegisterLevels()
        {
            SceneManager.RegisterScene("Level_1", () => BuildLevel(1, 1));
            SceneManager.RegisterScene("Level_2", () => BuildLevel(2, 1));
            foreach (var name in SurvivorPrefabs)
            {
                Resources.Register("Character/" + name, CreateSurvivor(name));
            }
            RegisterOutdoors();
        }

        /// <summary>
        /// The building of a level: a floor for each cell of its data, the stair from the lobby to
        /// the landing above it, the lobby's door, the survivors' controller, and the camera's
        /// distance for the floors built.
        /// </summary>
        private static void BuildLevel(int level, int round)
        {
            var configs = GameDataSet.Instance.LoadBuildingConfig(level, round).Values.ToList();
            var floors = new Dictionary<string, FloorEntity>();
            foreach (var config in configs)
            {
                floors[config.itemID] = CreateFloor(config);
            }

            // The stair climbs along the back wall of the lobby to the landing.
            var lobby = floors["Floor_Lobby"];
            var landing = floors["Floor_Landing"];
            var stair = Create<StairPath>("StairPath", s =>
            {
                s.pathEnd1 = lobby;
                s.pathEnd2 = landing;
                s.stairPaths = new[]
                {
                    CreatePoint("StairBottom", s.transform, lobby.position + new Vector3(-1.5f, 0, 1.5f)),
                    CreatePoint("StairMiddle", s.transform, lobby.position + new Vector3(-1.5f, 1.5f, 0)),
                    CreatePoint("StairTop", s.transform, landing.position + new Vector3(-1.5f, 0, -1.5f)),
                };
            });

            // The door at the front of the lobby, with its animated leaf on the lobby.
            var leaf = new GameObject("LobbyDoor");
            leaf.transform.SetParent(lobby.transform, false);
            leaf.AddComponent<Animator>();
            leaf.AddComponent<DoorBinder>();
            var door = Create<Door>("Door", d =>
            {
                d.floorEntity = lobby;
                d.openDuration = 2;
                d.onStair = true;
                d.pathPoints = new[]
                {
                    CreatePoint("Doorway", d.transform, lobby.position + new Vector3(0, 0, -2)),
                    CreatePoint("Outside", d.transform, lobby.position + new Vector3(0, 0, -6)),
                };
                d.outOpenIndex = 0;
                d.inOpenIndex = 1;
            });
            // The doorway's trigger opens the leaf while a survivor is in it.
            var doorway = door.pathPoints[0].gameObject;
            doorway.AddComponent<DoorController>().animator = leaf.GetComponent<Animator>();
            var area = doorway.AddComponent<SphereCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0, 1, 0);
            area.radius = 1;

            var building = new BuildingFloorConfig { level = level, round = round, floorConfigs = configs };
            var table = ScriptableObject.CreateInstance<BuildingTable>();
            table.buildingFloorConfigs = new[] { building };
            var manager = Create<FloorEntityManager>("FloorEntityManager", m =>
            {
                m.buildingConfig = table;
                m.tileMaps = new Tilemap[0];
                m.stairs = new[] { stair };
                m.door = door;
                m.baseFloorHint = GameObject.CreatePrefab("BaseFloorHint");
                m.buildHint = GameObject.CreatePrefab("BuildHint");
                m.selectHint = GameObject.CreatePrefab("SelectHint");
                m.upgradingHint = GameObject.CreatePrefab("UpgradingHint");
                m.completeHint = GameObject.CreatePrefab("CompleteHint");
                m.completeEffect = GameObject.CreatePrefab("CompleteEffect");
                m.firstCompleteEffect = GameObject.CreatePrefab("FirstCompleteEffect");
            });
            var characters = Create<CharacterEntityController>("CharacterEntityController", c => c.testCharacters = new GameObject[0]);

            // The camera's distance from the third floor on, and again from the fifth, for a camera
            // without free distance.
            var distance = Create<CameraDistanceController>("CameraDistanceController", c =>
            {
                c.cameraController = SceneCameraController.Instance;
                c.levelCameraConfigs = new[]
                {
                    new CameraDistanceController.LevelCameraConfig
                    {
                        level = level,
                        round = round,
                        configs = new[]
                        {
                            new CameraDistanceController.FloorNum2CameraDis { baseFloorNum = 0, distance = 30 },
                            new CameraDistanceController.FloorNum2CameraDis { baseFloorNum = 3, distance = 34 },
                            new CameraDistanceController.FloorNum2CameraDis { baseFloorNum = 5, distance = 38 },
                        },
                    },
                };
            });

            Activate(floors.Values.Select(f => f.gameObject).ToArray());
            Activate(stair.gameObject, door.gameObject, manager.gameObject, characters.gameObject, distance.gameObject);
            BuildLevelRewards(floors, door);
            BuildLevelOutdoors(floors, door);
        }

        /// <summary>
        /// A floor cell at its place in the building, clicked through its box; its model for each
        /// level is loaded from Resources/Build/.
        /// </summary>
        private static FloorEntity CreateFloor(FloorConfig config)
        {
            var go = new GameObject(config.itemID);
            go.SetActive(false);
            go.transform.position = config.position;
            var box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1.5f, 0);
            box.size = new Vector3(4, 3, 4);
            var floor = go.AddComponent<FloorEntity>();
            floor.posInt = config.posInt;
            floor.position = config.position;
            floor.uiOffset = new Vector3(0, 3, 0);
            floor.itemID = config.itemID;
            floor.initLevel = config.initLevel;
            floor.upgradeConfigs = new FloorEntity.FloorUpgradeConfig[0];
            floor.blockPaths = new FloorEntity.FloorBlockConfig[0];
            floor.rotConfigs = new FloorEntity.FloorRotConfig[0];
            floor.upgradeHintConfigs = new FloorEntity.UpgradingHintConfig[0];
            floor.entityRoot = go.transform;
            floor.selectCollider = box;
            floor.upgradeAnimator = go.AddComponent<Animator>();

            // A floor that grows past its base shows its furniture from level 1 on.
            if (config.targetLevel > 0)
            {
                var props = new GameObject(config.itemID + "_Props");
                props.transform.SetParent(go.transform, false);
                var binder = go.AddComponent<BuildingActiveBinder>();
                binder.floorEntity = floor;
                binder.targetLevel = 1;
                binder.gameObjects = new[] { props };
                binder.effects = new GameObject[0];
                binder.animators = new Animator[0];
            }
            return floor;
        }

        private static Transform CreatePoint(string name, Transform parent, Vector3 position)
        {
            var point = new GameObject(name).transform;
            point.SetParent(parent, false);
            point.position = position;
            return point;
        }

        /// <summary>
        /// A survivor: its model with the animator, its tools, and the helper that goes out on
        /// missions (kept still until it lands outside).
        /// </summary>
        private static GameObject CreateSurvivor(string name)
        {
            var prefab = GameObject.CreatePrefab(name);
            var model = new GameObject("Model");
            model.transform.SetParent(prefab.transform, false);
            var animator = model.AddComponent<Animator>();
            var entity = prefab.AddComponent<CharacterEntity>();
            entity.root = model.transform;
            entity.uiOffset = new Vector3(0, 2, 0);
            entity.moveSpeed = 2;
            entity.rotateSpeed = 8;
            entity.animator = animator;
            entity.moveEffect = CreateTool("MoveEffect", prefab.transform);
            entity.attackTool = CreateTool("AttackTool", model.transform);
            entity.workTool = CreateTool("Hammer", model.transform);

            var helper = prefab;
            var agent = helper.AddComponent<NavMeshAgent>();
            agent.enabled = false;
            var body = helper.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var branch = helper.AddComponent<BranchNPC>();
            branch.characterEntity = entity;
            branch.moveSpeed = 2;
            branch.autoMove = agent;
            branch.animator = animator;
            branch.rigidbody = body;
            branch.attackTool = CreateTool("AttackTool", helper.transform);
            branch.footEffects = CreateTool("FootEffects", helper.transform);
            return prefab;
        }

        private static GameObject CreateTool(string name, Transform parent)
        {
            var tool = new GameObject(name);
            tool.transform.SetParent(parent, false);
            tool.SetActive(false);
            return tool;
        }
    }
}
