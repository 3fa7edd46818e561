/*
 * ViewPool keeps deactivated instances of one prefab on a stack and hands the last one released
 * back first; ViewPoolManager keeps one pool per prefab reference and makes it on first request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Keeps released views of one prefab for reuse.
    /// </summary>
    public class ViewPool
    {
        private readonly GameObject prefab;
        private readonly Stack<GameObject> released = new Stack<GameObject>();

        public ViewPool(GameObject prefab)
        {
            this.prefab = prefab;
        }

        public GameObject GetViewItem()
        {
            GameObject view = null;
            // Unity's bool test is false for destroyed objects, so released views destroyed since
            // are popped and skipped; if none survive, a new instance is made.
            while (released.Count > 0 && !view)
            {
                view = released.Pop();
            }
            if (!view)
            {
                view = Object.Instantiate(prefab);
            }
            view.SetActive(true);
            return view;
        }

        public void ReleaseViewItem(GameObject view)
        {
            // Deactivating hides the view while it is pooled; GetViewItem activates it again.
            view.SetActive(false);
            released.Push(view);
        }
    }

    public class ViewPoolManager
    {
        public static ViewPoolManager Instance { get { return Nested.instance; } }

        private readonly Dictionary<GameObject, ViewPool> pools = new Dictionary<GameObject, ViewPool>();

        public ViewPool GetPool(GameObject prefab)
        {
            if (!pools.TryGetValue(prefab, out var pool))
            {
                pool = new ViewPool(prefab);
                pools.Add(prefab, pool);
            }
            return pool;
        }

        class Nested
        {
            internal static readonly ViewPoolManager instance = new ViewPoolManager();
        }
    }
}
