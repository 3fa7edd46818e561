// Stand-in for Unity.GPUAnimation's CalculateTextureCoordinateSystem: each frame, turns an entity's clip and time into the texel columns of its pose.
using System;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.GPUAnimation
{
    [UpdateInGroup(typeof(PresentationSystemGroup))]
    public class CalculateTextureCoordinateSystem : SystemBase
    {
        /// <summary>
        /// The clip's frames are spread evenly over its length; Time picks the frame before it, the
        /// one after, and the fraction between. A clip index out of range leaves the coordinate as it was.
        /// </summary>
        protected override void OnUpdate()
        {
            Entities.ForEach((ref AnimationTextureCoordinate coordinate, in GPUAnimationState state) =>
            {
                ref BlobArray<AnimationClipData> clips = ref state.AnimationClipSet.Value.Clips;
                if ((uint)state.AnimationClipIndex >= (uint)clips.Length)
                {
                    return;
                }
                AnimationClipData clip = clips[state.AnimationClipIndex];
                int lastFrame = Math.Max(clip.FrameCount - 1, 0);
                float progress = clip.AnimationLength > 0f ? Math.Clamp(state.Time / clip.AnimationLength, 0f, 1f) : 0f;
                float position = progress * lastFrame;
                int frame = Math.Min((int)position, lastFrame);
                int next = Math.Min(frame + 1, lastFrame);
                coordinate.Coordinate = new float3(clip.TextureOffset + frame, clip.TextureOffset + next, position - frame);
            }).Run();
        }
    }
}
