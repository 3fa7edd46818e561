/*
 * Spawns the survivors, keeps track of them and hands out jobs among them. Start collects level-0
 * floor cells as the spawn points used by LoadCharacter. LoadCharacter and CreateCharacterEntity
 * build survivors from prefabs and link each one to its model both ways. AddCharacterAction gives
 * single jobs to one survivor and collect jobs to all of them, and ignores every job while
 * StartEvacuate is set. Evacuate and PrepareEvacuate pass straight through to every survivor.
 */
using Dravetix.LocalServer;
using System;
using System.Collections.Generic;
using Unity.GPUAnimation;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dravetix.IdleZombie
{
    public class CharacterEntityController : MonoBehaviour
    {
        /// <summary>
        /// Resources folder prefix; the model's prefab name is appended to it.
        /// </summary>
        public string path = "Character/";
        public GameObject[] testCharacters;

        private CharacterViewModel characterVM;

        /// <summary>
        /// Survivors that can receive jobs. AddCharacterAction re-sorts this list in place.
        /// </summary>
        public List<CharacterEntity> characters = new List<CharacterEntity>();
        /// <summary>
        /// Run once by the next survivor to finish a collect, which then clears it.
        /// </summary>
        internal Action collectTutorial;
        /// <summary>
        /// Cells whose floor item is at level 0; survivors are spawned on a random one.
        /// </summary>
        private List<Vector3Int> bornPoints = new List<Vector3Int>();

        private static CharacterEntityController instance;

        /// <summary>
        /// While true, every job is ignored. Start resets it to false.
        /// </summary>
        public bool StartEvacuate { get; set; } = false;

        /// <summary>
        /// Found in the scene on first use if Awake has not run yet; set back to null on destroy.
        /// </summary>
        public static CharacterEntityController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<CharacterEntityController>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        // Start is called before the first frame update
        void Start()
        {
            StartEvacuate = false;

            // Without inventory data there are no spawn points, and characterVM stays null, so
            // Update does nothing.
            if (BagManager.Instance.InventoryMsg == null)
            {
                return;
            }

            foreach (var x in BagManager.Instance.InventoryMsg.FloorItems)
            {
                if (x.Value.Level == 0)
                {
                    bornPoints.Add(x.Value.Pos);
                }
            }

            characterVM = ViewModelManager.Instance.GetViewModel<CharacterViewModel>();
        }

        // Update is called once per frame
        void Update()
        {
            // 需要人挥手离开
            characterVM?.CheckEvacuate();
        }

        /// <summary>
        /// Sends the three outside jobs to the door's cell; this overload ignores other types.
        /// </summary>
        public void AddCharacterAction(CharacterActionType actionType, IPathTarget pathTarget)
        {
            if (characters.Count == 0)
            {
                return;
            }

            switch (actionType)
            {
                case CharacterActionType.HelpSomeone:
                case CharacterActionType.GetMushRoomReward:
                case CharacterActionType.GetBagZombieReward:
                    var posInt = FloorEntityManager.Instance.door.OutPosInt;
                    AddCharacterAction(actionType, posInt, pathTarget);
                    break;
            }
        }

        /// <summary>
        /// 添加人物做某项任务
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="posInt"></param>
        /// <param name="pathTarget">奖励目标</param>
        public void AddCharacterAction(CharacterActionType actionType, Vector3Int posInt, IPathTarget pathTarget = null)
        {
            if (characters.Count == 0)
            {
                return;
            }

            if (StartEvacuate)
            {
                return;
            }

            switch (actionType)
            {
                case CharacterActionType.UpgradeFloor:
                case CharacterActionType.HelpSomeone:
                case CharacterActionType.GetMushRoomReward:
                case CharacterActionType.GetBagZombieReward:
                    // Least busy first, so all free survivors come before the busy ones.
                    characters.Sort((a, b) => a.ActionQueue.Count.CompareTo(b.ActionQueue.Count));
                    int freeCount = 0;
                    foreach (var x in characters)
                    {
                        if(x.ActionQueue.Count == 0)
                        {
                            freeCount++;
                        }
                        // If the first survivor already has work, none is free, and that least
                        // busy one takes the job.
                        if(freeCount <= 0)
                        {
                            x.AddAction(actionType, posInt, pathTarget);
                            return;
                        }
                    }

                    // Picks one of the free survivors at random. Queue counts [0, 0, 3] give
                    // freeCount 2 and index 0 or 1.
                    var randomIndex = Random.Range(0, freeCount);
                    characters[randomIndex].AddAction(actionType, posInt, pathTarget);
                    break;
                // None, Evacuate and any other type fall through and are not assigned.
                case CharacterActionType.Collect:

                    // Every survivor gets the collect job and runs CollectComplete; only the first
                    // to finish collects.
                    foreach (var x in characters)
                    {
                        x.AddAction(actionType, posInt, pathTarget);
                    }
                    break;
            }
        }

        public void LoadCharacter()
        {
            foreach (var x in BagManager.Instance.CharacterItemModels)
            {
                // Survivors in a state below Unlocked are not spawned.
                if (x.Value.State < CharacterState.Unlocked)
                {
                    continue;
                }

                var go = Instantiate(Resources.Load<GameObject>(path + x.Value.PrefabName));

                // The real spawn position is set right after by InitPosition, from a random spawn
                // point.
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.transform.SetParent(transform);

                var entity = go.GetComponent<CharacterEntity>();
                entity.InitPosition(GetRandomBornPoint());
                entity.characterModel = x.Value;
                x.Value.characterEntity = entity; //指定对应的实体
                characters.Add(entity);
            }
        }

        /// <summary>
        /// Returns null for an unknown id. The new survivor is not added to characters;
        /// RegisterCharacter does that.
        /// </summary>
        public CharacterEntity CreateCharacterEntity(string itemID, Vector3 position,bool outDoor = true)
        {
            if(!BagManager.Instance.CharacterItemModels.TryGetValue(itemID, out CharacterItemModel itemModel))
            {
                return null;
            }

            var go = Instantiate(Resources.Load<GameObject>(path + itemModel.PrefabName), position, Quaternion.identity);

            go.transform.localScale = Vector3.one;
            go.transform.SetParent(transform);

            var entity = go.GetComponent<CharacterEntity>();
            entity.characterModel = itemModel;
            itemModel.characterEntity = entity;

            // An outdoor survivor counts as outside and starts in Outside, so MovePath leaves it
            // in place until GoBackBuilding.
            if (outDoor)
            {
                FloorEntityManager.Instance.door.OutPersonNum++;
                entity.SetPathState(PathState.Outside);
            }

            return entity;
        }

        /// <summary>
        /// Adds a survivor once and unlocks its model; a second call for the same survivor does
        /// nothing.
        /// </summary>
        public void RegisterCharacter(CharacterEntity characterEntity)
        {
            if (characters.Contains(characterEntity))
            {
                return;
            }
            characters.Add(characterEntity);
            characterEntity.UnlockCharacter();
        }

        public void UnregisterCharacter(CharacterEntity characterEntity)
        {
            if (!characters.Contains(characterEntity))
            {
                return;
            }
            characters.Remove(characterEntity);
        }

        private Vector3Int GetRandomBornPoint()
        {
            // Vector3Int.zero when there are no spawn points.
            Vector3Int pos = Vector3Int.zero;
            if (bornPoints.Count > 0)
            {
                var bornIndex = Random.Range(0, bornPoints.Count);
                pos = bornPoints[bornIndex];
            }

            return pos;
        }

        public void Evacuate()
        {
            // Each survivor drops its jobs and queues its own walk to the helicopter.
            foreach (var x in characters)
            {
                x.Evacuate();
            }
        }

        public void PrepareEvacuate()
        {
            // Clears the queues only; survivors finish the walk they are on.
            foreach (var x in characters)
            {
                x.RemoveAllAction();
            }
        }

    }
}
