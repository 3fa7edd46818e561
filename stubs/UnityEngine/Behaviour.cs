// Stand-in for UnityEngine's Behaviour: a component that can be switched on and off.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Lifecycle.RefreshComponent(this);
            }
        }

        /// <summary>Enabled, on an object active in its hierarchy.</summary>
        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void SetEnabledSilently(bool value)
        {
            m_Enabled = value;
        }
    }
}
