// Stand-in for UnityEngine.UI's Graphic: the base of UI visuals; it holds a colour and a material and draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        /// <summary>The material UI graphics use when they are given none.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material { name = "Default UI Material" };
                }
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        /// <summary>Would fill the mesh the graphic is drawn with; nothing is drawn here, so nothing asks for it.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }
}
