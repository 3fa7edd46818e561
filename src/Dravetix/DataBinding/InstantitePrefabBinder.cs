/*
 * Shows one prefab instance chosen by a bound value. Each new value replaces the previous instance
 * with the prefab loaded from Resources by resourcePath plus the value's string form, placed under
 * content.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.DataBinding
{
    [AddComponentMenu("Dravetix/DataBinding/Binder/UI/Instantite Prefab Binder")]
    [Binder]
    public class InstantitePrefabBinder : MonoBehaviour
    {
        public string path;
        public string resourcePath;
        public Transform content;
        public Vector3 offset;

        private GameObject target;
        private IBinding binding;
        private IDataContext dataContext;
        private GameObject oldInstance;

        /// <summary>
        /// Bound setter; every assignment, including null, first destroys the existing instance.
        /// </summary>
        public object Prefab
        {
            set
            {
                Instantite(value);
            }
        }

        void Start()
        {
            // Falls back to this object as the parent when no content is assigned.
            if(content == null)
            {
                content = transform;
            }
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        void CreateBinding()
        {
            binding = new Binding(path, this, nameof(Prefab));
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }

        void Instantite(object value)
        {
            if(oldInstance)
            {
                Destroy(oldInstance);
                oldInstance = null;
            }

            if(value == null)
            {
                return;
            }
            string name = value.ToString(); // 子类重写Prefab ToString方法返回name
            // A null load result, for instance when no resource has that name, leaves nothing
            // shown.
            GameObject prefab = Resources.Load<GameObject>(resourcePath + name);
            if(prefab == null)
            {
                return;
            }
            GameObject ins = Instantiate(prefab);
            // SetParent keeps the world transform by default, so local position and scale are
            // overwritten afterwards: position to offset and scale to the prefab's own.
            ins.transform.SetParent(content);
            ins.transform.localPosition = offset;
            ins.transform.localScale = prefab.transform.localScale;
            oldInstance = ins;
        }
    }
}
