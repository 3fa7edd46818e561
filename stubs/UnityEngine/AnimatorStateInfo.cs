// Stand-in for UnityEngine's AnimatorStateInfo: which state an Animator layer is in (the one last played there).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        /// <summary>True for the state's name, or a path ending in it ("Base Layer.Open").</summary>
        public bool IsName(string name)
        {
            if (m_Name == null || name == null)
            {
                return false;
            }
            return name == m_Name || name.EndsWith("." + m_Name, System.StringComparison.Ordinal);
        }
    }
}
