// Stand-in for UnityEngine's Screen: holds the orientation it is given; there is no display.
namespace UnityEngine
{
    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        internal static void Reset()
        {
            orientation = ScreenOrientation.Portrait;
        }
    }
}
