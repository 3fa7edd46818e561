// Stand-in for UnityEngine's RuntimePlatform: the platforms the code names, and the one this runs as.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }
}
