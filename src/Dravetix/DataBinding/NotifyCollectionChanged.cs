using System.Collections;

namespace Dravetix.DataBinding
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Update,
        Reset,
        Close,
    }

    /// <summary>
    /// What changed in an observable collection: the items added, removed or replaced.
    /// </summary>
    public class NotifyCollectionChangedEventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public IList OldItems { get; private set; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems = null, IList oldItems = null)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs args);

    /// <summary>
    /// A collection that tells of its changes.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
