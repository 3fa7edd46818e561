// Stand-in for UnityEngine.AI's NavMeshAgent: walks its transform in a straight line toward its destination; no mesh, no avoidance.
namespace UnityEngine.AI
{
    /// <summary>
    /// Each Update, an agent with a destination that isn't stopped walks toward it at its speed,
    /// facing the way it goes, and halts a hair (1 mm) inside its stopping distance (or 1 mm short
    /// of the point when that is 0): remainingDistance ends small but above zero, as the engine's
    /// agent ends a little short.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        /// <summary>How far inside the stopping distance (or short of the point) an agent halts.</summary>
        private const float ArrivalGap = 0.001f;

        [SerializeField]
        private float m_Speed = 3.5f;

        [SerializeField]
        private float m_StoppingDistance;

        [SerializeField]
        private int m_AreaMask = -1;

        private Vector3 m_Destination;
        private bool m_HasPath;
        private bool m_IsStopped;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float stoppingDistance
        {
            get { return m_StoppingDistance; }
            set { m_StoppingDistance = value; }
        }

        public int areaMask
        {
            get { return m_AreaMask; }
            set { m_AreaMask = value; }
        }

        /// <summary>Where the agent is going (its own position before it is given a destination).</summary>
        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public bool isStopped
        {
            get { return m_IsStopped; }
            set { m_IsStopped = value; }
        }

        /// <summary>False: the straight path is known at once.</summary>
        public bool pathPending
        {
            get { return false; }
        }

        /// <summary>True while the agent is enabled on an active object: everywhere is on the mesh.</summary>
        public bool isOnNavMesh
        {
            get { return isActiveAndEnabled; }
        }

        /// <summary>The straight distance left to the destination, or 0 with none.</summary>
        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        /// <summary>A disabled agent leaves the mesh and forgets its path.</summary>
        private void OnDisable()
        {
            m_HasPath = false;
        }

        private void Update()
        {
            if (!m_HasPath || m_IsStopped)
            {
                return;
            }
            Vector3 position = transform.position;
            Vector3 toTarget = m_Destination - position;
            float distance = toTarget.magnitude;
            float halt = Mathf.Max(m_StoppingDistance - ArrivalGap, ArrivalGap);
            if (distance <= halt)
            {
                return;
            }
            float step = Mathf.Min(m_Speed * Time.deltaTime, distance - halt);
            if (step <= 0f)
            {
                return;
            }
            Vector3 direction = toTarget / distance;
            transform.position = position + direction * step;
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (flat.sqrMagnitude > 1e-8f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }
}
