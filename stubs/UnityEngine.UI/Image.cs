// Stand-in for UnityEngine.UI's Image: a UI graphic that holds a sprite and how to show it, and draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private static Material s_ETC1DefaultUI;

        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Type m_Type = Type.Simple;

        [SerializeField]
        private bool m_UseSpriteMesh;

        /// <summary>The material for sprites whose alpha comes from a separate texture.</summary>
        public static Material defaultETC1GraphicMaterial
        {
            get
            {
                if (s_ETC1DefaultUI == null)
                {
                    s_ETC1DefaultUI = new Material { name = "Default ETC1 UI Material" };
                }
                return s_ETC1DefaultUI;
            }
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool useSpriteMesh
        {
            get { return m_UseSpriteMesh; }
            set { m_UseSpriteMesh = value; }
        }

        /// <summary>Sizes the image to its sprite's rect (nothing happens without a sprite).</summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null && transform is RectTransform rectTransform)
            {
                Rect spriteRect = m_Sprite.rect;
                rectTransform.sizeDelta = new Vector2(spriteRect.width, spriteRect.height);
            }
        }
    }
}
