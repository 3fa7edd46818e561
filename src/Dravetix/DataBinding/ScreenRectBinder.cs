/*
 * Moves this UI element to a screen position delivered by a data binding, converting it into the
 * parent RectTransform's local space with the UI camera.
 */
using UnityEngine;

namespace Dravetix.DataBinding
{
    public class ScreenRectBinder : MonoBehaviour
    {
        public string path;

        private RectTransform target;
        private RectTransform parent;
        private Camera mainCamera;

        private IBinding binding;
        private IDataContext dataContext;
        
        /// <summary>
        /// Bound setter: converts the screen point into the parent's local coordinates and uses the
        /// result as the element's anchoredPosition.
        /// </summary>
        public Vector2 ScreenPos
        {
            set
            {
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, value, MainCamera, out localPos);
                target.anchoredPosition = localPos;
            }
        }

        /// <summary>
        /// Resolved lazily and cached once non-null: the uiCamera of UIItemFlyManager when its
        /// instance exists, otherwise Camera.main.
        /// </summary>
        public Camera MainCamera
        {
            get
            {
                if (mainCamera == null)
                {
                    if (Utility.UIItemFlyManager.Instance)
                    {
                        mainCamera = Utility.UIItemFlyManager.Instance.uiCamera;
                    }
                    else
                    {
                        mainCamera = Camera.main;
                    }
                }
                return mainCamera;
            }
        }

        void Start()
        {
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        /// <summary>
        /// The element needs a RectTransform whose parent is also a RectTransform; if either is
        /// missing, no binding is registered. A Binding object is only created for a non-empty
        /// path.
        /// </summary>
        void CreateBinding()
        {
            target = GetComponent<RectTransform>();

            if (target == null)
            {
                return;
            }

            parent = target.parent as RectTransform;
        
            if (parent == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(path))
            {
                binding = new Binding(path, this, nameof(ScreenPos));
            }

            BindingUtility.AddBinding(binding, transform, out dataContext);
        }
    }
}
