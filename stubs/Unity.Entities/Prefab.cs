// Stand-in for Unity.Entities' Prefab tag: a converted prefab's entity; systems pass it by, and Instantiate leaves the tag off the copy.
namespace Unity.Entities
{
    public struct Prefab : IComponentData
    {
    }
}
