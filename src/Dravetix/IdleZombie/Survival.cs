/*
 * Runs a spawned survivor to its target across a NavMesh at the configured speed with the run
 * animation, then sends it into its building and evacuates it. Update stops once it detects
 * arrival, a remaining distance under 0.1 but not zero, so the building entry starts only once.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Dravetix.IdleZombie
{
    public class Survival : MonoBehaviour
    {
        public float speed;
        public Vector3 target;
        public Animator animator;
        public CharacterEntity characterEntity;

        private NavMeshAgent agent;
        private float distance;
        private bool isGoBack;

        private const string Speed = "Speed";
        /// <summary>
        /// Values written to the animator's Speed integer parameter; Start always uses Run.
        /// </summary>
        private const int Run = 2;
        private const int Walk = 1;
        void Start()
        {
            agent = GetComponent<NavMeshAgent>();
            SetInt(Speed, Run);
            Move(target);
        }

        void Update()
        {
            if (isGoBack)
                return;

            distance = Mathf.Abs(agent.remainingDistance);
            if (distance < 0.1 && distance != 0)
            {
                isGoBack = true;
                GoBackTobuilding();
            }
        }

        private void Move(Vector3 target)
        {
            agent.speed = speed;
            agent.SetDestination(target);
        }
        private void GoBackTobuilding()
        {
            // The agent is turned off before entering the building, and Evacuate runs from the
            // completion callback.
            agent.enabled = false;
            characterEntity.GoBackBuilding((entity) =>
            {
                characterEntity.Evacuate();
            });
        }

        private void SetInt(string speed, int state)
        {
            animator.SetInteger(speed, state);
        }
    }
}
