// Stand-in for Unity.Entities' BlobArray: an array inside blob data.
namespace Unity.Entities
{
    public readonly struct BlobArray<T> where T : struct
    {
        private readonly T[] items;

        internal BlobArray(T[] items)
        {
            this.items = items;
        }

        public int Length
        {
            get { return items == null ? 0 : items.Length; }
        }

        public ref T this[int index]
        {
            // Here an out-of-range index always throws; Unity checks only when collections safety
            // checks are enabled.
            get { return ref items[index]; }
        }
    }
}
