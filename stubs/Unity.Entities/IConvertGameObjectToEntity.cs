// Stand-in for Unity.Entities' IConvertGameObjectToEntity: a component on a converted GameObject that adds its own data to the entity made for it.
namespace Unity.Entities
{
    public interface IConvertGameObjectToEntity
    {
        void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem);
    }
}
