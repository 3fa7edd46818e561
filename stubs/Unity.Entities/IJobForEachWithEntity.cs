// Stand-in for Unity.Entities' IJobForEachWithEntity: a job run over each entity holding both components, given the entity and its place in the run.
namespace Unity.Entities
{
    public interface IJobForEachWithEntity<T0, T1>
        where T0 : struct, IComponentData
        where T1 : struct, IComponentData
    {
        void Execute(Entity entity, int index, ref T0 c0, ref T1 c1);
    }
}
