// Stand-in for UnityEngine's Rigidbody: a body whose velocity (with gravity and added forces) moves its transform; nothing collides.
namespace UnityEngine
{
    /// <summary>
    /// Each physics step (after FixedUpdate) a body that isn't kinematic gains gravity (if it uses
    /// it) and the forces added since, then its velocity moves its transform.
    /// </summary>
    public class Rigidbody : Component
    {
        [SerializeField]
        private bool m_UseGravity = true;

        [SerializeField]
        private bool m_IsKinematic;

        private Vector3 m_Velocity = Vector3.zero;

        /// <summary>The change of velocity per second asked for by AddForce since the last step.</summary>
        private Vector3 m_Acceleration = Vector3.zero;

        static Rigidbody()
        {
            PhysicsStep.Hook();
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        /// <summary>
        /// Force and Acceleration act over the next step; Impulse and VelocityChange change the
        /// velocity at once. Every body here has a mass of 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
            {
                return;
            }
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                m_Acceleration += force;
            }
            else
            {
                m_Velocity += force;
            }
        }

        /// <summary>Asleep when nothing moves it: kinematic, or still with no gravity and no force on it.</summary>
        public bool IsSleeping()
        {
            if (m_IsKinematic)
            {
                return true;
            }
            return !m_UseGravity && m_Velocity == Vector3.zero && m_Acceleration == Vector3.zero;
        }

        /// <summary>One physics step of deltaTime seconds.</summary>
        internal void Step(float deltaTime)
        {
            Vector3 acceleration = m_Acceleration;
            m_Acceleration = Vector3.zero;
            if (m_IsKinematic)
            {
                return;
            }
            if (m_UseGravity)
            {
                acceleration += Physics.gravity;
            }
            m_Velocity += acceleration * deltaTime;
            transform.position += m_Velocity * deltaTime;
        }
    }
}
