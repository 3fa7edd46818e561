// Stand-in for UnityEngine's NetworkReachability: there is no network here.
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0
    }
}
