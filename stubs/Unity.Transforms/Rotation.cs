// Stand-in for Unity.Transforms' Rotation: an entity's rotation.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct Rotation : IComponentData
    {
        public quaternion Value;
    }
}
