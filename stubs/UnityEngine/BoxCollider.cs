// Stand-in for UnityEngine's BoxCollider: a box, taken by the distance tests as the sphere of half its largest side.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;

        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_Center; }
        }

        internal override float LocalRadius
        {
            get { return 0.5f * Mathf.Max(Mathf.Abs(m_Size.x), Mathf.Max(Mathf.Abs(m_Size.y), Mathf.Abs(m_Size.z))); }
        }
    }
}
