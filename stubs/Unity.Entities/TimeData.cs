// Stand-in for Unity.Core's TimeData (of the Entities package): the frame time a system reads as Time.
namespace Unity.Core
{
    public readonly struct TimeData
    {
        internal TimeData(float deltaTime)
        {
            DeltaTime = deltaTime;
        }

        /// <summary>The seconds of this frame, as UnityEngine.Time.deltaTime (scaled).</summary>
        public float DeltaTime { get; }
    }
}
