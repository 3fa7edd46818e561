using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Makes and releases the views of a bound list's items.
    /// </summary>
    public interface IDynamicViewFactory
    {
        GameObject CreateViewItem();

        void ReleaseViewItem(GameObject viewItem);

        /// <summary>
        /// The indexes of the items that need a view now, such as the visible ones.
        /// </summary>
        List<int> GetDynamicList();

        /// <summary>
        /// Lays the views out again, as the list's size or items have changed.
        /// </summary>
        void RefreshView();
    }

    /// <summary>
    /// Binds a path to a list and keeps one view, with the item as its DataContext's source, for
    /// each index its factory asks for.
    /// </summary>
    public class ListDynamicBinding : IBinding
    {
        public class ViewItem
        {
            public int index;
            public GameObject view;
        }

        private readonly Binding listBinding;
        private readonly IDynamicViewFactory factory;
        private readonly Dictionary<int, ViewItem> bindingDictionary = new Dictionary<int, ViewItem>();
        private bool bound;

        public ListDynamicBinding(string path, IDynamicViewFactory factory)
        {
            listBinding = new Binding(path, this, nameof(ItemsSource));
            this.factory = factory;
        }

        private IList itemsSource;

        /// <summary>
        /// The bound list; while it is an observable one, its changes update the views at once.
        /// </summary>
        public IList ItemsSource
        {
            get { return itemsSource; }
            private set
            {
                if (itemsSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged list)
                {
                    list.CollectionChanged += OnCollectionChanged;
                }
            }
        }

        public bool IsBound => bound && ItemsSource != null;

        public int Count => ItemsSource?.Count ?? 0;

        public Dictionary<int, ViewItem> BindingDictionary => bindingDictionary;

        public void Bind(object source)
        {
            bound = true;
            listBinding.Bind(source);
        }

        public void Unbind()
        {
            bound = false;
            listBinding.Unbind();
            ItemsSource = null;
            UpdateItems();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateItems();
            factory.RefreshView();
        }

        /// <summary>
        /// Releases the views of the indexes no longer asked for, makes those newly asked for, and
        /// hands each view the item now at its index.
        /// </summary>
        public void UpdateItems()
        {
            var wanted = IsBound ? factory.GetDynamicList() : new List<int>();
            foreach (var index in new List<int>(bindingDictionary.Keys))
            {
                if (!wanted.Contains(index) || index >= Count)
                {
                    factory.ReleaseViewItem(bindingDictionary[index].view);
                    bindingDictionary.Remove(index);
                }
            }
            foreach (var index in wanted)
            {
                if (index >= Count)
                {
                    continue;
                }
                if (!bindingDictionary.TryGetValue(index, out var item))
                {
                    item = new ViewItem { index = index, view = factory.CreateViewItem() };
                    bindingDictionary.Add(index, item);
                }
                var context = item.view.GetComponent<DataContext>() ?? item.view.AddComponent<DataContext>();
                if (context.Source != ItemsSource[index])
                {
                    context.Source = ItemsSource[index];
                }
            }
        }
    }
}
