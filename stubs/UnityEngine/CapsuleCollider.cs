// Stand-in for UnityEngine's CapsuleCollider: a capsule, taken by the distance tests as the sphere of its radius or half its height, whichever is larger.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;

        [SerializeField]
        private float m_Radius = 0.5f;

        [SerializeField]
        private float m_Height = 2f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_Center; }
        }

        internal override float LocalRadius
        {
            get { return Mathf.Max(Mathf.Abs(m_Radius), 0.5f * Mathf.Abs(m_Height)); }
        }
    }
}
