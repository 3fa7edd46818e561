// Stand-in for Unity.Transforms' Translation: an entity's position.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct Translation : IComponentData
    {
        public float3 Value;
    }
}
