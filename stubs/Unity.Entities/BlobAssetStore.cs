// Stand-in for Unity.Entities' BlobAssetStore: where conversion would share blob data between prefabs; the game passes none.
namespace Unity.Entities
{
    public sealed class BlobAssetStore
    {
    }
}
