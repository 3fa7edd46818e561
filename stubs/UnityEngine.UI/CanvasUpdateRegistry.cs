// Stand-in for UnityEngine.UI's CanvasUpdateRegistry: there is no canvas rebuild here, so none is ever under way.
namespace UnityEngine.UI
{
    public static class CanvasUpdateRegistry
    {
        public static bool IsRebuildingLayout()
        {
            return false;
        }
    }
}
