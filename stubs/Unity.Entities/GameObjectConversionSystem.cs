// Stand-in for Unity.Entities' GameObjectConversionSystem: the conversion in progress, as handed to IConvertGameObjectToEntity; nothing here asks anything of it.
namespace Unity.Entities
{
    public sealed class GameObjectConversionSystem
    {
        internal GameObjectConversionSystem()
        {
        }
    }
}
