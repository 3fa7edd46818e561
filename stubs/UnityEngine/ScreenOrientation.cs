// Stand-in for UnityEngine's ScreenOrientation.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }
}
