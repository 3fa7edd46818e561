// Stand-in for Unity.GPUAnimation's BakedAnimationClipSet: the baked clips of one character, shared by its entities.
using Unity.Entities;

namespace Unity.GPUAnimation
{
    public struct BakedAnimationClipSet
    {
        public BlobArray<AnimationClipData> Clips;
    }
}
