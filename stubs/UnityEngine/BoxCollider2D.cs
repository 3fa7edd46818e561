// Stand-in for UnityEngine's BoxCollider2D: a 2D box that holds its size.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }
}
