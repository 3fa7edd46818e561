// Stand-in for UnityEngine's Screen: a portrait phone screen of 1080 x 1920 pixels that holds the orientation it is given; there is no display.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        internal static void Reset()
        {
            orientation = ScreenOrientation.Portrait;
        }
    }
}
