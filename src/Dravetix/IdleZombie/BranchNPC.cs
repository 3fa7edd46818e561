/*
 * Runs one helper's trip out of a building to carry out a branch mission and back. Landed is the
 * entry point: it snaps the helper onto the NavMesh, loads the mission data for the player's
 * current level and round, and sends the NavMeshAgent toward the target. Each Update tries the
 * Collection/Fish, Bag and Save handlers, and only the one matching the mission acts. On arrival
 * that handler starts DelayMove, which performs the mission action and sends the helper back to
 * its landing spot in the Over state. Reaching that spot in Over calls GoBackToBuilding, which
 * pays the reward and fires the caller's end callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Dravetix.LocalServer;
using Dravetix.Data;
using Dravetix.MergeZoo;
using GameUtil;

namespace Dravetix.IdleZombie
{
    public class BranchNPC : MonoBehaviour
    {
        /// <summary>
        /// Plays the attack trigger and performs the walk back into the building in
        /// GoBackToBuilding, whose callback pays the reward.
        /// </summary>
        public CharacterEntity characterEntity;
        public float moveSpeed;
        /// <summary>
        /// DelayMove overwrites this on every run (0.5 for Save, 0.2 for Bag, collectTime
        /// otherwise), so the value set here is never the one waited on.
        /// </summary>
        public float delayTime = 2;
        /// <summary>
        /// Seconds the helper works at a Collection or Fish target, and also the divisor for
        /// TaskProgress, so 2 means progress reaches 1 after two seconds.
        /// </summary>
        public float collectTime = 2;
        public NavMeshAgent autoMove;
        public Animator animator;
        new public Rigidbody rigidbody;
        public GameObject attackTool;
        public GameObject footEffects;

        /// <summary>
        /// Interval in seconds between destination refreshes while chasing a Bag target, counted up
        /// in time.
        /// </summary>
        private float timer = 0.5f;

        /// <summary>
        /// Where the helper landed. DelayMove sends it back here, and for Save missions the
        /// NPCController on the target's parent receives it as stairPos.
        /// </summary>
        private Vector3 originPosition;
        /// <summary>
        /// Target position captured at landing; DelayMove turns to face it even if the target has
        /// moved since.
        /// </summary>
        private Vector3 lookatposition;
        private float time;
        /// <summary>
        /// Target transform. For Bag missions a destroyed target reads as null here, which sends
        /// the helper home.
        /// </summary>
        private Transform targetAim;
        private int index = 0;
        /// <summary>
        /// End callback from the path target, cleared after its single call so a later return trip
        /// can't fire it twice.
        /// </summary>
        private Action outsideEnd;
        /// <summary>
        /// Idle means nothing to do (before landing or while DelayMove waits), Move means heading
        /// to the target, Collect means working at it, and Over means walking back to
        /// originPosition.
        /// </summary>
        enum State
        {
            Idle,
            Move,
            Collect,
            Over,
        }
        private State state;
        /// <summary>
        /// For Save missions this is the list owned by the target's NPCController; each entry must
        /// carry a FollowNPC.
        /// </summary>
        private List<Transform> zombies = new List<Transform>();
        private BranchMissionItemData itemData;

        BranchMission branchMission;

        /// <summary>
        /// Setting this reloads itemData for the player's current level and round, so every Update
        /// handler stays inert until Landed assigns it.
        /// </summary>
        public BranchMission BranchMission
        {
            get
            {
                return branchMission;
            }
            set
            {
                branchMission = value;
                var levelMsg = PlayerCharacter.Instance.PlayerMsg.LevelState;
                var level = levelMsg.Level;
                var round = levelMsg.Round;
                itemData = GameDataSet.Instance.GetBranchMissionData(level, round, branchMission);

            }
        }
        /// <summary>
        /// Seconds spent in the current Collect state; DelayMove resets it when collecting starts.
        /// </summary>
        private float collectTimer = 0f;

        /// <summary>
        /// Model of the target item. Its task type and progress are switched to Collect while the
        /// helper works and restored afterwards.
        /// </summary>
        private CharacterItemModel target;

        void Start()
        {
            state = State.Idle;
        }

        TaskType previousTaskType;

        // Update is called once per frame
        void Update()
        {
            // All four run every frame, but each returns at once unless itemData's mission
            // matches, so the mission picks the single active handler.
            GetMushroom();
            GetBagZombie();
            SaveNPC();
            UpdateCollectProgress();
        }

        /// <summary>
        /// 采集任务阶段性进度（取物品执行采集动作后按 collectTime 计时推进）
        /// </summary>
        private void UpdateCollectProgress()
        {
            if (state != State.Collect || target == null)
            {
                return;
            }
            collectTimer += Time.deltaTime;
            // With collectTime 2, progress is 0.25 after 0.5 s, and the clamp holds it at 1 on
            // frames past the end.
            target.TaskProgress = Mathf.Clamp01(collectTimer / collectTime);
        }

        void GetMushroom()
        {
            if (itemData == null)
                return;
            // Only Collection and Fish missions are driven here.
            if (!(itemData.Mission == BranchMission.Collection || itemData.Mission == BranchMission.Fish))
                return;
            // Idle covers both the time before landing and the wait inside DelayMove, so the
            // arrival check can't start a second coroutine.
            if (state == State.Idle)
                return;
            if (state == State.Collect)
                return;

            float remainingDistance = Mathf.Abs(autoMove.remainingDistance);
            // Arrival counts within 0.3 units, and an exact 0 is treated as not yet moving.
            if (remainingDistance < 0.3 && remainingDistance != 0)
            {
                // Reaching originPosition after the mission ends the trip.
                if (state == State.Over)
                {
                    state = State.Idle;
                    GoBackToBuilding();
                    return;
                }
                // Setting Idle before starting DelayMove stops the following frames from launching
                // it again while the agent stands still.
                state = State.Idle;

                autoMove.isStopped = true;
                StartCoroutine(DelayMove());
            }
        }

        void GetBagZombie()
        {
            if (itemData == null)
                return;
            if (itemData.Mission != BranchMission.Bag)
                return;
            if (state == State.Idle)
                return;
            if (state != State.Over)
            {
                // Unity's null check is true once the target object is destroyed, and the helper
                // then walks home without acting.
                if (!targetAim)
                {
                    AutomaticMove(originPosition);
                    state = State.Over;
                    return;
                }
                else
                {
                    // Re-aims at the target's current position every timer seconds, so a moving
                    // target is followed.
                    time += Time.deltaTime;
                    if (time >= timer)
                    {
                        AutomaticMove(targetAim.position);
                        time = 0;
                    }
                }
            }
            float remainingDistance = Mathf.Abs(autoMove.remainingDistance);
            if (remainingDistance < 0.3 && remainingDistance != 0)
            {
                if (state == State.Over)
                {
                    state = State.Idle;
                    GoBackToBuilding();
                    return;
                }
                state = State.Idle;

                autoMove.isStopped = true;
                StartCoroutine(DelayMove());
            }
        }

        void SaveNPC()
        {
            if (itemData == null)
                return;
            if (itemData.Mission != BranchMission.Save)
                return;
            if (state == State.Idle)
                return;
            float remainingDistance = Mathf.Abs(autoMove.remainingDistance);
            if (remainingDistance < 0.3 && remainingDistance != 0)
            {
                if (state == State.Over)
                {
                    state = State.Idle;
                    GoBackToBuilding();
                    return;
                }
                // Every follower taken from the NPCController dies when the helper reaches the
                // target.
                foreach (var zombie in zombies)
                {
                    zombie.GetComponent<FollowNPC>().Die();
                }
                state = State.Idle;

                autoMove.isStopped = true;
                StartCoroutine(DelayMove());
            }
        }

        public void Landed(IPathTarget pathTarget)
        {
            // Snapping onto the NavMesh first lets the agent enabled below start on the mesh.
            CheckLanded();

            var t = pathTarget.Target;

            // Assigning the property loads itemData, which the switch below reads.
            BranchMission = pathTarget.BranchMission;

            outsideEnd = pathTarget.OnEnd;
            attackTool.SetActive(true);
            targetAim = t;
            // Physics and navigation are turned on for the trip, and GoBackToBuilding turns both
            // off again.
            rigidbody.isKinematic = false;
            autoMove.enabled = true;
            autoMove.speed = moveSpeed;
            originPosition = transform.position;

            lookatposition = t.position;
            target = pathTarget.ItemModel;

            // Every mission walks to the target; Save first wires up the target's NPCController.
            switch (itemData.Mission)
            {
                case BranchMission.Collection:
                    StartMove(t.position);
                    break;
                case BranchMission.Fish:
                    StartMove(t.position);
                    break;
                case BranchMission.Bag:
                    StartMove(t.position);
                    break;
                case BranchMission.Save:
                    // Gives the NPCController the landing point and borrows its zombies list for
                    // SaveNPC.
                    t.transform.parent.GetComponent<NPCController>().stairPos = originPosition;
                    zombies = t.transform.parent.GetComponent<NPCController>().zombies;
                    StartMove(t.position);
                    break;
            }
        }

        void CheckLanded()
        {
            NavMeshHit navMeshHit;
            // Moves the helper to the nearest NavMesh point within 1 unit, using the agent's area
            // mask.
            NavMesh.SamplePosition(transform.position, out navMeshHit, 1.0f, autoMove.areaMask);
            transform.position = navMeshHit.position;
        }

        void GoBackToBuilding()
        {
            attackTool.SetActive(false);
            rigidbody.isKinematic = true;
            autoMove.enabled = false;
            // The callback runs once the entity is back: the reward comes first, then the caller's
            // end action.
            characterEntity.GoBackBuilding(entity =>
            {
                GetReward(entity);
                if (outsideEnd != null)
                {
                    outsideEnd();
                    outsideEnd = null;
                }
            });
        }

        public void StartMove(Vector3 targetPos)
        {
            AutomaticMove(targetPos);
            // State Move arms the arrival checks in the Update handlers.
            state = State.Move;
        }

        IEnumerator DelayMove()
        {
            // Turns toward the target position recorded at landing before acting.
            transform.LookAt(lookatposition);
            if (itemData.Mission == BranchMission.Save)
            {
                // Save plays the attack and waits half a second.
                characterEntity.SetTrigger("Attack");
                delayTime = 0.5f;
                yield return new WaitForSeconds(delayTime);
            }
            else if (itemData.Mission == BranchMission.Bag)
            {
                // Bag waits 0.2 s, then schedules the target's parent object for destruction one
                // second later, if the target still exists.
                delayTime = 0.2f;
                yield return new WaitForSeconds(delayTime);
                if (targetAim)
                {
                    Destroy(targetAim.transform.parent.gameObject, 1f);
                }
            }
            else
            {
                // Collection and Fish mark the item as Collect for collectTime seconds while
                // UpdateCollectProgress fills its progress. Afterwards the previous task type is
                // restored and the target object is destroyed.
                previousTaskType = target.CurTaskType;
                target.CurTaskType = TaskType.Collect;
                target.TaskProgress = 0f;
                collectTimer = 0f;
                state = State.Collect;
                attackTool.SetActive(false);
                animator.SetBool("Work", true);
                footEffects.SetActive(false);
                delayTime = collectTime;
                yield return new WaitForSeconds(delayTime);
                footEffects.SetActive(true);
                attackTool.SetActive(true);
                animator.SetBool("Work", false);
                target.CurTaskType = previousTaskType;
                target = null;
                Destroy(targetAim.gameObject);
                
            }
            // After any mission the agent resumes toward originPosition in Over, where the
            // handler's arrival check calls GoBackToBuilding.
            autoMove.isStopped = false;
            state = State.Over;
            AutomaticMove(originPosition);
        }

        void GetReward(CharacterEntity performer)
        {
            if (itemData == null)
                return;
            // Asks the server for the mission reward using the itemData row loaded at landing,
            // then shows the reward locally.
            ClientService.Instance.ServerService.GetBranchMissionReward(itemData.Round, itemData.Level, itemData.Mission);
            if (itemData.Mission == BranchMission.Bag)
            {
                // Only Bag and Collection send an analytics event.
                Service.AnalyticsManager.Instance.SendEvent(new Service.melravan_game_play
                {
                    name = "kill",
                    charactername = "empty"
                });
            }
            else if (itemData.Mission == BranchMission.Collection)
            {
                Service.AnalyticsManager.Instance.SendEvent(new Service.melravan_game_play
                {
                    name = "mush",
                    charactername = "empty"
                });
            }
            var rewardCount = itemData.RewardCount;
            // Impact missions scale the reward by the floors; other missions pay RewardCount
            // unchanged.
            if (itemData.Impact)
            {
                rewardCount = GetRewardCount(itemData.RewardCount);
            }

            int index = 0;
            // Gold rewards pop as currency and any other type as diamonds, at the helper's
            // position.
            MergeRewardPopManager.Instance.DoRewardPop(itemData.RewardType == CurrencyType.Gold ? ItemType.Currency : ItemType.Diamond,
                rewardCount, performer.transform.position, ref index);
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.PlaySingleAudio(itemData.RewardType == CurrencyType.Gold ? AudioName.GetGold : AudioName.GetDiamond);
            }
        }

        /// <summary>
        /// Each floor that isn't Kong multiplies the scale by its BranchScale and adds its
        /// BranchValue at its level, and the product is truncated. Example: base 10 with floors
        /// (scale 1.2, value 5) and (1.5, 0) gives scale 1.8 and base 15, so 27. With no floors the
        /// base alone comes back.
        /// </summary>
        private int GetRewardCount(float baseValue)
        {
            float scale = 1f;

            foreach (var kv in BagManager.Instance.FloorItemModels)
            {
                var itemModel = kv.Value;
                if (itemModel.FloorType == FloorType.Kong)
                    continue;
                var floorData = itemModel.NestData;
                var level = itemModel.Level;
                scale *= floorData.BranchScale.GetValue(level);
                baseValue += floorData.BranchValue.GetValue(level);
            }
            return (int)(scale * baseValue);
        }

        void AutomaticMove(Vector3 targetPos)
        {
            // Speed is reapplied on every call, so a change to moveSpeed takes effect at the next
            // destination.
            autoMove.speed = moveSpeed;
            autoMove.destination = targetPos;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Touching an Enemy-tagged collider plays the hit sound and the attack, faces the
            // enemy and damages it through IDamagable, which ZombieController implements.
            if (other.CompareTag("Enemy"))
            {
                GameAudioManager.Instance.PlaySingleAudio("Dao");
                characterEntity.SetTrigger("Attack");
                transform.LookAt(other.transform);
                other.transform.GetComponent<IDamagable>().OnDamage();
            }
        }
    }
}
