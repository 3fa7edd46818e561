// Stand-in for UnityEngine's Canvas: the root of a UI; holds its camera and draws nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private Camera m_Camera;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }
    }
}
