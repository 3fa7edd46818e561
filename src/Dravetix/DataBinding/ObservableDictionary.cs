/*
 * Wraps a Dictionary and raises CollectionChanged after each successful Add or Remove, with the
 * one changed entry as a KeyValuePair in a one-item list; lookups and enumeration go straight to
 * the inner dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A dictionary that tells its listeners of each entry added or removed; the changed
    /// entries travel as boxed KeyValuePairs.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => items.Count;
        public ICollection<TKey> Keys => items.Keys;

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before Raise, so a failed add sends no event.
            items.Add(key, value);
            Raise(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), null);
        }

        public bool Remove(TKey key)
        {
            // The old value is read first so the Remove event can report it; a missing key returns
            // false and raises nothing.
            if (!items.TryGetValue(key, out var old))
            {
                return false;
            }
            items.Remove(key);
            Raise(NotifyCollectionChangedAction.Remove, null, new KeyValuePair<TKey, TValue>(key, old));
            return true;
        }

        public bool ContainsKey(TKey key) => items.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// A null argument gives a null list, and a boxed KeyValuePair is never null, so Add fills
        /// only NewItems and Remove only OldItems.
        /// </summary>
        private void Raise(NotifyCollectionChangedAction action, object newItem, object oldItem)
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action,
                newItem == null ? null : new List<object> { newItem },
                oldItem == null ? null : new List<object> { oldItem }));
        }
    }
}
