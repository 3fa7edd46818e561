// The Player's outdoor objects in the level scene: zombies, turrets, outdoor missions, the
// stranger to rescue and the helicopter.
using System.Collections.Generic;
using Dravetix;
using Dravetix.IdleZombie;
using Unity.GPUAnimation;
using UnityEngine;
using UnityEngine.AI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The middle of the building, which zombies roam around and mushrooms keep away from.</summary>
        private static readonly Vector3 BuildingCenter = new Vector3(4, 0, 0);

        /// <summary>
        /// What the survivor prefabs need outside: a trigger with which they strike the zombies
        /// they touch; and the strangers, Catherine to rescue and Anna whom the tutorial leads in,
        /// walk in on their own once freed and are clicked to be helped while they are locked.
        /// </summary>
        private static void RegisterOutdoors()
        {
            foreach (var name in SurvivorPrefabs)
            {
                var prefab = Resources.Load<GameObject>("Character/" + name);
                prefab.tag = Tag.Player;
                var trigger = prefab.AddComponent<SphereCollider>();
                trigger.isTrigger = true;
                trigger.center = new Vector3(0, 0.8f, 0);
                trigger.radius = 0.4f;
            }

            foreach (var name in new[] { "Catherine", "Survivor_Anna" })
            {
                var stranger = Resources.Load<GameObject>("Character/" + name);
                var entity = stranger.GetComponent<CharacterEntity>();
                var branch = stranger.GetComponent<BranchNPC>();
                var killCollider = stranger.GetComponent<SphereCollider>();
                var help = new GameObject("HelpTarget");
                help.transform.SetParent(stranger.transform, false);
                var click = help.AddComponent<NPCOnclickEvent>();
                click.branchMission = BranchMission.Save;
                click.owner = entity;
                click.killCollider = killCollider;
                var npc = stranger.AddComponent<NPCController>();
                npc.enabled = false;
                npc.createDistance = 9;
                npc.autoMove = branch.autoMove;
                npc.animator = entity.animator;
                npc.characterEntity = entity;
                npc.FootEffects = branch.footEffects;
                npc.killCollider = killCollider;
                npc.onClickCollider = help;
            }
        }

        private static void BuildLevelOutdoors(Dictionary<string, FloorEntity> floors, Door door)
        {
            var center = new GameObject("BuildingCenter").transform;
            center.position = BuildingCenter;
            var outside = door.pathPoints[door.pathPoints.Length - 1].position;
            var blood = CreateEffect("Blood", 3);

            var enemy = Create<CreateEnemy>("CreateEnemy", c =>
            {
                c.createPosition = new[] { new Vector3(-12, 0, -14), new Vector3(20, 0, -14), new Vector3(4, 0, -22) };
                c.wallPosition = new[] { new Vector3(0, 0, -3), new Vector3(8, 0, -3) };
                c.stupidPosition = new Vector3[0];
                c.tideWaterPosition = new Vector3[0];
                c.crazyTarget = new Vector3[0];
                c.zombie = new[]
                {
                    Zombies(CreateZombie("Zombie", blood, false, false), ZombieKinds.NormalZombie, 3, 3, 1.2f),
                    Zombies(CreateZombie("ZombieGPU", blood, true, false), ZombieKinds.NormalZombie, 2, 3, 1.2f),
                    Zombies(CreateZombie("ZombieBagged", blood, false, true), ZombieKinds.BagZombie, 1, 2, 0.8f),
                };
            });

            var mushrooms = Create<CreateMushRoom>("CreateMushRoom", c =>
            {
                c.goldMushroom = CreateMushroom();
                c.normalMushroom = CreateMushroom();
                c.mushRadius = 0.5f;
                c.centerPoint = center;
                c.minRadius = 8;
                c.maxRadius = 14;
                c.groundcheckHeight = 0.5f;
                c.createTime = 10;
                c.limitNumber = 2;
                c.minFloorCount = 1;
            });

            var follower = GameObject.CreatePrefab("ZombieFollower");
            follower.AddComponent<NavMeshAgent>().stoppingDistance = 1;
            follower.AddComponent<Animator>();
            follower.AddComponent<FollowNPC>().specialEffect = blood;
            var rescue = Create<CreateSaveNPC>("CreateSaveNPC", c =>
            {
                c.centerPoint = center;
                c.zombies = new List<GameObject> { follower, follower };
                c.createPos = new[] { new Vector3(-1, 0, -12), new Vector3(9, 0, -12) };
            });

            var explosion = CreateEffect("Explosion", 2);
            AddTurret(floors["Floor_Canteen"], "Cannon", turret =>
            {
                var cannon = turret.AddComponent<Cannon>();
                cannon.muzzle = CreateMuzzle(turret.transform, out cannon.shootPoint);
                cannon.bullet = CreateBullet();
                cannon.bulletSpeed = 20;
            });
            AddTurret(floors["Floor_Dorm"], "MiniGun", turret =>
            {
                var gun = turret.AddComponent<MiniGunController>();
                gun.floorEntity = floors["Floor_Dorm"];
                gun.animator = turret.AddComponent<Animator>();
                gun.aniTime = 1;
                gun.muzzle = CreateMuzzle(turret.transform, out gun.shootPoint);
                gun.bullet = CreateBullet();
                gun.bulletSpeed = 20;
                gun.coolingTime = 0.5f;
                gun.specialEffects = CreateTool("MuzzleFlash", gun.muzzle);
                var flash = gun.specialEffects.AddComponent<SphereCollider>();
                flash.isTrigger = true;
                flash.enabled = false;
                gun.specialEffects.AddComponent<MuzzleController>().collider = flash;
            });
            AddTurret(floors["Floor_Workshop"], "Mortar", turret =>
            {
                var mortar = turret.AddComponent<Mortar>();
                var support = new GameObject("MortarBase");
                support.transform.SetParent(turret.transform, false);
                mortar.mortarBaseSupport = support.AddComponent<MortarBaseSupport>();
                mortar.muzzle = CreateMuzzle(support.transform, out mortar.shootPoint);
                mortar.animator = turret.AddComponent<Animator>();
                mortar.specialEffects = CreateTool("MortarFlash", mortar.muzzle);
                mortar.coolingTime = 2;
                var shell = GameObject.CreatePrefab("MortarShell");
                shell.AddComponent<Rigidbody>().useGravity = false;
                shell.AddComponent<SphereCollider>().isTrigger = true;
                var shellScript = shell.AddComponent<MortarBullet>();
                shellScript.maxLaunch = 10;
                shellScript.speed = 8;
                shellScript.specialEffects = explosion;
                mortar.bullet = shell;
            });
            var clickExplosion = Create<ClickExplosion>("ClickExplosion", c =>
            {
                c.bombRadius = 3;
                c.layerMask = ~0;
                c.clickTags = new[] { "Prop" };
                c.attackTags = new[] { Tag.Enemy };
                c.specialEffects = explosion;
            });

            var speaker = new GameObject("EvacuateSpeaker");
            speaker.transform.SetParent(floors["Floor_Lobby"].transform, false);
            var speakerModel = new GameObject("SpeakerModel");
            speakerModel.transform.SetParent(speaker.transform, false);
            speakerModel.AddComponent<Animator>();
            speaker.AddComponent<EvacuateSpeaker>().effects = new[] { CreateTool("SpeakerWaves", speaker.transform) };

            var survival = GameObject.CreatePrefab("Survival");
            var survivalModel = new GameObject("Model");
            survivalModel.transform.SetParent(survival.transform, false);
            var survivalEntity = survival.AddComponent<CharacterEntity>();
            survivalEntity.root = survivalModel.transform;
            survivalEntity.animator = survivalModel.AddComponent<Animator>();
            survivalEntity.moveSpeed = 2;
            survivalEntity.rotateSpeed = 8;
            survivalEntity.pathState = PathState.Outside;
            survival.AddComponent<NavMeshAgent>();
            var runner = survival.AddComponent<Survival>();
            runner.speed = 3;
            runner.animator = survivalEntity.animator;
            runner.characterEntity = survivalEntity;
            var survivals = Create<CreateSurvival>("CreateSurvival", c =>
            {
                c.StairPosition = outside;
                c.survivalPrefabs = new[] { survival };
                c.creatTime = 1;
                c.createPosition = new[] { new Vector3(-14, 0, -16) };
            });

            var landing = floors["Floor_Landing"];
            var helicopter = Create<HelicopterController_Anim>("Helicopter", h =>
            {
                h.survivorNum = 1;
                h.fearFloor = landing;
                h.speakerFloor = floors["Floor_Lobby"];
                h.animator = h.gameObject.AddComponent<Animator>();
                h.flyInDuration = 3;
                h.flyOutDuration = 3;
                h.model = CreateTool("HelicopterModel", h.transform).transform;
                h.model.gameObject.AddComponent<Animator>();
                h.model.position = landing.position + new Vector3(0, 4, -2);
                h.characterPaths = new[]
                {
                    CreatePoint("RoofEdge", h.transform, landing.position + new Vector3(0, 0.1f, -1.8f)),
                    CreatePoint("Cabin", h.transform, h.model.position),
                };
                h.focusTarget = new FocusTarget { duation = 1, targetAngle = new Vector3(20, 0, 0), targetDistance = 30 };
            });

            Activate(center.gameObject, enemy.gameObject, mushrooms.gameObject, rescue.gameObject, clickExplosion.gameObject,
                speaker, survivals.gameObject, helicopter.gameObject);
        }

        private static CreateEnemy.ZombieConfig Zombies(GameObject prefab, ZombieKinds kind, int limit, int minFloorCount, float speed)
        {
            return new CreateEnemy.ZombieConfig
            {
                prefabs = new[] { prefab },
                type = kind,
                timeRange = new Vector2(2, 5),
                limitNum = limit,
                minFloorCount = minFloorCount,
                moveSpeed = speed,
            };
        }

        /// <summary>
        /// A zombie that roams around the building and chases survivors outside; the GPU one is
        /// drawn by its entity's baked clips (idle, walk, walk attack, idle attack, die), the
        /// bagged one is clicked to send a survivor after it.
        /// </summary>
        private static GameObject CreateZombie(string name, GameObject blood, bool gpu, bool bagged)
        {
            var prefab = GameObject.CreatePrefab(name);
            prefab.tag = Tag.Enemy;
            var body = prefab.AddComponent<SphereCollider>();
            body.center = new Vector3(0, 0.5f, 0);
            body.radius = 0.5f;
            prefab.AddComponent<NavMeshAgent>();
            prefab.AddComponent<Rigidbody>().isKinematic = true;
            var zombie = prefab.AddComponent<ZombieController>();
            zombie.jugePoint = 30;
            zombie.centerPosition = BuildingCenter;
            zombie.attackRadius = 9;
            zombie.screenRadius = 15;
            zombie.selfRadius = 3;
            zombie.houseRadius = 5;
            zombie.specialEffect = blood;
            zombie.exclamationPoint = CreateTool("ExclamationPoint", prefab.transform);
            zombie.exclamationPoint.AddComponent<ExclamationPoint>();
            zombie.hitSpecialeffects = CreateTool("HitEffect", prefab.transform);
            if (gpu)
            {
                zombie.useECS = true;
                var baked = GameObject.CreatePrefab(name + "Baked");
                baked.AddComponent<ConvertToGPUCharacter>().clips = new[]
                {
                    new AnimationClipData { AnimationLength = 2, FrameCount = 60, TextureOffset = 0 },
                    new AnimationClipData { AnimationLength = 1, FrameCount = 30, TextureOffset = 60 },
                    new AnimationClipData { AnimationLength = 1, FrameCount = 30, TextureOffset = 90 },
                    new AnimationClipData { AnimationLength = 1.5f, FrameCount = 45, TextureOffset = 120 },
                    new AnimationClipData { AnimationLength = 2, FrameCount = 60, TextureOffset = 165 },
                };
                prefab.AddComponent<EcsAnimator>().prefab = baked;
            }
            else
            {
                zombie.animator = prefab.AddComponent<Animator>();
            }
            if (bagged)
            {
                var bag = new GameObject("Bag");
                bag.transform.SetParent(prefab.transform, false);
                var click = bag.AddComponent<OnClickMethod>();
                click.branchMission = BranchMission.Bag;
                click.zombieController = zombie;
                click.animator = zombie.animator;
            }
            return prefab;
        }

        /// <summary>Both mushrooms are named alike, so a click finds whichever grew.</summary>
        private static GameObject CreateMushroom()
        {
            var prefab = GameObject.CreatePrefab("Mushroom");
            prefab.AddComponent<Animator>();
            prefab.AddComponent<MushRoom>().branchMission = BranchMission.Collection;
            return prefab;
        }

        private static GameObject CreateEffect(string name, float lifetime)
        {
            var prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<SpecialEffect>().disappeared = lifetime;
            return prefab;
        }

        /// <summary>
        /// A turret on the roof of a floor, among the props that show from the floor's level 1
        /// on, with a trigger for its range.
        /// </summary>
        private static void AddTurret(FloorEntity floor, string name, System.Action<GameObject> init)
        {
            var turret = new GameObject(name);
            turret.SetActive(false);
            turret.transform.SetParent(floor.GetComponent<BuildingActiveBinder>().gameObjects[0].transform, false);
            turret.transform.localPosition = new Vector3(0, 3, -2.5f);
            var range = turret.AddComponent<SphereCollider>();
            range.isTrigger = true;
            range.radius = 10;
            init(turret);
            turret.SetActive(true);
        }

        private static Transform CreateMuzzle(Transform parent, out Transform shootPoint)
        {
            var muzzle = new GameObject("Muzzle").transform;
            muzzle.SetParent(parent, false);
            shootPoint = new GameObject("ShootPoint").transform;
            shootPoint.SetParent(muzzle, false);
            shootPoint.localPosition = new Vector3(0, 0, 0.5f);
            return muzzle;
        }

        private static GameObject CreateBullet()
        {
            var prefab = GameObject.CreatePrefab("Bullet");
            prefab.AddComponent<Rigidbody>().useGravity = false;
            var collider = prefab.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = 0.1f;
            prefab.AddComponent<Bullet>().delayTime = 2;
            return prefab;
        }
    }
}
