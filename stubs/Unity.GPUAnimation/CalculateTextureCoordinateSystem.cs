// Stand-in for Unity.GPUAnimation's CalculateTextureCoordinateSystem: nothing is drawn here, so it computes no texture coordinates; it stays as the system InstanceAnimationSystem updates before.
using Unity.Entities;

namespace Unity.GPUAnimation
{
    [UpdateInGroup(typeof(PresentationSystemGroup))]
    public class CalculateTextureCoordinateSystem : SystemBase
    {
        protected override void OnUpdate()
        {
        }
    }
}
