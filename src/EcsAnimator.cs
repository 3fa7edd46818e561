/*
 * Ties this GameObject to one ECS entity spawned from a converted prefab, with this GameObject's
 * Transform attached and an InstanceAnimation looping clip 0. Spawn stores the entity, the manager
 * and a copy of that component, so it must run before ChangeAnimation, and OnDestroy destroys the
 * entity once one exists.
 */
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using Unity.GPUAnimation;

public class EcsAnimator : MonoBehaviour
{
    public GameObject prefab;
    private Entity entity;
    private EntityManager manager;
    private InstanceAnimation animation;


    public void Spawn(Entity ecsPrefab)
    {
        EntityManager manager = World.DefaultGameObjectInjectionWorld.EntityManager;
        entity = manager.Instantiate(ecsPrefab);
        var vector = new Unity.Mathematics.float3(1, 1, 1);
        manager.SetComponentData(entity, new Translation { Value = vector });
        manager.AddComponentObject(entity, transform);

        animation = new InstanceAnimation
        {
            ClipIndex = 0,
            IsFirstFrame = true,
            Speed = 1.0f,
            Loop = true
        };
        manager.AddComponentData(entity, animation);
        this.manager = manager;
    }

    public void ChangeAnimation(int index, bool loop=true)
    {
        // Only the kept copy is edited, and it still holds IsFirstFrame true from Spawn, so
        // writing it back makes the animation system restart the new clip at time 0.
        animation.ClipIndex = index;
        animation.Loop = loop;
        manager.SetComponentData(entity, animation);
    }
    

    void OnDestroy()
    {
        if (entity != Entity.Null)
        {
            manager.DestroyEntity(entity);
        }
    }
}
