/*
 * On each left mouse click, converts the prefab hierarchy into an entity in the default world and
 * instantiates count copies of it with animation data.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using Unity.Transforms;

public class TimeSpawner : MonoBehaviour
{
    public GameObject prefab;
    public int count;

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Spawn();
        }
    }

    private void Spawn()
    {
        GameObjectConversionSettings setting = GameObjectConversionSettings.FromWorld(World.DefaultGameObjectInjectionWorld, null);
        var entity = GameObjectConversionUtility.ConvertGameObjectHierarchy(prefab, setting);

        EntityManager manager = World.DefaultGameObjectInjectionWorld.EntityManager;
        // Copies sit 1.3 units apart along this object's local x axis, e.g. the third (x = 2) at
        // local (2.6, 0, 0) converted to world space. Each copy gets this spawner's Transform
        // attached, and Loop stays at its default false, so clip 1 plays once.
        for (int x = 0; x < count; x++)
        {
            var instance = manager.Instantiate(entity);
            var vector = new float3(x * 1.3f, 0, 0);
            var position = transform.TransformPoint(vector);
            manager.SetComponentData(instance, new Translation { Value = position });
            manager.AddComponentObject(instance, transform);

            manager.AddComponentData(instance, new InstanceAnimation {
                ClipIndex = 1,
                IsFirstFrame = true,
                Speed = 1.0f });
        }
    }
}
