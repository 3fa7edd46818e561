// Stand-in for Unity.GPUAnimation's AnimationClipData: one clip as baked into the animation texture, one texel column a frame.
using System;

namespace Unity.GPUAnimation
{
    [Serializable]
    public struct AnimationClipData
    {
        /// <summary>The clip's length in seconds.</summary>
        public float AnimationLength;

        /// <summary>How many frames were baked, spread evenly from the clip's start to its end.</summary>
        public int FrameCount;

        /// <summary>The texel column of the clip's first frame.</summary>
        public int TextureOffset;
    }
}
