/*
 * Spawns zombies for each configured kind. Start links every ZombieConfig to this owner and seeds
 * its spawn-point pool from the position array for its kind. It also converts each prefab's
 * EcsAnimator prefab to an ECS entity once, cached by GameObject. Every frame Update ticks each
 * config; after a random interval from timeRange, GenerateZombie instantiates a prefab at a point
 * drawn without replacement, provided the kind is below limitNum and the floor count allows it.
 * RecycleZombie removes an instance from the live list, which frees room under the limit. The
 * context-menu methods preview stored position arrays as child markers, or capture them from child
 * transforms.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;
using Unity.GPUAnimation;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dravetix.IdleZombie
{
    public class CreateEnemy : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and cleared by OnDestroy; the getter falls back to FindObjectOfType when it
        /// is unset.
        /// </summary>
        private static CreateEnemy instance;
        public static CreateEnemy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<CreateEnemy>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Cleared by ReleaseAllZombies; from then on Update ticks no config.
        /// </summary>
        bool isCreateZomie = true;
        /// <summary>
        /// Keys are EcsAnimator.prefab objects and values are their converted entities.
        /// GenerateZombie reads this with the indexer, so any useECS zombie's animator prefab must
        /// have been added here in Start.
        /// </summary>
        Dictionary<GameObject, Entity> entityPrefabContainer = new Dictionary<GameObject, Entity>();
        /// <summary>
        /// Spawn settings and runtime state for one zombie kind; owner must be assigned before
        /// Init, because Init reads the owner's position arrays.
        /// </summary>
        [Serializable]
        public class ZombieConfig
        {
            public GameObject[] prefabs;
            public ZombieKinds type;
            public Vector2 timeRange;
            public int limitNum;//限制生成的数量
            public int minFloorCount;//生成的最小深度
            public float moveSpeed;
            /// <summary>
            /// Accumulates deltaTime until it passes currentTime, the random threshold drawn from
            /// timeRange.
            /// </summary>
            internal float timer;
            internal float currentTime;
            internal CreateEnemy owner;
            internal List<ZombieController> zombieInstances;
            internal List<GameObject> runtimePrefabs;
            internal List<Vector3> runtimePosition;
            internal Vector3[] wallPosition;
            /// <summary>
            /// Counts every zombie spawned for this kind and is never decremented, unlike
            /// zombieInstances, which shrinks on recycle.
            /// </summary>
            internal int numberIndex;
            internal bool stop;//是否停止生成

            /// <summary>
            /// StandingZombie draws from stupidPosition and gets no wallPosition. CrazyZombie uses
            /// crazyTarget and tideWaterPosition and starts stopped until StartCreateCrazyZombie.
            /// Every other kind uses wallPosition and createPosition.
            /// </summary>
            public void Init()
            {
                currentTime = UnityEngine.Random.Range(timeRange.x, timeRange.y);
                zombieInstances = new List<ZombieController>();
                runtimePosition = new List<Vector3>();
                if (type == ZombieKinds.StandingZombie)
                {
                    runtimePosition.AddRange(owner.stupidPosition);
                }
                else if (type == ZombieKinds.CrazyZombie)
                {
                    wallPosition = owner.crazyTarget;
                    runtimePosition.AddRange(owner.tideWaterPosition);
                    stop = true;
                }
                else
                {
                    wallPosition = owner.wallPosition;
                    runtimePosition.AddRange(owner.createPosition);
                }
            }

            /// <summary>
            /// Capacity is checked before the timer advances, so no time builds up while the kind
            /// is full. Example: with timeRange (2,5) and currentTime 3.1, the spawn fires on the
            /// first frame timer exceeds 3.1, then timer resets to 0 and a new threshold is drawn.
            /// </summary>
            public void Update(float deltaTime)
            {
                if (stop)
                {
                    return;
                }

                if (!owner.CanCreate(this))
                {
                    return;
                }

                timer += deltaTime;
                if (timer > currentTime)
                {
                    currentTime = UnityEngine.Random.Range(timeRange.x, timeRange.y);
                    timer = 0;
                    owner.GenerateZombie(this);
                }
            }

            /// <summary>
            /// Shuffle bag: with prefabs [A,B,C], three calls return each once in random order, and
            /// the fourth call refills the bag from prefabs.
            /// </summary>
            public GameObject GetCurrentPrefab()
            {
                if (runtimePrefabs == null)
                {
                    runtimePrefabs = new List<GameObject>();
                }

                if (runtimePrefabs.Count == 0)
                {
                    runtimePrefabs.AddRange(prefabs);
                }
                int index = UnityEngine.Random.Range(0, runtimePrefabs.Count);
                GameObject prefab = runtimePrefabs[index];
                runtimePrefabs.RemoveAt(index);
                return prefab;
            }
        }
        public Vector3[] createPosition;
        public Vector3[] wallPosition;
        public Vector3[] stupidPosition;
        public Vector3[] tideWaterPosition;
        public Vector3[] crazyTarget;
        public ZombieConfig[] zombie;
        float timerRecord;
        float time;

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            instance = null;
        }

        public void Start()
        {
            var setting = GameObjectConversionSettings.FromWorld(World.DefaultGameObjectInjectionWorld, null);
            var manager = World.DefaultGameObjectInjectionWorld.EntityManager;
            for (int i = 0, num = zombie.Length; i < num; i++)
            {
                var config = zombie[i];
                config.owner = this;
                config.Init();
                // Prefabs without an EcsAnimator are skipped, and an animator prefab shared by
                // several kinds is converted only once.
                foreach (var item in config.prefabs)
                {
                    var animatePlayer = item.GetComponent<EcsAnimator>();
                    if (animatePlayer && !entityPrefabContainer.ContainsKey(animatePlayer.prefab))
                    {
                        var ecsEntity = GameObjectConversionUtility.ConvertGameObjectHierarchy(animatePlayer.prefab, setting);
                        entityPrefabContainer.Add(animatePlayer.prefab, ecsEntity);
                    }
                }
            }
        }

        void Update()
        {
            if (!isCreateZomie)
            {
                return;
            }
            var deltaTime = Time.deltaTime;
            for (int i = 0, num = zombie.Length; i < num; i++)
            {
                zombie[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Sets duraction to 1 on each live zombie before calling OnDamage, then stops all further
        /// spawning.
        /// </summary>
        [ContextMenu("ReleaseAll")]
        public void ReleaseAllZombies()
        {
            foreach (var zombieKind in zombie)
            {
                foreach (var instance in zombieKind.zombieInstances)
                {
                    instance.duraction = 1f;
                    instance.OnDamage();
                }
            }
            isCreateZomie = false;
        }

        [ContextMenu("StartCreateCrazyZombie")]
        public void StartCreateCrazyZombie()
        {
            foreach (var zombieKind in zombie)
            {
                foreach (var instance in zombieKind.zombieInstances)
                {
                    // zombieConfig is the shared config for the kind, so this retargets
                    // wallPosition for that whole kind, not just this instance.
                    instance.zombieConfig.wallPosition = crazyTarget;
                    instance.BecomeCrazyzombie();
                }
            }
            // Init stops only the CrazyZombie config, so this resumes spawning when the fifth
            // inspector entry is that kind; the array needs at least five entries.
            zombie[4].stop = false;
        }

        /// <summary>
        /// Draws a point without replacement. Once the pool empties it refills from createPosition
        /// whatever the kind, so a standing kind with three stupidPosition points takes its fourth
        /// point from createPosition.
        /// </summary>
        Vector3 RandomPosition(List<Vector3> runtimePositions)
        {
            if (runtimePositions == null)
            {
                runtimePositions = new List<Vector3>();
            }
            if (runtimePositions.Count == 0)
            {
                runtimePositions.AddRange(createPosition);
            }

            int index = UnityEngine.Random.Range(0, runtimePositions.Count);
            Vector3 pos = runtimePositions[index];
            runtimePositions.RemoveAt(index);
            return pos;
        }

        /// <summary>
        /// Compares live instances, not numberIndex, so recycled zombies make room again.
        /// </summary>
        bool CanCreate(ZombieConfig zombie)
        {
            if (zombie.zombieInstances.Count < zombie.limitNum)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gated by the player's floor count and by capacity. The new instance is parented under
        /// this object, named after its kind, and handed the config and this owner. With limitNum
        /// 5, standing and stupid kinds stop for good after their fifth spawn even if some die
        /// later; other kinds keep refilling as instances are recycled.
        /// </summary>
        void GenerateZombie(ZombieConfig zombie)
        {
            if (PlayerCharacter.Instance.PlayerMsg.LevelState.FloorCount < zombie.minFloorCount)
            {
                return;
            }

            if (!CanCreate(zombie))
            {
                return;
            }

            var prefab = zombie.GetCurrentPrefab();
            var pos = RandomPosition(zombie.runtimePosition);
            var instance = Instantiate(prefab, pos, Quaternion.identity);
            instance.transform.SetParent(transform);
            instance.gameObject.name = zombie.type.ToString();
            var zombieController = instance.GetComponent<ZombieController>();
            zombieController.zombieConfig = zombie;
            zombieController.zombieKinds = zombie.type;
            zombieController.SetOwner(this);
            if (zombieController.useECS)
            {
                var zombieAnimator = instance.GetComponent<EcsAnimator>();
                var prefabEntity = entityPrefabContainer[zombieAnimator.prefab];
                zombieAnimator.Spawn(prefabEntity);
            }

            zombie.numberIndex++;
            zombie.zombieInstances.Add(zombieController);
            if (zombie.numberIndex == zombie.limitNum)
            {
                if (zombie.type == ZombieKinds.StandingZombie || zombie.type == ZombieKinds.StupidZombie)
                {
                    zombie.stop = true;//停止生成该类型的僵尸
                }
            }
        }

        /// <summary>
        /// Remove does nothing for an instance that is not in the list.
        /// </summary>
        public void RecycleZombie(ZombieConfig zombie, ZombieController instance)
        {
            if (zombie.zombieInstances.Count == 0)
            {
                return;
            }
            zombie.zombieInstances.Remove(instance);
        }

        /// <summary>
        /// Each Preview method creates a marker GameObject under this transform at every stored
        /// point, so it can be moved in the editor.
        /// </summary>
        [ContextMenu("PreviewWallPosition")]
        void PreviewWallPosition()
        {
            foreach (var item in wallPosition)
            {
                var temp = new GameObject("wallPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = item;
            }
        }

        /// <summary>
        /// Each Save method overwrites its array with the positions of every child in hierarchy
        /// order, so only marker children should be present when it runs.
        /// </summary>
        [ContextMenu("SaveWallPosition")]
        void SaveWallPosition()
        {
            wallPosition = new Vector3[transform.childCount];
            var index = 0;
            foreach (Transform item in transform)
            {
                wallPosition[index] = item.position;
                index++;
            }
        }

        [ContextMenu("PreviewCreatePosition")]
        void PreviewCreatePosition()
        {
            foreach (var item in createPosition)
            {
                var temp = new GameObject("createPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = item;
            }
        }

        [ContextMenu("SaveCreatPosition")]
        void SaveCreatPosition()
        {
            createPosition = new Vector3[transform.childCount];
            var index = 0;
            foreach (Transform item in transform)
            {
                createPosition[index] = item.position;
                index++;
            }
        }

        [ContextMenu("PreviewStupidPosition")]
        void PreviewStupidPosition()
        {
            foreach (var item in stupidPosition)
            {
                var temp = new GameObject("StupidPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = item;
            }
        }

        [ContextMenu("SaveStupidPosition")]
        void SaveStupidPosition()
        {
            stupidPosition = new Vector3[transform.childCount];
            var index = 0;
            foreach (Transform item in transform)
            {
                stupidPosition[index] = item.position;
                index++;
            }
        }

        [ContextMenu("PreviewTideWater")]
        void PreviewTideWater()
        {
            foreach (var item in tideWaterPosition)
            {
                var temp = new GameObject("TideWater");
                temp.transform.SetParent(transform);
                temp.transform.position = item;
            }
        }

        [ContextMenu("SaveTideWater")]
        void SaveTideWater()
        {
            tideWaterPosition = new Vector3[transform.childCount];
            var index = 0;
            foreach (Transform item in transform)
            {
                tideWaterPosition[index] = item.position;
                index++;
            }
        }

        [ContextMenu("PreviewCrazyTargetPosition")]
        void PreviewCrazyTargetPosition()
        {
            foreach (var item in crazyTarget)
            {
                var temp = new GameObject("wallPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = item;
            }
        }

        [ContextMenu("SaveCrazyTargetPosition")]
        void SaveCrazyTargetPosition()
        {
            crazyTarget = new Vector3[transform.childCount];
            var index = 0;
            foreach (Transform item in transform)
            {
                crazyTarget[index] = item.position;
                index++;
            }
        }
    }
}
