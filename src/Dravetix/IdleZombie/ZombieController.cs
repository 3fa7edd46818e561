/*
 * Drives one zombie through a hierarchical state machine built in Start and ticked each Update.
 * IdleState picks a plan by zombieKinds: Stupid and Crazy zombies walk to the nearest wall point
 * and stand, Standing zombies idle facing centerPosition, and the others patrol random points
 * around centerPosition with StandState pauses between legs. Patrol, MoveBack and Stand switch to
 * AttackState when AttackCheack finds an outside character ahead and in reach. OnDamage leads to
 * DeadState, which pays the reward, plays the death and destroys the object after duraction
 * seconds; OnDestroy then returns it to its CreateEnemy owner. JugeTime periodically rerolls
 * goToDie, which sets how near the center patrol targets fall.
 */
using Dravetix.Data;
using Dravetix.LocalServer;
using Dravetix.MergeZoo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Dravetix.Service;
using GameUtil;

namespace Dravetix.IdleZombie
{
    public class ZombieController : MonoBehaviour, IDamagable
    {
        public CreateEnemy.ZombieConfig zombieConfig;

        public bool alwaysStand=false;

        /// <summary>
        /// Animator parameter ids, hashed once for all instances.
        /// </summary>
        public static readonly int SpeedHashTag = Animator.StringToHash("Speed");
        public static readonly int AttackHashTag = Animator.StringToHash("Attack");
        public static readonly int DieHashTag = Animator.StringToHash("Die");
        public static readonly int IdleAttackHashTag = Animator.StringToHash("IdleAttack");
        public static readonly int SelectedHashTag = Animator.StringToHash("Selected");
        /// <summary>
        /// Animation indices passed to EcsAnimator.ChangeAnimation when useECS is set; the Animator
        /// parameters above are used otherwise.
        /// </summary>
        public static readonly int ECS_Idle = 0;
        public static readonly int ECS_Walk = 1;
        public static readonly int ECS_WalkAttack = 2;
        public static readonly int ECS_IdleAttack = 3;
        public static readonly int ECS_Die = 4;
        [Header("Die Settings")]
        public int jugePoint = 0;
        /// <summary>
        /// Seconds DeadState waits before destroying the object; OnClickMethod raises it to 1000.
        /// </summary>
        public float duraction = 2f;
        /// <summary>
        /// Reach for AttackCheack. Start squares it (3 becomes 9) so it can be compared with
        /// squared distances.
        /// </summary>
        private float attackDis = 3f;
        [Header("Navigation Settings")]
        public Vector3 centerPosition;
        public int standingTime;
        /// <summary>
        /// With goToDie set, the patrol distance from centerPosition is drawn between houseRadius
        /// and attackRadius; otherwise it is drawn between attackRadius and screenRadius.
        /// PatrolState also springs back once the zombie is inside attackRadius.
        /// </summary>
        public int attackRadius;
        public int screenRadius;
        /// <summary>
        /// Length of the step SpringBackTarget takes from the current position.
        /// </summary>
        public int selfRadius;
        /// <summary>
        /// AttackCheack ignores characters within this distance of centerPosition; Start squares it
        /// into housedis.
        /// </summary>
        public float houseRadius;
        /// <summary>
        /// Seconds between JugeTime calls. Start schedules them, and death or turning crazy cancels
        /// them.
        /// </summary>
        public int repeatJugeTime = 30;
        public bool enableDebug;
        /// <summary>
        /// One-shot flag consumed by DecideAttack.
        /// </summary>
        public bool enableAttack = false;
        public GameObject exclamationPoint;
        public Animator animator;
        public bool useECS = false;
        [Header("SpecialEffect Settings")]
        public GameObject specialEffect;
        public GameObject hitSpecialeffects;
        /// <summary>
        /// The states branch on this field, while Start disables the agent based on
        /// zombieConfig.type.
        /// </summary>
        public ZombieKinds zombieKinds;

        /// <summary>
        /// PatrolState sets this when a zombie without goToDie drifts inside attackRadius. The next
        /// StandState decision then steps outward through MoveBackState and clears it.
        /// </summary>
        private bool isSpringBack = false;
        private float housedis = 0;
        private UnityEngine.AI.NavMeshAgent agent;
        /// <summary>
        /// When true, patrol targets fall nearer the center and PatrolState no longer springs back.
        /// JugeTime rerolls it, and spotting a character sets it.
        /// </summary>
        private bool goToDie = false;
        private Vector3 target;
        private Vector3 targetPosition;
        /// <summary>
        /// CreateEnemy that spawned this zombie, set through SetOwner.
        /// </summary>
        private CreateEnemy owner;
        private bool isInit = false;
        private new Collider collider;
        private bool effectOpen;
        /// <summary>
        /// Reward row for the Zombie mission at the current level and round, used by Prop.
        /// </summary>
        private BranchMissionItemData itemData;
        private BranchMission mission;
        private EcsAnimator ecsAnimator;
        private HierarchicalStateMachine hsm;

        private void Start()
        {
            mission = BranchMission.Zombie;
            // Squaring once here lets later checks skip square roots, so Start must run before
            // AttackCheack.
            attackDis = attackDis * attackDis;
            housedis = houseRadius * houseRadius;
            agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

            // Standing zombies start without navigation, and BecomeCrazyzombie re-enables it.
            if (zombieConfig.type == ZombieKinds.StandingZombie)
            {
                agent.enabled = false;
            }
            collider = GetComponent<Collider>();
            ecsAnimator = GetComponent<EcsAnimator>();
            // The first call happens at once, then every repeatJugeTime seconds.
            InvokeRepeating("JugeTime", 0f, repeatJugeTime);

            hsm = new HierarchicalStateMachine(enableDebug, gameObject);
            // States are registered by class name, matching the nameof strings passed to
            // ChangeState.
            List<IState> states = new List<IState> {
             new IdleState(this, hsm),new AttackState(this, hsm),
             new PatrolState(this, hsm),new StandState(this,hsm),new MoveBackState(this,hsm),
             new DeadState(this,hsm),new AwalysStand(this,hsm)
        };
            hsm.Init(states, "IdleState");

            InitData();
        }
        private void Update()
        {
            hsm.Update();
        }

        private void OnEnable()
        {
            // Re-applies the idle attack pose whenever the object is enabled.
            if (zombieKinds == ZombieKinds.StandingZombie)
            {
                animator.SetBool(IdleAttackHashTag, true);
            }
        }

        class IdleState : State<ZombieController>
        {
            private bool stop = false;
            public IdleState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            public override void OnExit()
            {
                // A non-ECS standing zombie drops its idle attack pose when it leaves IdleState.
                if (owner.zombieKinds == ZombieKinds.StandingZombie)
                {
                    if (!owner.useECS)
                    {
                        owner.animator.SetBool(IdleAttackHashTag, false);
                    }
                }
            }

            public override void OnUpdate()
            {
                // Standing zombies set this and then stay here until they turn crazy, since they
                // never leave IdleState on their own.
                if (stop && owner.zombieKinds == ZombieKinds.StandingZombie)
                    return;
                // alwaysStand sends the zombie to AwalysStand, toward whatever targetPosition
                // currently holds.
                if (owner.alwaysStand)
                {
                    hsm.ChangeState(nameof(AwalysStand));
                    return;
                }
                bool ret = false;
                Vector3 pos;
                // After BecomeCrazyzombie the kind is Crazy, so the early return above no longer
                // applies and the zombie heads for a wall.
                switch (owner.zombieKinds)
                {
                    case ZombieKinds.StupidZombie:
                        ret = owner.MoveToWall(out pos);
                        break;
                    // Standing zombies face the center, take the idle attack pose and stop
                    // evaluating.
                    case ZombieKinds.StandingZombie:
                        if (owner.useECS)
                        {
                            owner.ecsAnimator.ChangeAnimation(ECS_IdleAttack, true);
                        }
                        else
                        {
                            owner.animator.SetBool(IdleAttackHashTag, true);
                        }
                        owner.transform.LookAt(owner.centerPosition);
                        stop = true;
                        return;
                    case ZombieKinds.CrazyZombie:
                        ret = owner.MoveToWall(out pos);
                        break;
                    // Kinds without their own case patrol to a random point.
                    default:
                        ret = owner.FindTargetPosition(out pos);
                        break;
                }

                if (ret)
                {
                    owner.targetPosition = pos;

                    // Wall-bound kinds walk to the chosen wall point and hold there; other kinds
                    // start a patrol leg.
                    if (owner.zombieKinds == ZombieKinds.StupidZombie
                        || owner.zombieKinds == ZombieKinds.CrazyZombie)
                    {
                        hsm.ChangeState(nameof(AwalysStand));
                    }
                    else
                    {
                        hsm.ChangeState(nameof(PatrolState));
                    }
                }
                else
                {
                    hsm.ChangeState(nameof(StandState));
                }
            }
        }

        class AttackState : State<ZombieController>
        {
            public AttackState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            /// <summary>
            /// Shows the alert marker and the walking attack animation.
            /// </summary>
            public override void OnEnter()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_WalkAttack, true);
                }
                else
                {
                    owner.animator.SetBool(AttackHashTag, true);
                }
                owner.exclamationPoint.SetActive(true);
            }

            public override void OnUpdate()
            {
                // While a target stays in reach, the agent re-aims at its current position every
                // frame. Once none is found, the zombie pauses in StandState.
                if (owner.AttackCheack(out var targetTransform))
                {
                    owner.agent.speed = owner.zombieConfig.moveSpeed;
                    owner.agent.destination = targetTransform.position;
                    owner.goToDie = true;
                }
                else
                {
                    hsm.ChangeState(nameof(StandState));
                }
            }

            /// <summary>
            /// Returns to the plain walk animation.
            /// </summary>
            public override void OnExit()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Walk, true);
                }
                else
                {
                    owner.animator.SetBool(AttackHashTag, false);
                }
            }
        }

        class PatrolState : State<ZombieController>
        {
            float sqrAttackRadius;
            public PatrolState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            public override void OnEnter()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Walk, true);
                }
                else
                {
                    owner.animator.SetInteger(SpeedHashTag, 1);
                }
                owner.agent.speed = owner.zombieConfig.moveSpeed;
                owner.agent.destination = owner.targetPosition;
                // Cached squared radius for the spring-back check. Example: attackRadius 5 gives
                // 25, so a zombie 4 units from the center (16) springs back.
                sqrAttackRadius = owner.attackRadius * owner.attackRadius;
            }

            public override void OnUpdate()
            {
                // An attack target always wins over the patrol checks below.
                if (owner.AttackCheack(out _))
                {
                    owner.goToDie = true;
                    hsm.ChangeState(nameof(AttackState));
                }
                else
                {
                    // Only zombies without goToDie are pushed back out of the attack radius.
                    if(!owner.goToDie)
                    {
                        float currentLength = (owner.transform.position - owner.centerPosition).sqrMagnitude;
                        if (currentLength <= sqrAttackRadius)
                        {
                            owner.isSpringBack = true;
                            hsm.ChangeState(nameof(StandState));
                        }
                    }

                    // remainingDistance reads 0 until the path is computed.
                    if (!owner.agent.pathPending && Mathf.Abs(owner.agent.remainingDistance)<0.1)
                    {
                        // Arriving within 0.1 units of the target ends the leg with a pause.
                        hsm.ChangeState(nameof(StandState));
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Walks to the spring-back target like a patrol leg, without the radius check that could
        /// send it back again.
        /// </summary>
        class MoveBackState : State<ZombieController>
        {
            public MoveBackState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            public override void OnEnter()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Walk, true);
                }
                else
                {
                    owner.animator.SetInteger(SpeedHashTag, 1);
                }
                owner.agent.speed = owner.zombieConfig.moveSpeed;
                owner.agent.destination = owner.targetPosition;
            }

            public override void OnUpdate()
            {
                if (owner.AttackCheack(out _))
                {
                    owner.goToDie = true;
                    hsm.ChangeState(nameof(AttackState));
                }
                else
                {
                    if (!owner.agent.pathPending && Mathf.Abs(owner.agent.remainingDistance) < 0.1)
                    {
                        hsm.ChangeState(nameof(StandState));
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        class StandState : State<ZombieController>
        {
            Timer timer;
            public StandState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
                timer = new Timer(1f, false);
            }

            public override void OnEnter()
            {
                // OnEnter zeroes Duration before Reset, replacing the 1-second value from the
                // constructor.
                timer.Duration = 0f;
                timer.Reset();
            }

            public override void OnUpdate()
            {
                if (owner.AttackCheack(out _))
                {
                    // The agent is released before chasing.
                    owner.agent.isStopped = false;
                    hsm.ChangeState(nameof(AttackState));
                }
                else
                {
                    timer.Update();
                    if (timer.IsEnd)
                    {
                        bool ret = false;
                        Vector3 pos;
                        // With the spring-back flag set, the zombie steps outward from where it
                        // stands; otherwise it rolls a new patrol point around the center.
                        if (owner.isSpringBack)
                        {
                            ret = owner.SpringBackTarget(out pos);
                        }
                        else
                        {
                            ret = owner.FindTargetPosition(out pos);
                        }

                        if (ret)
                        {
                            owner.targetPosition = pos;
                            hsm.ChangeState(owner.isSpringBack ? nameof(MoveBackState) : nameof(PatrolState));
                        }
                        else
                        {
                            hsm.ChangeState(nameof(StandState));
                        }
                        // Both lines run after ChangeState has read isSpringBack, so the choice
                        // above sees the flag before it is cleared.
                        owner.agent.isStopped = false;
                        owner.isSpringBack = false;
                    }
                }
            }
        }

        /// <summary>
        /// Walks to targetPosition once, then halts facing centerPosition in the idle attack pose.
        /// Its OnUpdate never changes state, so only outside calls such as OnDamage or
        /// BecomeCrazyzombie move it on.
        /// </summary>
        class AwalysStand : State<ZombieController>
        {
            private float distance;
            private bool stand = false;
            public AwalysStand(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            public override void OnEnter()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Walk, true);
                }
                else
                {
                    owner.animator.SetInteger(SpeedHashTag, 1);
                }
                owner.agent.speed = owner.zombieConfig.moveSpeed;
                owner.agent.destination = owner.targetPosition;
            }

            public override void OnUpdate()
            {
                if (stand)
                    return;
                distance = Mathf.Abs(owner.agent.remainingDistance);
                // Arrival counts within 0.2 units. The stand flag latches, so the zombie never
                // resumes moving from here.
                if (distance < 0.2 && distance != 0f)
                {
                    owner.transform.LookAt(owner.centerPosition);
                    owner.agent.isStopped = true;

                    if (owner.useECS)
                    {
                        owner.ecsAnimator.ChangeAnimation(ECS_IdleAttack, true);
                    }
                    else
                    {
                        owner.animator.SetBool(IdleAttackHashTag, true);
                    }

                    stand = true;
                }
            }

            public override void OnExit()
            {
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Idle, true);
                }
                else
                {
                    owner.animator.SetBool(IdleAttackHashTag, false);
                }
            }
        }

        class DeadState : State<ZombieController>
        {
            float timer;
            public DeadState(ZombieController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
            {
            }

            public override void OnEnter()
            {
                // BagZombie kinds pay no kill reward here.
                if (owner.zombieKinds != ZombieKinds.BagZombie)
                {
                    owner.Prop();
                }
                timer = 0;
                owner.StopMoving();
                // Disabling the collider stops further trigger contacts with the corpse.
                owner.collider.enabled = false;
                owner.CreateBlood();
                owner.hitSpecialeffects.SetActive(false);
                if (owner.useECS)
                {
                    owner.ecsAnimator.ChangeAnimation(ECS_Die, false);
                }
                else
                {
                    owner.animator.SetTrigger(DieHashTag);
                    owner.animator.SetBool(SelectedHashTag, false);
                }
            }

            public override void OnUpdate()
            {
                // Counts seconds since death. At duraction the object is destroyed, which runs
                // OnDestroy.
                timer += Time.deltaTime;
                if (timer >= owner.duraction)
                {
                    Destroy(owner.gameObject);
                }
            }
        }


        /// <summary>
        /// Returns the first character in the controller's list that qualifies, not the nearest. A
        /// character qualifies when it is outside the house radius, in front (dot product not
        /// negative, so within 90 degrees of forward), within attackDis and on an Outside path.
        /// Example: with attackDis 9 (reach 3), a character 2 units straight ahead (squared 4)
        /// qualifies.
        /// </summary>
        bool AttackCheack(out Transform target)
        {
            var allCharaterMsg = CharacterEntityController.Instance.characters;
            Vector3 current = transform.position;
            Vector3 forLength = transform.forward;
            foreach (var item in allCharaterMsg)
            {
                var itemPos = item.transform.position;
                if ((itemPos - centerPosition).sqrMagnitude < housedis)
                    continue;
                var length = itemPos - current;
                if (Vector3.Dot(forLength, length) < 0)
                    continue;
                var tempMag = -length;
                if (tempMag.sqrMagnitude <= attackDis)
                {
                    if (item.pathState == PathState.Outside)
                    {
                        target = item.transform;
                        return true;
                    }
                }
            }
            target = null;
            return false;
        }

        void InitData()
        {
            var levelMsg = PlayerCharacter.Instance.PlayerMsg.LevelState;
            var level = levelMsg.Level;
            var round = levelMsg.Round;
            itemData = GameDataSet.Instance.GetBranchMissionData(level, round, mission);
        }

        bool isDead = false;

        public void OnDamage()
        {
            // isDead makes repeat hits ignored, so the reward and death run only once.
            if (isDead)
                return;
            isDead = true;

            // Stops the goToDie rerolls before entering the death state.
            CancelInvoke("JugeTime");
            hsm.ChangeState(nameof(DeadState), true);
        }

        public void BecomeCrazyzombie()
        {
            CancelInvoke("JugeTime");
            zombieKinds = ZombieKinds.CrazyZombie;
            // Standing zombies had their agent disabled in Start.
            agent.enabled = true;
            // isStopped is only touched on an agent placed on the NavMesh, since Unity reports an
            // error otherwise.
            if (agent.isOnNavMesh)
            {
                agent.isStopped = false;
            }
            hsm.ChangeState(nameof(IdleState));
        }

        public void OpenSpecialEffects(bool open)
        {
            // Repeated opens are skipped, while closing always applies.
            if (effectOpen && open)
                return;
            hitSpecialeffects.SetActive(open);
            effectOpen = open;
        }

        public void CreateBlood()
        {
            // The 0.05 lift places the effect above the ground.
            Vector3 pos = transform.position;
            GameObject.Instantiate(specialEffect, new Vector3(pos.x, pos.y + 0.05f, pos.z), Quaternion.identity);
        }

        private void OnDestroy()
        {
            if (owner != null)
            {
                // Hands the zombie and its config back to the spawner when it is destroyed.
                owner.RecycleZombie(zombieConfig, this);
            }
        }

        public void StopMoving()
        {
            // Returns quietly when there is no active agent on the NavMesh.
            if (agent == null || !agent.enabled || !agent.isOnNavMesh)
                return;
            agent.isStopped = true;
            agent.enabled = false;
        }

        /// <summary>
        /// Rotates the center-to-zombie vector by a random whole angle from -45 to 44 degrees, then
        /// places the target along it at a random distance from centerPosition, with the range
        /// chosen by goToDie. Example: center at the origin, zombie at (10,0,0), angle 0 and length
        /// 6 give (6,0,0). A zombie exactly on the center gets the center itself. Always returns
        /// true.
        /// </summary>
        public bool FindTargetPosition(out Vector3 target)
        {
            var randomPos = UnityEngine.Random.onUnitSphere;
            randomPos.y = 0;
            var randomLength = 0f;
            var currengLength = transform.position - centerPosition;
            var randomAngle = UnityEngine.Random.Range(-45, 45);
            var randomVector3 = Quaternion.Euler(0, randomAngle, 0) * currengLength;
            if (goToDie)
            {
                randomLength = UnityEngine.Random.Range(houseRadius, attackRadius);
            }
            else
            {
                randomLength = UnityEngine.Random.Range(attackRadius, screenRadius);
            }
            target = randomLength * randomVector3.normalized + centerPosition;
            return true;
        }

        /// <summary>
        /// Steps selfRadius from the current position along the outward direction, turned by -90 to
        /// 89 degrees. Example: center at the origin, zombie at (4,0,0), angle 0 and selfRadius 3
        /// give (7,0,0).
        /// </summary>
        private bool SpringBackTarget(out Vector3 target)
        {
            var currengPosition = transform.position;
            var currengLength = currengPosition - centerPosition;
            var randomAngle = UnityEngine.Random.Range(-90, 90);
            var randomVector3 = Quaternion.Euler(0, randomAngle, 0) * currengLength;
            target = randomVector3.normalized * selfRadius + currengPosition;
            return true;
        }

        /// <summary>
        /// Chooses the wall point with the smallest squared distance. minDis starts at 2000, so if
        /// no point is nearer than about 44.7 units, index 0 is used. wallPosition needs at least
        /// one entry.
        /// </summary>
        private bool MoveToWall(out Vector3 targetPos)
        {
            var currentPos = transform.position;
            var minDis = 2000f;
            var minDisIndex = 0;
            var wallPostion = zombieConfig.wallPosition;
            for (int i = 0; i < wallPostion.Length; i++)
            {
                float sqrDis = (currentPos - wallPostion[i]).sqrMagnitude;
                if (minDis > sqrDis)
                {
                    minDis = sqrDis;
                    minDisIndex = i;
                }
            }
            targetPos = wallPostion[minDisIndex];
            return true;
        }

        private void JugeTime()
        {
            // Random.Range with int bounds excludes the upper bound, so the values run from 0 to
            // 99.
            var randomValue = UnityEngine.Random.Range(0, 100);
            if (randomValue >= jugePoint)
            {
                goToDie = true;
            }
            else
            {
                goToDie = false;
            }
        }

        void Prop()
        {
            // Requests the server reward and reloads the row, then pops its RewardCount as
            // currency at the zombie with the gold sound.
            ClientService.Instance.ServerService.GetBranchMissionReward(itemData.Round, itemData.Level, mission);
            itemData = GameDataSet.Instance.GetBranchMissionData(itemData.Level, itemData.Round, mission);
            var rewardCount = itemData.RewardCount;
            int index = 1;
            MergeRewardPopManager.Instance.DoRewardPop(ItemType.Currency, rewardCount, transform.position, ref index);
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.PlaySingleAudio(AudioName.GetGold);
            }
        }

        public void SetOwner(CreateEnemy owner)
        {
            this.owner = owner;
        }

        private void DecideAttack()
        {
            if (enableAttack)
            {
                // Clearing the flag first means each time it is set triggers exactly one forced
                // switch to AttackState.
                enableAttack = false;
                hsm.ChangeState(nameof(AttackState), true);
            }
        }

        private void ResetAnimator()
        {
            if (useECS)
            {
                ecsAnimator.ChangeAnimation(0, true);
            }
            else
            {
                // Plays the state named Null at time 0 on every layer above the base layer,
                // leaving layer 0 as is.
                int layerCount = animator.layerCount;
                for (int i = 1; i < layerCount; i++)
                {
                    animator.Play("Null", i, 0f);
                }
            }
        }

        [ContextMenu("LogTargetPosition")]
        public void LogTargetPosition()
        {
            Debug.Log(agent.destination);
            // The coroutine loops until the object is destroyed or disabled, rerolling
            // targetPosition every second, or pinning it to the current position when alwaysStand
            // is set.
            StartCoroutine(DebugTarget());
        }

        IEnumerator DebugTarget()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                Vector3 pos;
                FindTargetPosition(out pos);
                if (alwaysStand)
                {
                    targetPosition = transform.position;
                }
                else
                {
                    targetPosition = pos;
                }
            }
        }
    }
}
