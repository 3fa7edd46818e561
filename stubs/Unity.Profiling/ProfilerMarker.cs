// Stand-in for Unity.Profiling's ProfilerMarker: a named section for the profiler; there is no profiler here.
namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
        public ProfilerMarker(string name)
        {
        }
    }
}
