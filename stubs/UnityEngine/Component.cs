// Stand-in for UnityEngine's Component: something attached to a GameObject; its lookups go to that object.
namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject m_GameObject;

        /// <summary>Engine bookkeeping: Awake has been sent.</summary>
        internal bool awoken;

        /// <summary>Engine bookkeeping: OnEnable has been sent and OnDisable not yet.</summary>
        internal bool enableSent;

        /// <summary>Engine bookkeeping: Start has run (or is not due for this component).</summary>
        internal bool started;

        internal bool startQueued;

        public GameObject gameObject
        {
            get { return m_GameObject; }
            internal set { m_GameObject = value; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        internal override string GetName()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            ThrowIfDestroyed();
            return m_GameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
    }
}
