// Stand-in extra (not in the package): the values of one component type, kept by entity index, for the EntityManager.
using System;

namespace Unity.Entities
{
    internal abstract class ComponentStore
    {
        internal abstract bool Has(int index);

        internal abstract void Remove(int index);

        /// <summary>Gives the entity at <paramref name="to"/> the value the one at <paramref name="from"/> holds, if it holds one.</summary>
        internal abstract void Copy(int from, int to);

        internal abstract void SetBoxed(int index, object value);
    }

    internal sealed class ComponentStore<T> : ComponentStore
    {
        private T[] values = new T[16];
        private bool[] present = new bool[16];

        internal override bool Has(int index)
        {
            return index < present.Length && present[index];
        }

        /// <summary>The stored value itself, for systems to read and write in place.</summary>
        internal ref T Ref(int index)
        {
            return ref values[index];
        }

        internal void Set(int index, T value)
        {
            if (index >= values.Length)
            {
                int size = Math.Max(values.Length * 2, index + 1);
                Array.Resize(ref values, size);
                Array.Resize(ref present, size);
            }
            values[index] = value;
            present[index] = true;
        }

        internal override void Remove(int index)
        {
            if (Has(index))
            {
                present[index] = false;
                values[index] = default(T);
            }
        }

        internal override void Copy(int from, int to)
        {
            if (Has(from))
            {
                Set(to, values[from]);
            }
        }

        internal override void SetBoxed(int index, object value)
        {
            Set(index, (T)value);
        }
    }
}
