// Stand-in for UnityEngine's GameObject: a named, tagged node that holds a Transform and components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds a named, tagged object's Transform and components in one list and registers the object
    /// with Lifecycle when it is placed in a scene. Component lookups search that list by type,
    /// either on the object alone, depth first through its children, or up through its parents.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        private Transform m_Transform;
        private bool m_ActiveSelf = true;

        /// <summary>True for the root of a prefab: kept out of every scene, it never runs.</summary>
        internal bool isPrefabRoot;

        /// <summary>The scene of a root object (children follow their root).</summary>
        internal SceneData sceneData;

        public GameObject(string name) : this(name, true, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type componentType in components)
            {
                AddComponent(componentType);
            }
        }

        /// <summary>Makes an object; a detached one belongs to no scene until it is placed.</summary>
        internal GameObject(string name, bool placeInScene, Type transformType)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            if (placeInScene)
            {
                sceneData = SceneManager.SceneForNewObjects();
                Lifecycle.Register(this);
            }
        }

        /// <summary>
        /// Stand-in extra (not in the engine): makes the root of a prefab. A prefab is in no scene,
        /// gets no Awake/Start/Update and is not found by FindObjectOfType; objects parented under it
        /// become part of it. Instantiate of it gives a live object in the scene.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name, false, typeof(Transform));
            prefab.isPrefabRoot = true;
            return prefab;
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings. Unity
        /// instead throws when a tag that is not defined is set, and logs an error when CompareTag
        /// is asked about one.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>The layer (0 to 31) that layer masks pick objects by.</summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.parent;
                if (parent == null)
                {
                    return !isPrefabRoot && sceneData != null;
                }
                return parent.gameObject.activeInHierarchy;
            }
        }

        public Scene scene
        {
            get { return new Scene(IsPrefabPart ? null : Root.sceneData); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return MakeRectTransform();
            }
            foreach (RequireComponent requirement in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                AddRequired(requirement.m_Type0);
                AddRequired(requirement.m_Type1);
                AddRequired(requirement.m_Type2);
            }
            Component component = AddDetachedComponent(componentType);
            Lifecycle.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject item in Hierarchy(this))
            {
                if (!includeInactive && !item.IsActiveChain)
                {
                    continue;
                }
                T match = item.GetComponent<T>();
                if (match != null)
                {
                    return match;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject item in Hierarchy(this))
            {
                if (includeInactive || item.IsActiveChain)
                {
                    found.AddRange(item.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform current = m_Transform; current != null; current = current.parent)
            {
                if (!current.gameObject.IsActiveChain)
                {
                    continue;
                }
                T match = current.gameObject.GetComponent<T>();
                if (match != null)
                {
                    return match;
                }
            }
            return default(T);
        }

        /// <summary>The active object of that name, or of that path ("Parent/Child") if it has slashes.</summary>
        public static GameObject Find(string name)
        {
            // A leading slash is trimmed here, so "/Name" matches an active object of that name at
            // any depth. In Unity, a leading slash limits the search to root objects.
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject candidate in Lifecycle.LiveGameObjects())
            {
                if (candidate.activeInHierarchy && candidate.PathEndsWith(path))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>The object and all below it, depth first, the object itself first.</summary>
        internal static IEnumerable<GameObject> Hierarchy(GameObject top)
        {
            yield return top;
            Transform[] children = top.m_Transform.children.ToArray();
            foreach (Transform child in children)
            {
                foreach (GameObject item in Hierarchy(child.gameObject))
                {
                    yield return item;
                }
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform current = m_Transform;
                while (current.parent != null)
                {
                    current = current.parent;
                }
                return current.gameObject;
            }
        }

        internal bool IsPrefabPart
        {
            get { return Root.isPrefabRoot; }
        }

        /// <summary>Active itself and all its parents, whether or not it sits in a scene (prefabs too).</summary>
        internal bool IsActiveChain
        {
            get
            {
                for (Transform current = m_Transform; current != null; current = current.parent)
                {
                    if (!current.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal void SetActiveSelfSilently(bool value)
        {
            m_ActiveSelf = value;
        }

        internal Component AddDetachedComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        private void AddRequired(Type requiredType)
        {
            if (requiredType != null && GetComponent(requiredType) == null && !requiredType.IsAbstract)
            {
                AddComponent(requiredType);
            }
        }

        private RectTransform MakeRectTransform()
        {
            if (m_Transform is RectTransform existing)
            {
                return existing;
            }
            RectTransform replacement = new RectTransform();
            replacement.gameObject = this;
            replacement.TakeOver(m_Transform);
            components[components.IndexOf(m_Transform)] = replacement;
            m_Transform.isDestroyed = true;
            m_Transform = replacement;
            Lifecycle.ComponentAdded(replacement);
            return replacement;
        }

        private bool PathEndsWith(string[] path)
        {
            Transform current = m_Transform;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (current == null || current.gameObject.name != path[i])
                {
                    return false;
                }
                current = current.parent;
            }
            return true;
        }
    }
}
