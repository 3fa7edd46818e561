// Stand-in for Unity.Entities' IComponentData: marks a struct as data an entity can hold.
namespace Unity.Entities
{
    public interface IComponentData
    {
    }
}
