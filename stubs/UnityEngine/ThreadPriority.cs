// Stand-in for UnityEngine's ThreadPriority: the background loading priority (it changes nothing here).
namespace UnityEngine
{
    public enum ThreadPriority
    {
        BelowNormal = 1,
        High = 4
    }
}
