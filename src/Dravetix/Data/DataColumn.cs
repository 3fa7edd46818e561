using System.Collections.Generic;

namespace Dravetix.Data
{
    /// <summary>
    /// One column of a table, one value per level, written in the data as a plain JSON array.
    /// </summary>
    public class DataColumn<T> : List<T>
    {
        /// <summary>
        /// The value at a level, clamped into the column: -1 (an unbuilt floor) reads the first
        /// value and a level past the end reads the last one. An empty column gives default(T).
        /// </summary>
        public T GetValue(int level)
        {
            if (Count == 0)
            {
                return default(T);
            }
            if (level < 0)
            {
                return this[0];
            }
            if (level >= Count)
            {
                return this[Count - 1];
            }
            return this[level];
        }
    }
}
