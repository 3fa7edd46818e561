// Stand-in for Unity.Entities' GameObjectConversionSettings: the World a GameObject is converted into.
namespace Unity.Entities
{
    public sealed class GameObjectConversionSettings
    {
        internal World destinationWorld;

        public static GameObjectConversionSettings FromWorld(World destinationWorld, BlobAssetStore blobAssetStore)
        {
            return new GameObjectConversionSettings { destinationWorld = destinationWorld };
        }
    }
}
