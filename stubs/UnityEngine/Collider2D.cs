// Stand-in for UnityEngine's Collider2D: a 2D shape; it holds its values and takes part in nothing.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField]
        private Vector2 m_Offset = Vector2.zero;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }
    }
}
