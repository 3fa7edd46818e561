// Stand-in for UnityEngine's RectTransform: a UI transform that stores its size; anchors sit on the parent's pivot.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        /// <summary>The position relative to the parent's pivot: the x and y of localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (m_SizeDelta == value)
                {
                    return;
                }
                m_SizeDelta = value;
                Lifecycle.SendToActive(gameObject, "OnRectTransformDimensionsChange");
            }
        }

        /// <summary>The rectangle in local space, centred on the pivot.</summary>
        public Rect rect
        {
            get { return new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y); }
        }

        internal override void CopyPlacementFrom(Transform source)
        {
            base.CopyPlacementFrom(source);
            if (source is RectTransform rectSource)
            {
                m_SizeDelta = rectSource.m_SizeDelta;
            }
        }
    }
}
