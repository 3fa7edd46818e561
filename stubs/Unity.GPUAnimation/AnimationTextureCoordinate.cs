// Stand-in for Unity.GPUAnimation's AnimationTextureCoordinate: where in the animation texture an entity's pose is read this frame.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.GPUAnimation
{
    public struct AnimationTextureCoordinate : IComponentData
    {
        /// <summary>x: the texel column of the current frame; y: that of the next frame; z: how far (0 to 1) the pose is from x toward y.</summary>
        public float3 Coordinate;
    }
}
