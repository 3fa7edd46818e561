// Stand-in for Unity.Jobs' JobHandle: jobs here run at once on the calling thread, so a handle has nothing left to wait for.
namespace Unity.Jobs
{
    public struct JobHandle
    {
    }
}
