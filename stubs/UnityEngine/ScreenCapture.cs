// Stand-in for UnityEngine's ScreenCapture: there is no screen to capture, so nothing is written.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
