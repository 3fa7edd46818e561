// Stand-in for UnityEngine.UI's Text: a UI label that holds its string (the Player prints it) and draws nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField]
        protected string m_Text = "";

        [SerializeField]
        private int m_FontSize = 14;

        private TextGenerator m_LayoutGenerator;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        /// <summary>The width the text wants, from the plain estimate of TextGenerator.</summary>
        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator()); }
        }

        /// <summary>One: there is no canvas scaling here.</summary>
        public float pixelsPerUnit
        {
            get { return 1f; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = m_FontSize, generationExtents = extents };
        }
    }
}
