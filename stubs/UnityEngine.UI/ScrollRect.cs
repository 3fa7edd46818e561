// Stand-in for UnityEngine.UI's ScrollRect: holds its content and viewport and scrolls nothing by itself.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// When its content moves (whatever moves it) it raises onValueChanged at its LateUpdate.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;

        private Vector2 m_LastContentPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The speed of the content (it stays as set: nothing scrolls by itself here).</summary>
        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        private void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            Vector2 position = m_Content.anchoredPosition;
            if (position != m_LastContentPosition)
            {
                m_LastContentPosition = position;
                m_OnValueChanged.Invoke(NormalizedPosition());
            }
        }

        /// <summary>
        /// How far the content is scrolled, 0 to 1 on each axis where it is larger than the view
        /// (x: 0 at the left; y: 1 at the top), else 0. The content is taken to start at its
        /// anchoredPosition 0, moving left and up as it scrolls.
        /// </summary>
        private Vector2 NormalizedPosition()
        {
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            Rect viewRect = view != null ? view.rect : new Rect(0f, 0f, 0f, 0f);
            Rect contentRect = m_Content.rect;
            Vector2 position = m_Content.anchoredPosition;
            float hiddenWidth = contentRect.width - viewRect.width;
            float hiddenHeight = contentRect.height - viewRect.height;
            float x = hiddenWidth > 0f ? Mathf.Clamp01(-position.x / hiddenWidth) : 0f;
            float y = hiddenHeight > 0f ? 1f - Mathf.Clamp01(position.y / hiddenHeight) : 0f;
            return new Vector2(x, y);
        }
    }
}
