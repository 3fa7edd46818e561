/*
 * Drives one survivor inside the building. Each frame it wanders when idle, walks its list of path
 * points, and starts the next queued action once it is free. AddAction queues an action, and
 * CheckActionQueue takes the head of the queue and walks to it through SetPath and MovePath. When
 * the last point is reached, DoAction runs the action. The head stays in the queue until
 * ClearCurAction removes it after the work ends or fails. pathState is the shared switch: patrol
 * and queue checks run only in None, walking stops while Outside, and timed work reports progress
 * to characterModel through the Task coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
    public class CharacterEntity : MonoBehaviour
    {
        /// <summary>
        /// Animator parameter names. Speed is set as an integer (0 standing, 1 walking), Stair as a
        /// float for the climb blend, and Work and Knock as bools through SetBool.
        /// </summary>
        private const string Speed = "Speed";
        private const string StairAnim = "Stair";
        private const string HelpAnim = "Help";
        private const string CollectAnim = "Work";
        private const string UpgradeAnim = "Knock";
        private const string Attack = "Attack";
        private const string Happy = "Happy";

        /// <summary>
        /// Arrival radius in world units for a path point. The final point of a path adds
        /// reachOffset, so a path ending on a blocked cell stops within 0.01 + 0.4 = 0.41 of it.
        /// </summary>
        private const float normalDic = 0.01f; //0.01f
        private const float blockDic = 0.4f; //0.4f

        /// <summary>
        /// Its height is compared with a stair point's height to choose the up or down stair blend.
        /// </summary>
        public Transform root;
        public Vector3 uiOffset;

        /// <summary>
        /// 移动速度
        /// </summary>
        public float moveSpeed = 1.0f;
        /// <summary>
        /// 转向速度
        /// </summary>
        public float rotateSpeed = 2.0f;

        /// <summary>
        /// 角色动画
        /// </summary>
        public Animator animator;

        [Header("Effects")]
        public GameObject moveEffect;

        [Header("Tool")]
        public GameObject attackTool;
        public GameObject workTool;

        // 移动路径的缓存列表
        private Queue<CharacterAction> actionQueue = new Queue<CharacterAction>();

        /// <summary>
        /// Points still to walk, in order. Index 0 is the current target and is removed on arrival.
        /// Every entry is a copy made by SetPath.
        /// </summary>
        private List<PathPosInfo> pathInfos = new List<PathPosInfo>();

        /// <summary>
        /// None: idle, free to patrol or start the next action. DoAction: walking to or working on
        /// curAction. Outside: MovePath does nothing. OnDoorPath: walking back in through the door.
        /// </summary>
        public PathState pathState = PathState.None;
        /// <summary>
        /// The action being worked on; it is the queue head itself, still in the queue, not a
        /// dequeued item.
        /// </summary>
        public CharacterAction curAction = null;

        public Queue<CharacterAction> ActionQueue
        {
            get { return actionQueue; }
        }
        
        /// <summary>
        /// Idle time counted by AutoPatrol; a new random walk is tried after 2 seconds.
        /// </summary>
        private float timer = 0.0f;
        private Quaternion tempRotation;
        /// <summary>
        /// The path cell the survivor counts as standing on. Every FindPath starts here, and it is
        /// updated each time a point is reached.
        /// </summary>
        private PathPosInfo posInfo;
        /// <summary>
        /// Set only when a path ends on a blocked cell, so that on arrival posInfo becomes the cell
        /// before it.
        /// </summary>
        private PathPosInfo lastPosInfo;

        private Vector3Int targetPosInt;
        private bool lastPathBlock = false;

        /// <summary>
        /// The last trigger and the last bool set, kept so the next call can reset or clear them.
        /// </summary>
        private string animTrigger;
        private string animBool;
        private Vector3 forward;
        private float reachDictance;
        /// <summary>
        /// Extra arrival radius for the final point of the current path, chosen in SetPath.
        /// </summary>
        private float reachOffset;

        private BranchNPC branchNpc;

        /// <summary>
        /// Run once when the current path ends, in place of the usual action handling, then
        /// cleared.
        /// </summary>
        private System.Action pathEndCallback;
        
        /// <summary>
        /// Set when the survivor is spawned; carries the task type, icon and progress that the
        /// survivor reports.
        /// </summary>
        internal CharacterItemModel characterModel;

        void Awake()
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }

            branchNpc = GetComponentInChildren<BranchNPC>();
        }

        /// <summary>
        /// Patrol walks keep pathState at None, so CheckActionQueue can still start a queued action
        /// later in the same frame; SetPath then drops the rest of the patrol path.
        /// </summary>
        void Update()
        {
            AutoPatrol();

            MovePath();

            CheckActionQueue();
        }

        /// <summary>
        /// 如果没有接到任务，随机漫步
        /// </summary>
        private void AutoPatrol()
        {
            // Patrol only when nothing is queued and the survivor is not on a task, door or
            // outside walk.
            if (actionQueue.Count > 0 || pathState != PathState.None)
            {
                return;
            }

            // The timer runs only while no path is being walked and is reset whenever one is.
            if (pathInfos.Count == 0)
            {
                timer += Time.deltaTime;
                if (timer > 2.0f)
                {
                    targetPosInt = FloorEntityManager.Instance.FindPathRandomPos();
                    // If FindPath gives null, nothing is set and another random walk is tried 2
                    // seconds later.
                    var path = FloorEntityManager.Instance.FindPath(posInfo.posInt, targetPosInt);

                    if (path != null)
                    {
                        SetPath(path);
                    }

                    timer = 0.0f;
                }
            }
            else
            {
                timer = 0.0f;
            }
        }

        private void MovePath()
        {
            if (pathInfos.Count == 0 || pathState == PathState.Outside)
            { 
                return;
            }

            // Reset every frame; only the final point gets the larger radius.
            reachDictance = normalDic;

            // With a blocked end, the point before it is remembered. For a path [A, B] with B
            // blocked, lastPosInfo is A, so after reaching B posInfo becomes A, the walkable cell
            // the next FindPath starts from.
            if (lastPathBlock && pathInfos.Count == 2)
            {
                lastPosInfo = pathInfos[0];
            }

            if (pathInfos.Count == 1)
            {
                reachDictance = normalDic + reachOffset; 
            }

            // Arrival is tested only for stair points or for ground points at the same floor
            // height (y) as the current cell. Other ground points are walked towards without the
            // test.
            if ((!pathInfos[0].onStair && posInfo.posInt.y == pathInfos[0].posInt.y) || pathInfos[0].onStair)
            {
                if (Vector3.Distance(transform.position, pathInfos[0].pos) < reachDictance)
                {
                    // Passing a flagged door point opens the door and restarts its close timer.
                    if (pathInfos[0].doorCheckOpen)
                    {
                        FloorEntityManager.Instance.door.OpenDelayClose();
                    }

                    posInfo = pathInfos[0];
                    pathInfos.RemoveAt(0);

                    // At the path end the order is: callback first, else start curAction, else
                    // become idle.
                    if (pathInfos.Count == 0)
                    {
                        if (lastPosInfo != null)
                        {
                            posInfo = lastPosInfo;
                            lastPosInfo = null;
                        }

                        SetSpeed(0, false);

                        // A door or helicopter callback replaces the action handling. curAction
                        // stays set, and the callback decides what follows.
                        if (pathEndCallback != null)
                        {
                            pathEndCallback();
                            pathEndCallback = null;
                        }
                        else if (curAction != null)
                        {
                            // Work starts only after a DoAction walk. First the survivor turns, on
                            // the horizontal plane, to face the action cell.
                            if (pathState == PathState.DoAction)
                            {
                                if (FloorEntityManager.Instance.GetPathPos(curAction.posInt, out Vector3 curActionPos))
                                {
                                    forward = curActionPos - transform.position;
                                    forward.y = 0.0f;
                                    if (forward != Vector3.zero)
                                    {
                                        // LookRotation is skipped for a zero vector, so the
                                        // previous tempRotation is reused.
                                        tempRotation = Quaternion.LookRotation(forward);
                                    }
                                    transform.localRotation = tempRotation;
                                }

                                DoAction(curAction);
                            }
                        }
                        else
                        {
                            // A patrol walk without an action ends here and the survivor is idle.
                            SetPathState(PathState.None);
                        }
                    }
                    return;
                }
            }

            if (pathInfos[0].onStair)
            {
                //是楼梯的时候，向左或向右移动方式
                SetSpeed(1, false);
                // 0 when the target is above the root (climbing up), 1 otherwise. Ground walking
                // uses 0.5.
                SetFloat(StairAnim, root.position.y < pathInfos[0].pos.y ? 0 : 1);

                // Only the yaw of the stair point is kept, so the survivor stays upright on the
                // stairs.
                Vector3 euler = pathInfos[0].rotEuler;
                euler.x = 0.0f;
                euler.z = 0.0f;
                tempRotation = Quaternion.Euler(euler);
                // Eases toward the stair heading each frame; with rotateSpeed 2 and a 0.016 s
                // frame the blend factor is 0.032.
                transform.localRotation = Quaternion.Lerp(transform.localRotation, tempRotation, rotateSpeed * Time.deltaTime);
            }
            else
            {
                //是正常地面的时候则往前走
                SetSpeed(1,true);
                SetFloat(StairAnim, 0.5f);

                // The height difference is dropped so turning only changes the yaw.
                forward = pathInfos[0].pos - transform.position;
                forward.y = 0.0f;
                if (forward != Vector3.zero)
                {
                    tempRotation = Quaternion.LookRotation(forward);
                }
                transform.localRotation = Quaternion.Lerp(transform.localRotation, tempRotation, rotateSpeed * Time.deltaTime);
            }
            // Moves at most moveSpeed * deltaTime toward the point and never past it, so the point
            // is always reached within the arrival radius.
            transform.position = Vector3.MoveTowards(transform.position, pathInfos[0].pos, moveSpeed * Time.deltaTime);
        }

        /// <summary>
        /// 检查人物状态和队列
        /// </summary>
        private void CheckActionQueue()
        {
            // New actions start only while idle; a running task or walk blocks them.
            if (pathState != PathState.None)
            {
                return;
            }

            if (curAction == null && actionQueue.Count == 0)
            {
                // Nothing queued or running: the model's task type is set back to None.
                if (characterModel != null && characterModel.CurTaskType != TaskType.None)
                {
                    characterModel.CurTaskType = TaskType.None;
                }
                return;
            }
            else if (curAction != null)
            {
                return;
            }
            else if (curAction == actionQueue.Peek())
            {
                return;
            }

            //处理新的队列任务
            curAction = actionQueue.Peek();
            // The head is only peeked and stays queued. If the path is empty, ClearCurAction drops
            // the action and the next head is tried on a later frame.
            if (SetPath(FloorEntityManager.Instance.FindPath(posInfo.posInt, curAction.posInt), curAction.actionType))
            {
                SetPathState(PathState.DoAction);
            }
            else 
            {
                ClearCurAction();
                return;
            }

            // Without a model the action still runs, but no task type, icon or progress is set.
            if (characterModel == null)
            {
                return;
            }

            characterModel.CurTaskType = GetActionTaskType(curAction.actionType);
            if (curAction.actionType == CharacterActionType.Collect)
            {
                // Collect jobs get a default icon, which the target's own reward icon replaces
                // when it has one.
                characterModel.TaskIconName = "ICON_ZJM_MuCai";
            }

            if (curAction.target != null && !string.IsNullOrEmpty(curAction.target.RewardIcon))
            {
                characterModel.TaskIconName = curAction.target.RewardIcon;
            }

            // Progress starts at zero; the Task coroutine fills it once work begins.
            characterModel.TaskProgress = 0.0f;
        }

        public void SetPathState(PathState state)
        {
            pathState = state;
        }

        public void InitPosition(Vector3Int pos)
        {
            // If the cell has no path position, neither the transform nor posInfo changes.
            if (FloorEntityManager.Instance.GetPathPos(pos, out Vector3 pathPos))
            {
                transform.position = pathPos;
                posInfo = new PathPosInfo() { posInt = pos, pos = pathPos };
            }
        }

        /// <summary>
        /// 设置移动路径
        /// </summary>
        /// <param name="infos">移动路径列表</param>
        /// <param name="actionType">任务类型</param>
        public bool SetPath(List<PathPosInfo> infos, CharacterActionType actionType = CharacterActionType.None)
        {
            // An empty path is refused and the current path stays as it was.
            if (infos.Count == 0)
            {
                return false;
            }

            // During a move on a staircase, stair points at the front are kept so the survivor does
            // not leave it halfway. The rest is dropped, and the current cell is put back as a ground
            // point before the new route.
            if (pathInfos.Count > 0)
            { 
                //获取可用的路径
                int count = 0;
                // The loop runs only while the current cell is on a stair. Example: points [stair,
                // stair, ground, ground] give count 2, and the two ground points are removed. Off
                // a stair, count stays 0 and the whole old path is removed.
                for (int i = 0; i < pathInfos.Count && posInfo.onStair; i++)
                {
                    if (!pathInfos[i].onStair)
                        break;

                    count++;
                }
                pathInfos.RemoveRange(count, pathInfos.Count - count);

                if (posInfo.onStair)
                {
                    FloorEntityManager.Instance.GetPathPos(posInfo.posInt, out posInfo.pos);
                    posInfo.onStair = false;
                }
                pathInfos.Add(posInfo);
            }

            // Each point is copied, so later edits such as posInfo.onStair = false never reach the
            // caller's list, for example the door routes shared by all survivors.
            foreach (var x in infos)
            {
                pathInfos.Add(new PathPosInfo { posInt = x.posInt, pos = x.pos, onStair = x.onStair, rotEuler = x.rotEuler, doorCheckOpen = x.doorCheckOpen});
            }

            // A blocked final cell always gets the larger radius. Otherwise Upgrade and Collect
            // stop short of the cell and None walks onto it. Other action types keep the previous
            // reachOffset.
            if (FloorEntityManager.Instance.BlockPosList.Contains(pathInfos[pathInfos.Count - 1].posInt))
            {
                lastPathBlock = true;
                reachOffset = blockDic;
            }
            else
            {
                lastPathBlock = false;

                switch (actionType)
                {
                    case CharacterActionType.None:
                        reachOffset = 0.0f;
                        break;
                    case CharacterActionType.UpgradeFloor:
                        reachOffset = blockDic;
                        break;
                    case CharacterActionType.Collect:
                        reachOffset = blockDic;
                        break;
                }
            }   

            return true;
        }

        /// <summary>
        /// 添加角色任务
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="posInt"></param>
        /// <param name="target"></param>
        public void AddAction(CharacterActionType actionType, Vector3Int posInt, IPathTarget target)
        {
            CharacterAction action = new CharacterAction
            {
                actionType = actionType,
                posInt = posInt,
                target = target
            };

            // The action only waits here; CheckActionQueue starts it when the survivor is idle.
            actionQueue.Enqueue(action);
        }

        /// <summary>
        /// Called when the walk to curAction ends. pathState stays DoAction through the work or the
        /// follow-up walk, so no other action starts meanwhile.
        /// </summary>
        private void DoAction(CharacterAction action)
        {
            switch (action.actionType)
            {
                case CharacterActionType.UpgradeFloor:
                    // The floor item is looked up again on arrival, because it may be gone by
                    // then.
                    var itemModel = BagManager.Instance.GetFloorEntity(action.posInt);
                    // When the floor item is gone, the action is dropped and the survivor is idle.
                    if (itemModel == null)
                    {
                        SetPathState(PathState.None);
                        ClearCurAction();
                        break;
                    }

                    SetBool(UpgradeAnim, true);
                    if (workTool)
                    {
                        workTool.SetActive(true);
                    }
                    // Links this survivor to the floor item while it upgrades; UpgradeComplete
                    // removes the link.
                    itemModel.SetCharacterModel(characterModel);
                    // Completion runs after UpgradeTime seconds, through the Task coroutine.
                    StartCoroutine(Task(() => 
                    {
                        UpgradeComplete(itemModel);
                    }, itemModel.UpgradeTime));
                    break;
                case CharacterActionType.Collect:
                    var collectItem = BagManager.Instance.GetFloorEntity(action.posInt);
                    if (collectItem == null)
                    {
                        SetPathState(PathState.None);
                        ClearCurAction();
                        break;
                    }

                    SetBool(CollectAnim, true);
                    StartCoroutine(Task(() =>
                    {
                        CollectComplete(collectItem);
                    }, collectItem.SpendTime));
                    break;
                case CharacterActionType.HelpSomeone:
                case CharacterActionType.GetMushRoomReward:
                case CharacterActionType.GetBagZombieReward:
                    // These three jobs leave the building. The survivor walks the door's outward
                    // route, and OutBuildingAction runs when it ends.
                    if(!SetPath(FloorEntityManager.Instance.door.OutPaths))
                    {
                        SetPathState(PathState.None);
                        ClearCurAction();
                        break;
                    }

                    pathEndCallback = () =>
                    {
                        OutBuildingAction(action.target);
                    };

                    // Counts this survivor as outside.
                    FloorEntityManager.Instance.door.GoOut(this);

                    break;
                case CharacterActionType.Evacuate:
                    // The survivor walks the helicopter route; EvacuateCompleted runs when it
                    // ends.
                    if (!SetPath(HelicopterController_Anim.Instance.CharacterPaths))
                    {
                        SetPathState(PathState.None);
                        ClearCurAction();
                        break;
                    }

                    pathEndCallback = () =>
                    {
                        EvacuateCompleted();
                    };
                    break;
            }
        }

        /// <summary>
        /// Waits time seconds and updates progress each frame; for time 4 after 1 second, progress
        /// is 0.25. With time 0 or less, the loop is skipped and the action runs at once.
        /// characterModel must be set.
        /// </summary>
        private IEnumerator Task(System.Action action, float time)
        {
            float timer = 0.0f;
            while (timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                characterModel.TaskProgress = Mathf.Clamp01(timer / time);
            }

            action();
            characterModel.TaskProgress = 0.0f;

            // The finished action has already been removed by its completion method, so an empty
            // queue means the survivor is now idle.
            if (actionQueue.Count == 0)
            {
                characterModel.CurTaskType = TaskType.None;
            }

            yield return null;
        }

        private void ClearCurAction()
        {
            // The queue is dequeued only when its head is curAction. After RemoveAllAction has
            // emptied the queue, nothing else is removed.
            if (actionQueue.Count > 0 && actionQueue.Peek() == curAction)
            {
                actionQueue.Dequeue();
            }
            curAction = null;
        }

        private void UpgradeComplete(FloorItemModel itemModel)
        {
            // Unlinks the survivor, completes the upgrade, puts the tool away and frees the
            // survivor for the next action.
            itemModel.SetCharacterModel(null);
            itemModel.CompleteUpgrade();
            SetBool(UpgradeAnim, false);
            if (workTool)
            {
                workTool.SetActive(false);
            }
            SetPathState(PathState.None);
            ClearCurAction();
        }

        private void CollectComplete(FloorItemModel itemModel)
        {
            // Only the first survivor to finish finds the floor still to collect. The server is
            // told about the collection before the local entity is completed and the reward
            // pop-up is shown.
            bool collect = itemModel.NestMessage.CanCollect;
            if (collect)
            {
                ClientService.Instance.ServerService.CollectFloor(itemModel.InstanceID);
                // A survivor finishing in the same frame, before the server's answer, finds it taken.
                itemModel.NestMessage.CanCollect = false;
            }
            // Every survivor that finishes runs the local completion and stops working, whether or
            // not it was the one that collected.
            itemModel.floorEntity.Complete();
            SetBool(CollectAnim, false);

            SetPathState(PathState.None);

            if (collect)
            {
                // remain is passed by reference to the reward pop-up and is not read here.
                int remain = 0;
                MergeZoo.MergeRewardPopManager.Instance.DoRewardPop(Dravetix.Data.ItemType.Currency,
                                                            itemModel.AttributeIncome, transform.position, ref remain);
                if (GameAudioManager.Instance)
                {
                    GameAudioManager.Instance.PlaySingleAudio(AudioName.GetGold);
                }
            }

            // A pending tutorial step runs once, after the first collect finished by any survivor.
            if (CharacterEntityController.Instance.collectTutorial != null)
            {
                CharacterEntityController.Instance.collectTutorial();
                CharacterEntityController.Instance.collectTutorial = null;
            }

            ClearCurAction();
        }

        /// <summary>
        /// Only a survivor in Outside is sent back. It walks the door's inward route, which ends on
        /// the door floor cell, and MovePath moves it again once the state is OnDoorPath.
        /// </summary>
        public void GoBackBuilding(System.Action<CharacterEntity> action = null)
        {
            if (pathState != PathState.Outside)
            {
                return;
            }

            if (pathState == PathState.OnDoorPath)
            {
                return;
            }

            SetPath(FloorEntityManager.Instance.door.InPaths);

            // At the end of the walk: drop the action, tell the caller, take one off the door's
            // outside count, then become idle.
            pathEndCallback = () =>
            {
                ClearCurAction();
                action?.Invoke(this);

                FloorEntityManager.Instance.door.GoIn(this);
                SetPathState(PathState.None);
            };

            SetPathState(PathState.OnDoorPath);
        }

        public void OutBuildingAction(IPathTarget target)
        {
            // Sets the flat walking pose and move effect before control passes to branchNpc.
            SetFloat(StairAnim, 0.5f);
            SetSpeed(1, true);

            // The target is given this survivor's model before Landed; if Landed throws, the
            // survivor, already Outside, is sent back.
            target.ItemModel = characterModel;
            SetPathState(PathState.Outside);
            try
            {
                branchNpc.Landed(target);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
                GoBackBuilding();
            }
        }

        /// <summary>
        /// 激活人物
        /// </summary>
        public void UnlockCharacter()
        {
            // With no model, nothing is unlocked.
            if (characterModel == null)
            {
                return;
            }

            characterModel.UnlockCharacter();
        }

        /// <summary>
        /// Maps an action to the task type shown for it; Evacuate and any unlisted type map to
        /// None.
        /// </summary>
        public TaskType GetActionTaskType(CharacterActionType actionType)
        {
            switch (actionType)
            {
                case CharacterActionType.None:
                    return TaskType.None;
                case CharacterActionType.UpgradeFloor:
                    return TaskType.Build;
                case CharacterActionType.Collect:
                    return TaskType.Collect;
                case CharacterActionType.HelpSomeone:
                    return TaskType.HelpSB;
                case CharacterActionType.GetMushRoomReward:
                    return TaskType.MushRoom;
                case CharacterActionType.GetBagZombieReward:
                    return TaskType.BagZombie;
            }
            return TaskType.None;
        }

        /// <summary>
        /// Resets the previous trigger first, so one the animator has not used yet cannot fire
        /// later.
        /// </summary>
        public void SetTrigger(string param)
        {
            if (!string.IsNullOrEmpty(animTrigger))
            {
                animator.ResetTrigger(animTrigger);
            }
            animator.SetTrigger(param);
            animTrigger = param;
        }

        /// <summary>
        /// Keeps one bool active at a time. Switching to a new parameter sets the previous one
        /// false, so Work true followed by Knock true leaves Work false.
        /// </summary>
        public void SetBool(string param, bool trigger)
        {
            if (!string.Equals(animBool, param))
            {
                if (!string.IsNullOrEmpty(animBool))
                {
                    animator.SetBool(animBool, false);
                }

                animBool = param;
            }
            animator.SetBool(param, trigger);
        }

        public void SetSpeed(int value, bool showEffect)
        {
            // 1 plays the walk animation and 0 the idle one; the move effect is shown only when
            // showEffect is true.
            animator.SetInteger(Speed, value);
            if (moveEffect != null)
            {
                moveEffect.SetActive(showEffect);
            }
        }

        public void SetFloat(string param, float value)
        {
            animator.SetFloat(param, value);
        }

        /// <summary>
        /// Drops every queued action and queues a single Evacuate to the helicopter's floor cell.
        /// It starts when CheckActionQueue next finds the survivor idle.
        /// </summary>
        public void Evacuate()
        {
            RemoveAllAction();
            AddAction(CharacterActionType.Evacuate, HelicopterController_Anim.Instance.fearFloor.posInt, null);
        }

        /// <summary>
        /// Runs at the end of the helicopter route: hides the survivor, reports it, and moves it
        /// under the helicopter model.
        /// </summary>
        private void EvacuateCompleted()
        {
            ClearCurAction();
            gameObject.SetActive(false);
            HelicopterController_Anim.Instance.EvacuateSuccess(this);
            transform.SetParent(HelicopterController_Anim.Instance.model);
        }

        /// <summary>
        /// Clears only the queue and curAction; pathState and any walk in progress are left as they
        /// are.
        /// </summary>
        public void RemoveAllAction()
        {
            actionQueue.Clear();
            curAction = null;
        }
    }
}
