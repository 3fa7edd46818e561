/*
 * Every update, copies the position and rotation of the UnityEngine.Transform attached to each
 * entity as a managed component into that entity's Translation and Rotation, so the entities
 * follow their GameObjects.
 */
using Unity.Entities;
using Unity.Profiling;
using Unity.Transforms;
using Unity.Mathematics;

public class FollowTransformSystem : SystemBase
{
    EntityQuery m_MovementQuery;

    protected override void OnCreateForCompiler()
    {
        base.OnCreateForCompiler();
        m_MovementQuery = GetEntityQuery(new EntityQueryDesc
        {
            All = new ComponentType[]
            {
                ComponentType.ReadWrite<Translation>(),
                ComponentType.ReadWrite<Rotation>(),
                ComponentType.ReadOnly<UnityEngine.Transform>()
            }
        });

        m_MarkerMethod = new ProfilerMarker("MovementSystem_ForEach");
    }

    private ProfilerMarker m_MarkerMethod;

    // Executed on Main Thread. Schedule jobs here if necessary.
    protected override void OnUpdate()
    {
        // Transform is a managed object, so the loop has to skip Burst and run at once on the main
        // thread instead of being scheduled as a job.
        Entities.WithoutBurst().
        ForEach((ref Translation position, ref Rotation rotation, in UnityEngine.Transform transform) => {
            position.Value = transform.position;
            rotation.Value = transform.rotation;
            }).Run();
    }
}
