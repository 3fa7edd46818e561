// Stand-in for UnityEngine's SphereCollider: a sphere with a centre and a radius.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;

        [SerializeField]
        private float m_Radius = 0.5f;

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

        internal override Vector3 LocalCenter
        {
            get { return m_Center; }
        }

        internal override float LocalRadius
        {
            get { return Mathf.Abs(m_Radius); }
        }
    }
}
