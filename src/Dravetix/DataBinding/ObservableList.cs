/*
 * Raises CollectionChanged after each change made through Collection<T>'s overridable hooks, and
 * after Sort; ListDynamicBinding reruns UpdateItems on any event, whatever its Action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A list that tells its list bindings when items are added, removed or replaced.
    /// </summary>
    public class ObservableList<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Sort(Comparison<T> comparison)
        {
            // Items is the List<T> that Collection<T>'s parameterless constructor makes, so the
            // cast holds; sorting can move every item, hence a Reset with no item lists.
            var items = (List<T>)Items;
            items.Sort(comparison);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // The event carries the item but not its index; Add(x) arrives here with index equal
            // to Count.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<T> { item }));
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal, since afterwards the index holds the next item or
            // is out of range.
            var item = this[index];
            base.RemoveItem(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, new List<T> { item }));
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Update, new List<T> { item }, new List<T> { old }));
        }

        protected override void ClearItems()
        {
            // Copied first, because after ClearItems the list is empty and OldItems could not be
            // filled.
            var old = new List<T>(this);
            base.ClearItems();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset, null, old));
        }
    }
}
