/*
 * Advances the GPU animation playback time of every entity with InstanceAnimation and
 * GPUAnimationState in a Burst job, ordered before CalculateTextureCoordinateSystem in the
 * presentation group.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.GPUAnimation;
using Unity.Jobs;
using Unity.Transforms;

[UpdateInGroup(typeof(PresentationSystemGroup))]
[UpdateBefore(typeof(CalculateTextureCoordinateSystem))]
public class InstanceAnimationSystem : JobComponentSystem
{
    [BurstCompile]
    struct InstanceAnimationJob : IJobForEachWithEntity<InstanceAnimation, GPUAnimationState>
    {
        public float DeltaTime;
        public void Execute(Entity entity, int index, ref InstanceAnimation simple, ref GPUAnimationState animstate)
        {
            animstate.AnimationClipIndex = simple.ClipIndex;
            ref var clips = ref animstate.AnimationClipSet.Value.Clips;
            // The unsigned compare rejects negative and too-large indices in one test, e.g. -1
            // becomes 4294967295; for such an index the clip number is still copied but the time
            // stays as it was.
            if ((uint)animstate.AnimationClipIndex < (uint)clips.Length)
            {
                if (!simple.IsFirstFrame)
                {
                    animstate.Time += DeltaTime * simple.Speed;
                    var currentClip = clips[simple.ClipIndex];
                    // Example: clip length 2, time 1.98 and step 0.05 give 2.03, which wraps to 0
                    // when looping, dropping the overshoot, or holds at 2 otherwise.
                    if (animstate.Time > currentClip.AnimationLength)
                    {
                        animstate.Time = simple.Loop ? 0.0f : currentClip.AnimationLength;
                    }
                }
                else
                {
                    // The first frame only resets time to 0 and clears the flag; time starts
                    // advancing on the next update.
                    animstate.Time = 0.0f;
                    simple.IsFirstFrame = false;
                }
            }
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new InstanceAnimationJob
        {
            DeltaTime = Time.DeltaTime
        };

        var handle = job.Schedule(this, inputDeps);
        return handle;
    }
}
