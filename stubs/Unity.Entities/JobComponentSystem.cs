// Stand-in for Unity.Entities' JobComponentSystem: a system whose OnUpdate schedules jobs; here jobs run as they are scheduled, so the handles carry nothing.
using Unity.Jobs;

namespace Unity.Entities
{
    public abstract class JobComponentSystem : ComponentSystemBase
    {
        protected abstract JobHandle OnUpdate(JobHandle inputDeps);

        internal override void Update()
        {
            OnUpdate(default(JobHandle));
        }
    }
}
