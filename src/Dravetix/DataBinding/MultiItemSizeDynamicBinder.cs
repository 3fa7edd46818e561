/*
 * Drives a ScrollRect as a virtualized list whose items differ in length, bound to a data path,
 * with a focus index bound to a second path. Each source item reports a size type through
 * IDynamicSizeViewItem. That type indexes the itemSize array and, during layout, the offset array.
 * Every length, offset and visible range is recomputed by summing sizes from the first item.
 * Scroll changes, item size-change callbacks and the focus animation set a dirty flag; LateUpdate
 * consumes it once per frame to update the binding and relayout the views.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravetix.DataBinding
{
    [Binder]
    [AddComponentMenu("Dravetix/DataBinding/Binder/Collection/Multi Size Dynamic Binder")]
    [RequireComponent(typeof(ScrollRect))]
    public class MultiItemSizeDynamicBinder : MonoBehaviour, IDynamicViewFactory
    {
        public enum ScrollViewType
        {
            Horizontal,
            Vertical,
        }

        public string path;
        public string focusPath;
        public GameObject itemPrefab;
        public ScrollViewType viewType = ScrollViewType.Vertical;
        // 焦点转换时间
        public float transitionTime = 0.3f;
        public bool usePool = true;
        // 固定尺寸
        public float[] itemSize;
        /// <summary>
        /// Per-size-type shift added to an item's y position in RefreshView; when non-empty, it
        /// needs an entry for every size type in use.
        /// </summary>
        public float[] offset;

        private List<IBinding> bindings;
        private ListDynamicBinding binding;
        private IBinding focusBinding;
        private IDataContext dataContext;
        private ViewPool viewPool;

        private ScrollRect scrollRect;
        private RectTransform content;

        // 当前视图包含的元素索引列表
        private List<int> indexList;
        private Queue<GameObject> cachedViewQueue;
        private bool dirtyFlag;
        private int focusIndex;
        private Vector3 targetPosition;
        private Vector3 startPosition;
        // 是否跳转焦点
        private bool focusLerp = false;
        private Vector3 localPosition;
        private bool initialized = false;
        
        private float timer;

        public int FocusIndex
        {
            set
            {
                // Assigning the current index is ignored, so a repeated value does not restart the
                // animation.
                if (focusIndex == value)
                {
                    return;
                }

                focusIndex = value;
                focusLerp = true;
                if (initialized)
                {
                    UpdateLerpTargetPosition();
                }
            }
        }

        #region 初始化

        void Awake()
        {
            indexList = new List<int>();
            cachedViewQueue = new Queue<GameObject>();
            
            scrollRect = GetComponent<ScrollRect>();

            if (scrollRect == null)
            {
                Debug.LogError("Require ScrollRect Component", gameObject);
                return;
            }

            content = scrollRect.content;
        }

        IEnumerator Start()
        {
            yield return null; // 等待一帧，保证布局完成

            CreateBinding();

            if (usePool == true)
            {
                viewPool = ViewPoolManager.Instance.GetPool(itemPrefab);
            }

            scrollRect.onValueChanged.AddListener(OnScrollRectChanged);
            
            // Set after the bindings exist; a focus value pushed during registration is only
            // stored, and the call below computes its target.
            initialized = true;

            focusLerp = true;
            UpdateLerpTargetPosition();
        }

        void OnDestroy()
        {
            // Unregisters both bindings and the scroll listener, and destroys views parked in the
            // local queue.
            BindingUtility.RemoveBinding(bindings, dataContext);
            scrollRect.onValueChanged.RemoveListener(OnScrollRectChanged);
            foreach (var item in cachedViewQueue)
            {
                Destroy(item);
            }
        }

        private void OnEnable()
        {
            if (initialized == false)
            {
                return;
            }
            // Re-enabling restarts the animation clock toward the last computed target.
            focusLerp = true;
            timer = 0;
        }

        #endregion

        void LateUpdate()
        {
            // Content Pos 改变 同步
            UpdateLerpTask();

            // 刷新界面
            if (dirtyFlag == true)
            {
                dirtyFlag = false;
                UpdateView();
            }
        }

        private void OnScrollRectChanged(Vector2 pos)
        {
            // Only marks the layout dirty; this binder has no arrows or drag snapping.
            dirtyFlag = true;
        }

        void UpdateView()
        {
            if (binding == null || binding.IsBound == false)
            {
                return;
            }

            binding.UpdateItems();

            RefreshView();
        }

        /// <summary>
        /// Total content length is the sum of each item's size. With itemSize {80, 120} and size
        /// types 0, 1, 0, it gives 280.
        /// </summary>
        float GetTotalSize()
        {
            var itemsSource = binding.ItemsSource;
            float offset = 0;
            int sizeIndex = 0;
            for (int i = 0; i < itemsSource.Count; i++)
            {
                offset += GetItemSize(i, ref sizeIndex);
            }
            return offset;
        }

        /// <summary>
        /// Leading offset of item targetIndex: the sum of the sizes of items 0 to targetIndex - 1.
        /// With the example above, index 2 gives 200. Because GetItemSize caps indices at the last
        /// item, indices past the end add the last item's size again.
        /// </summary>
        float GetSizeByIndex(int targetIndex)
        {
            var itemsSource = binding.ItemsSource;

            float offset = 0;
            int tSizeIndex = 0;
            for (int i = 1; i <= targetIndex; i++)
            {
                offset += GetItemSize(i - 1, ref tSizeIndex);
            }

            return offset;
        }

        /// <summary>
        /// Assigned as each scanned item's size-change callback, so a change triggers a relayout on
        /// the next LateUpdate.
        /// </summary>
        void OnItemSizeChanged()
        {
            dirtyFlag = true;
        }

        /// <summary>
        /// Size of one item, taken from its size type. The index is capped to the last item. A
        /// negative index (which includes an empty source), an item not implementing
        /// IDynamicSizeViewItem, or a size type outside itemSize yields 0 and leaves sizeIndex
        /// unchanged. On success, sizeIndex receives the size type, which RefreshView uses to pick
        /// the offset entry.
        /// </summary>
        float GetItemSize(int sourceIndex, ref int sizeIndex)
        {
            if (sourceIndex >= binding.ItemsSource.Count)
            {
                sourceIndex = binding.ItemsSource.Count - 1;
            }

            if (sourceIndex < 0)
            {
                return 0;
            }

            var item = binding.ItemsSource[sourceIndex] as IDynamicSizeViewItem;

            if (item == null)
            {
                return 0;
            }

            int sizeTypeIndex = item.ItemSizeIndex;

            if (sizeTypeIndex >= itemSize.Length)
            {
                return 0;
            }
            else if (sizeTypeIndex < 0)
            {
                return 0;
            }
            else
            {
                sizeIndex = sizeTypeIndex;
                return itemSize[sizeTypeIndex];
            }
        }

        void CalculateIndexRange(ref int startIndex, ref int endIndex)
        {
            var itemsSource = binding.ItemsSource;
            startIndex = -1;
            endIndex = itemsSource.Count - 1;
            var rect = scrollRect.viewport.rect;
            float pos = viewType == ScrollViewType.Vertical ? content.anchoredPosition.y : -content.anchoredPosition.x;
            float totalLength = 0;
            float viewSizeOffset = viewType == ScrollViewType.Vertical ? rect.height : rect.width;
            int sizeIndex = 0;

            // Visible range from accumulated item ends, with per-item sizes. The scan also hooks
            // each item's size-change callback, but only up to the item that ends the range.
            for (int i = 0; i < itemsSource.Count; i++)
            {
                (itemsSource[i] as IDynamicSizeViewItem)?.OnItemSizeChanged = OnItemSizeChanged;

                totalLength += GetItemSize(i, ref sizeIndex);

                if (totalLength > pos && startIndex == -1)
                {
                    startIndex = i;
                }

                if (totalLength > pos + viewSizeOffset)
                {
                    endIndex = i;
                    break;
                }
            }
        }

        void UpdateLerpTask()
        {
            if (focusLerp == true)
            {
                timer += Time.deltaTime;
                if (timer > transitionTime)
                {
                    scrollRect.content.anchoredPosition = targetPosition;
                    dirtyFlag = true;
                    focusLerp = false;
                }
                else
                {
                    scrollRect.content.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, Mathf.Clamp01(timer / transitionTime));
                    dirtyFlag = true;
                }
                
            }
        }

        /// <summary>
        /// Computes the animation target for focusIndex and restarts the clock from the current
        /// position. Vertically, the target puts the item's leading edge at the viewport's middle,
        /// floored at 0: offset 500 with viewport 300 gives 350. Horizontally, it aligns the item's
        /// leading edge with the viewport start. The cross-axis coordinate is kept from the current
        /// position.
        /// </summary>
        void UpdateLerpTargetPosition()
        {
            // 记录起始点
            startPosition = scrollRect.content.anchoredPosition;

            var contentRect = content.rect;

            int sizeIndex = 0;
            float itemSize = GetItemSize(focusIndex, ref sizeIndex);

            float tx, ty;

            if (viewType == ScrollViewType.Vertical)
            {
                tx = startPosition.x;
                ty = GetSizeByIndex(focusIndex) - scrollRect.viewport.rect.height * 0.5f;
                ty = ty < 0 ? 0 : ty;
            }
            else
            {
                // The content moves toward negative x as it scrolls forward.
                tx = -GetSizeByIndex(focusIndex);
                ty = startPosition.y;
            }

            targetPosition = new Vector3(tx, ty, 0);
            timer = 0;
        }

        /// <summary>
        /// Visible index range, returned in a reused list cleared on each call; empty when the
        /// source has no items.
        /// </summary>
        public List<int> GetDynamicList()
        {
            indexList.Clear();

            var viewportRect = scrollRect.viewport.rect;
            int startIndex = 0;
            int endIndex = 0;
            if (binding.Count == 0)
            {
                return indexList;
            }

            CalculateIndexRange(ref startIndex, ref endIndex);

            int max = binding.Count - 1;

            // Clamping maps an unset start of -1 to 0 and keeps both ends within range.
            startIndex = Mathf.Clamp(startIndex, 0, max);
            endIndex = Mathf.Clamp(endIndex, 0, max);

            for (int i = startIndex; i <= endIndex; i++)
            {
                indexList.Add(i);
            }

            return indexList;
        }

        /// <summary>
        /// Sets the content length to the summed item sizes without resetting the scroll position,
        /// then positions each bound view by its leading offset and its own size.
        /// </summary>
        public void RefreshView()
        {
            var totalSize = GetTotalSize();
            Vector2 newContentSize;

            if (viewType == ScrollViewType.Vertical)
            {
                newContentSize = new Vector2(0, totalSize);
            }
            else
            {
                newContentSize = new Vector2(totalSize, 0);
            }

            if (content.sizeDelta != newContentSize)
            {
                content.sizeDelta = newContentSize;
            }


            var contentRect = content.rect;
            int sizeIndex = 0;
            float itemSize;

            foreach (var kv in binding.BindingDictionary)
            {
                var item = kv.Value;

                // Also sets sizeIndex to this item's size type, which selects its offset entry
                // below; a failed lookup leaves the previous value.
                itemSize = GetItemSize(item.index, ref sizeIndex);

                float tx, ty, tsx, tsy;

                if (viewType == ScrollViewType.Vertical)
                {
                    // Centre placement: an item at offset 200 with size 120 is centred at y = -260
                    // in a vertical list, spanning the content's width.
                    tx = contentRect.width / 2;
                    ty = -GetSizeByIndex(item.index) - itemSize / 2;
                    tsx = contentRect.width;
                    tsy = itemSize;
                }
                else
                {
                    tx = GetSizeByIndex(item.index) + itemSize / 2;
                    ty = contentRect.height / 2;
                    tsx = itemSize;
                    tsy = contentRect.height;
                }

                RectTransform rectTransform = item.view.transform as RectTransform;

                var transformOffset = 0f;
                // The offset entry for the item's size type is added to y only; it is skipped when
                // offset is empty.
                if (offset.Length > 0)
                {
                    transformOffset = offset[sizeIndex];
                }
                var targetPos = new Vector2(tx, ty);
                var targetSize = new Vector2(tsx, tsy);

                if (targetPos != rectTransform.anchoredPosition)
                {
                    rectTransform.anchoredPosition = new Vector2(tx, ty + transformOffset);
                }

                if (targetSize != rectTransform.sizeDelta)
                {
                    rectTransform.sizeDelta = targetSize;
                }

                // The view is renamed with its data index only when the name differs.
                var name = string.Format("{0} {1}", itemPrefab.name, item.index);
                if (item.view.name != name)
                {
                    item.view.name = name;
                }
            }
        }

        /// <summary>
        /// Registers the list binding, with this component as its view factory, and a focus binding
        /// writing FocusIndex.
        /// </summary>
        public void CreateBinding()
        {
            binding = new ListDynamicBinding(path, this);
            focusBinding = new Binding(focusPath, this, nameof(FocusIndex));
            bindings = new List<IBinding>() { binding, focusBinding };

            BindingUtility.AddBinding(bindings, transform, out dataContext);
        }

        /// <summary>
        /// Gets a view from the pool when one was obtained, otherwise from the local queue or as a
        /// new instance, reactivated and parented under content with its local values kept.
        /// </summary>
        public GameObject CreateViewItem()
        {
            GameObject go = null;
            if (viewPool != null)
            {
                go = viewPool.GetViewItem();
            }
            else
            {
                if (cachedViewQueue.Count == 0)
                {
                    go = Instantiate(itemPrefab);
                }
                else
                {
                    go = cachedViewQueue.Dequeue();
                }

                if (go.activeSelf == false)
                {
                    go.SetActive(true);
                }
            }

            go.transform.SetParent(content, false);

            return go;
        }

        /// <summary>
        /// Returns a view to the pool, or deactivates it into the local queue with a marker name.
        /// </summary>
        public void ReleaseViewItem(GameObject viewItem)
        {
            if (viewPool != null)
            {
                viewPool.ReleaseViewItem(viewItem);
            }
            else
            {
                cachedViewQueue.Enqueue(viewItem);
                viewItem.SetActive(false);
                viewItem.name = string.Format("{0} (cached)", itemPrefab.name);
            }
        }
    }
}
