// Stand-in for Unity.Entities' BlobAssetReference: shared read-only data (baked clips, say); copies of the reference share one value.
namespace Unity.Entities
{
    public readonly struct BlobAssetReference<T> where T : struct
    {
        private readonly T[] box;

        internal BlobAssetReference(T value)
        {
            box = new[] { value };
        }

        public ref T Value
        {
            get { return ref box[0]; }
        }
    }
}
