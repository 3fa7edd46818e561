// Stand-in for UnityEngine's SpriteRenderer: a renderer that holds a colour.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
