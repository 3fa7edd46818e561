// Stand-in for UnityEngine.UI's LayoutRebuilder: there is no layout pass here, so a rebuild asked for does nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
