// Stand-in for UnityEngine's SystemInfo: a fixed device identifier, so runs repeat exactly.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "00000000-stand-in-device"; }
        }
    }
}
