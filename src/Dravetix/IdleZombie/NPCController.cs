/*
 * Moves an NPC across a NavMesh. It walks a fixed distance outward from the world origin, waits
 * while its zombies are around, then walks to the stair and goes back into its building. The
 * private state changes from Move to Idle on arrival, from Idle to Over once no zombies remain or
 * the first one is dead, and from Over to Idle again on reaching the stair, which starts
 * GoBackToBuilding. isOver marks that the first arrival has happened, and isGoBack stops Update
 * for good. When needHelp is false, the NPC skips the outward walk and heads straight for the
 * stair.
 */
using System;
using System.Collections.Generic;
using Dravetix.Data;
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Dravetix.IdleZombie
{
    public class NPCController : MonoBehaviour
    {
        private Vector3 centerPoint;

        public List<Transform> zombies = new List<Transform>();

        public float createDistance;
        public NavMeshAgent autoMove;
        public Animator animator;
        public Vector3 stairPos;
        public CharacterEntity characterEntity;
        public bool needHelp=true;
        public bool isOver;
        public GameObject FootEffects;
        public Collider killCollider;
        /// <summary>
        /// Invoked once after the character re-enters its building, then cleared.
        /// </summary>
        internal Action onGoInBuiding;

        private Vector3 startPos;
        private Vector3 endPos;
        private bool isGoBack;
        private float aniTime;
        public GameObject onClickCollider;

        private State state = State.Idle;

        private enum State
        {
            Idle,
            Move,
            Over
        }
        void Start()
        {
            autoMove.enabled = true;
            if (needHelp)
            {
                startPos = transform.position;
                centerPoint = new Vector3(0, 0, 0);
                // For example, starting at (6,0,8) with createDistance 5, the direction from the
                // origin is (0.6,0,0.8), so endPos is (3,0,4).
                endPos = GetBetweenPoint(centerPoint, startPos, createDistance);
                autoMove.SetDestination(endPos);

                state = State.Move;
            }
            else
            {
                autoMove.SetDestination(stairPos);
                FootEffects.SetActive(true);
                state = State.Over;
            }
            characterEntity.SetSpeed(1,true);
            characterEntity.SetFloat("Stair", 0.5f);
        }

        void Update()
        {
            if (isGoBack)
                return;

            if (isOver && state == State.Idle)
            {
                
                if (zombies.Count > 0)
                {
                    aniTime += Time.deltaTime;
                    // Raises the Help animator value from 0 toward 1 over the first second of
                    // waiting, then stops updating it.
                    if (aniTime <= 1f)
                    {
                        characterEntity.SetFloat("Help", aniTime);
                    }
                }
                if (zombies.Count == 0 || (zombies.Count>0&& zombies[0].GetComponent<FollowNPC>().isDie))
                {
                    onClickCollider.SetActive(false);
                    characterEntity.SetSpeed(1, true);
                    autoMove.SetDestination(stairPos);
                    state = State.Over;
                    isOver = false;
                    FootEffects.SetActive(true);
                    characterEntity.SetFloat("Help", 0);
                }
            }

            var remainD=Mathf.Abs(autoMove.remainingDistance);
            // Arrival needs a finished path and a remaining distance below 0.1 that is not exactly
            // zero.
            if (!autoMove.pathPending && remainD < 0.1 && remainD!=0)
            {
                if (state == State.Over)
                {
                    GoBackToBuilding();
                    state = State.Idle;
                }
                else
                {
                    state = State.Idle;
                    characterEntity.SetSpeed(0, true);
                    isOver = true;
                    FootEffects.SetActive(false);
                }
            }

        }

        private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float distance)
        {
            return (end - start).normalized * distance + start;
        }

        private void GoBackToBuilding()
        {
            killCollider.enabled = true;
            isGoBack = true;
            autoMove.enabled = false;
            // When GoBackBuilding invokes the callback, the character is registered again with
            // CharacterEntityController, and onGoInBuiding runs once.
            characterEntity.GoBackBuilding((performer) =>
            {
                CharacterEntityController.Instance.RegisterCharacter(characterEntity);
                if (onGoInBuiding != null)
                {
                    onGoInBuiding();
                    onGoInBuiding = null;
                }
            });
        }
    }
}
