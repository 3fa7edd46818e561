// Stand-in for UnityEngine's WaitForEndOfFrame: a coroutine goes on after LateUpdate of the same frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
