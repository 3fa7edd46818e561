/*
 * Stores a fixed count of bools at one bit each in an int array. The indexer range-checks the
 * index, then reads or writes a single bit, and SetAll fills whole ints at once.
 */
using System;

namespace Dravetix
{
    /// <summary>
    /// A fixed number of bits packed 32 to an int.
    /// </summary>
    public class BitArraySlim
    {
        private readonly int[] bits;
        private readonly int length;

        public BitArraySlim(int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            this.length = length;
            // Rounds up to whole ints: length 33 needs (33 + 31) / 32 = 2 ints, and length 0 gives
            // an empty array.
            bits = new int[(length + 31) / 32];
        }

        public bool this[int index]
        {
            get
            {
                CheckIndex(index);
                // index >> 5 picks the int and index & 31 picks the bit in it, so index 37 reads
                // bit 5 of int 1.
                return (bits[index >> 5] & (1 << (index & 31))) != 0;
            }
            set
            {
                CheckIndex(index);
                if (value)
                {
                    bits[index >> 5] |= 1 << (index & 31);
                }
                else
                {
                    bits[index >> 5] &= ~(1 << (index & 31));
                }
            }
        }

        public void SetAll(bool value)
        {
            // -1 has all 32 bits set, so one assignment sets every bit of an int.
            int fill = value ? -1 : 0;
            for (int i = 0; i < bits.Length; i++)
            {
                bits[i] = fill;
            }
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= length)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
    }
}
