// Stand-in for UnityEngine.UI's VertexHelper: the mesh a graphic fills; nothing is drawn here, so it holds nothing.
namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
