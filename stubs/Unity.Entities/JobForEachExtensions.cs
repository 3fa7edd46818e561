// Stand-in for Unity.Entities' JobForEachExtensions: Schedule runs the job at once, on the calling thread, over the entities of the system's World.
using Unity.Jobs;

namespace Unity.Entities
{
    public static class JobForEachExtensions
    {
        /// <summary>Runs Execute for each live entity (not prefabs) holding both components, in index order; the components are changed in place.</summary>
        public static JobHandle Schedule<T0, T1>(this IJobForEachWithEntity<T0, T1> jobData, ComponentSystemBase system, JobHandle dependsOn)
            where T0 : struct, IComponentData
            where T1 : struct, IComponentData
        {
            EntityManager manager = system.world.EntityManager;
            ComponentStore<T0> s0 = manager.Store<T0>();
            ComponentStore<T1> s1 = manager.Store<T1>();
            int position = 0;
            foreach (int index in manager.Matching(s0, s1))
            {
                jobData.Execute(manager.EntityAt(index), position, ref s0.Ref(index), ref s1.Ref(index));
                position++;
            }
            return default(JobHandle);
        }
    }
}
