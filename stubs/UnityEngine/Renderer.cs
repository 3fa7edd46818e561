// Stand-in for UnityEngine's Renderer: something that would draw its object; it holds its switch and sorting order.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}
