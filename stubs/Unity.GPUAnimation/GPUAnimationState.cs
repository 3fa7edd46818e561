// Stand-in for Unity.GPUAnimation's GPUAnimationState: which baked clip an entity plays and how far into it it is.
using Unity.Entities;

namespace Unity.GPUAnimation
{
    public struct GPUAnimationState : IComponentData
    {
        /// <summary>The seconds into the clip.</summary>
        public float Time;

        /// <summary>The index of the clip in AnimationClipSet.</summary>
        public int AnimationClipIndex;

        public BlobAssetReference<BakedAnimationClipSet> AnimationClipSet;
    }
}
