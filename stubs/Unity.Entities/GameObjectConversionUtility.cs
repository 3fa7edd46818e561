// Stand-in for Unity.Entities' GameObjectConversionUtility: turns a GameObject hierarchy into one prefab entity of the settings' World.
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    public static class GameObjectConversionUtility
    {
        /// <summary>
        /// A new entity, tagged Prefab (so systems pass it by until it is instantiated), holding the
        /// root's position and rotation as Translation and Rotation, and whatever the hierarchy's
        /// IConvertGameObjectToEntity components add to it (all of them onto this one entity).
        /// </summary>
        public static Entity ConvertGameObjectHierarchy(GameObject root, GameObjectConversionSettings settings)
        {
            EntityManager manager = settings.destinationWorld.EntityManager;
            Entity entity = manager.CreateEntity();
            manager.AddComponentData(entity, new Prefab());
            manager.AddComponentData(entity, new Translation { Value = root.transform.position });
            manager.AddComponentData(entity, new Rotation { Value = root.transform.rotation });
            GameObjectConversionSystem conversionSystem = new GameObjectConversionSystem();
            foreach (IConvertGameObjectToEntity converter in root.GetComponentsInChildren<IConvertGameObjectToEntity>(true))
            {
                converter.Convert(entity, manager, conversionSystem);
            }
            return entity;
        }
    }
}
