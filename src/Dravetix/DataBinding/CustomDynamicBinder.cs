/*
 * Drives a ScrollRect as a virtualized list of fixed-size items bound to a data path, with a focus
 * index bound to a second path. After waiting one frame, Start registers both bindings, hands this
 * component to ListDynamicBinding as its view factory, and hooks the scroll and button events.
 * Scroll changes and focus animation set a dirty flag. LateUpdate consumes that flag once per
 * frame: it updates the binding's items, then places each bound view at its index times itemSize.
 * Setting FocusIndex animates the content toward that item; this comes from the binding, the
 * buttons or the end of a drag. Drag ends are also forwarded to the nearest ancestor binder of the
 * same type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravetix.DataBinding
{
    [Binder]
    [AddComponentMenu("Dravetix/DataBinding/Binder/Collection/Custom Dynamic Binder")]
    [RequireComponent(typeof(ScrollRect))]
    public class CustomDynamicBinder : MonoBehaviour, IDynamicViewFactory, IEndDragHandler
    {
        /// <summary>
        /// Chooses the scroll axis, which decides whether offsets run along content y or along
        /// negative content x.
        /// </summary>
        public enum ScrollViewType
        {
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// Data path for the item list, read once in CreateBinding.
        /// </summary>
        public string path;
        /// <summary>
        /// Data path whose value is pushed into FocusIndex.
        /// </summary>
        public string focusPath;
        public GameObject itemPrefab;
        public ScrollViewType viewType = ScrollViewType.Vertical;
        // 焦点转换时间
        public float transitionTime = 0.3f;
        /// <summary>
        /// When true, Start fetches a shared pool for itemPrefab, and CreateViewItem and
        /// ReleaseViewItem use it instead of cachedViewQueue.
        /// </summary>
        public bool usePool = true;
        // 固定尺寸
        public float itemSize;
        /// <summary>
        /// Indicators that OnScrollRectChanged shows or hides depending on whether content remains
        /// before or after the viewport; both must be assigned for either to be updated.
        /// </summary>
        public GameObject prevArrow;
        public GameObject nextArrow;
        /// <summary>
        /// Optional buttons that step the focus back or forward by one item.
        /// </summary>
        public Button prevBtn;
        public Button nextBtn;

        private List<IBinding> bindings;
        /// <summary>
        /// Same object as the first entry of bindings, kept typed for item updates and layout.
        /// </summary>
        private ListDynamicBinding binding;
        private IBinding focusBinding;
        private IDataContext dataContext;
        private ViewPool viewPool;

        private ScrollRect scrollRect;
        private RectTransform content;

        // 当前视图包含的元素索引列表
        private List<int> indexList;
        /// <summary>
        /// Released views kept inactive under content when no pool is used; they are reused before
        /// new ones are instantiated.
        /// </summary>
        private Queue<GameObject> cachedViewQueue;
        /// <summary>
        /// Set by scroll changes and by the focus animation; LateUpdate clears it and refreshes at
        /// most once per frame.
        /// </summary>
        private bool dirtyFlag;
        private int focusIndex;
        /// <summary>
        /// End and start points of the focus animation, in content anchoredPosition space.
        /// </summary>
        private Vector3 targetPosition;
        private Vector3 startPosition;
        // 是否跳转焦点
        private bool focusLerp = false;
        private Vector3 localPosition;
        /// <summary>
        /// Becomes true at the end of Start, once bindings and listeners exist; until then
        /// FocusIndex only stores the index.
        /// </summary>
        private bool initialized = false;

        private float timer;
        /// <summary>
        /// Nearest CustomDynamicBinder above this one, which also receives this binder's end-drag
        /// events.
        /// </summary>
        private CustomDynamicBinder parentBinder;

        /// <summary>
        /// Write-only entry point for the focus binding and the navigation methods: it stores the
        /// index and restarts the animation toward it. Before initialization the target is not
        /// computed; Start computes it later.
        /// </summary>
        public int FocusIndex
        {
            set
            {
                focusIndex = value;
                focusLerp = true;
                if (initialized)
                {
                    UpdateLerpTargetPosition();
                }
            }
        }

        #region 初始化

        /// <summary>
        /// Caches the ScrollRect and its content; if the ScrollRect is absent, content is left
        /// unset.
        /// </summary>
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

            // The bindings are created before initialized is set, so a focus value pushed during
            // registration only records the index.
            CreateBinding();

            if (usePool == true)
            {
                viewPool = ViewPoolManager.Instance.GetPool(itemPrefab);
            }

            scrollRect.onValueChanged.AddListener(OnScrollRectChanged);

            if (prevBtn != null)
            {
                prevBtn.onClick.AddListener(ReduceFouceIndex);
            }

            if (nextBtn != null)
            {
                nextBtn.onClick.AddListener(AddFouceIndex);
            }

            initialized = true;
            // Used by OnEndDrag to forward drag ends to an enclosing binder.
            parentBinder = transform.parent.GetComponentInParent<CustomDynamicBinder>();

            // Starts the animation toward whatever focus index is current, which the binding may
            // have set during CreateBinding.
            focusLerp = true;
            UpdateLerpTargetPosition();
        }

        void OnDestroy()
        {
            // Unregisters both bindings from the data context obtained in CreateBinding.
            BindingUtility.RemoveBinding(bindings, dataContext);
            scrollRect.onValueChanged.RemoveListener(OnScrollRectChanged);
            if (prevBtn != null)
            {
                prevBtn.onClick.RemoveListener(ReduceFouceIndex);
            }

            if (nextBtn != null)
            {
                nextBtn.onClick.RemoveListener(AddFouceIndex);
            }
            // Only views parked in the local queue are destroyed here; pooled views are handed
            // back to the pool instead.
            foreach (var item in cachedViewQueue)
            {
                Destroy(item);
            }
        }

        void AddFouceIndex()
        {
            // Pre-increments the field, then clamps to the last item index before going through
            // the setter; with 5 items and focus 4, the result stays 4.
            FocusIndex = Mathf.Min(++focusIndex, binding.ItemsSource.Count - 1);
        }

        void ReduceFouceIndex()
        {
            // Decrements and floors at 0, so repeated presses at the first item keep the focus at
            // 0.
            FocusIndex = Mathf.Max(--focusIndex, 0);
        }

        private void OnEnable()
        {
            if (initialized == false)
            {
                return;
            }
            // Re-enabling restarts the animation clock, so the content moves again from
            // startPosition to the last computed target over transitionTime.
            focusLerp = true;
            timer = 0;

            if (parentBinder == null)
            {
                // The lookup starts at the parent, because GetComponentInParent would otherwise
                // return this same component. Start does it too, as the first enable comes before
                // it; both need a parent transform.
                parentBinder = transform.parent.GetComponentInParent<CustomDynamicBinder>();
            }
        }

        #endregion

        /// <summary>
        /// The animation runs before the refresh, so a position it sets this frame is laid out in
        /// the same frame.
        /// </summary>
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
            // Any scroll marks the layout dirty; the arrow updates below need both arrows
            // assigned.
            dirtyFlag = true;
            if (prevArrow == null || nextArrow == null)
            {
                return;
            }

            if (viewType == ScrollViewType.Vertical)
            {
                // Scrollable distance; a negative value means the content is shorter than the
                // viewport, so neither arrow is needed. Vertical content runs from y = 0 to y =
                // totalSize, and a 0.01 tolerance counts positions that close to an end as at that
                // end. Example: content 1000 and viewport 300 give totalSize 700, and y = 350
                // shows both arrows.
                float totalSize = content.rect.height - scrollRect.viewport.rect.height;
                if (totalSize < 0)
                {
                    prevArrow.SetActive(false);
                    nextArrow.SetActive(false);
                }
                else
                {
                    if (content.anchoredPosition.y < 0.01f)
                    {
                        prevArrow.SetActive(false);
                        nextArrow.SetActive(true);
                    }
                    else if (content.anchoredPosition.y > totalSize - 0.01f)
                    {
                        prevArrow.SetActive(true);
                        nextArrow.SetActive(false);
                    }
                    else
                    {
                        prevArrow.SetActive(true);
                        nextArrow.SetActive(true);
                    }
                }
            }
            else
            {
                // Same rule along the width, with the ends at x = 0 and x = -totalSize.
                float totalSize = content.rect.width - scrollRect.viewport.rect.width;
                if (totalSize < 0)
                {
                    prevArrow.SetActive(false);
                    nextArrow.SetActive(false);
                }
                else
                {
                    // Horizontal content moves toward negative x as it scrolls forward: x = 0 is
                    // the start.
                    if (content.anchoredPosition.x > -0.01f)
                    {
                        prevArrow.SetActive(false);
                        nextArrow.SetActive(true);
                    }
                    else if (content.anchoredPosition.x < -totalSize + 0.01f)
                    {
                        prevArrow.SetActive(true);
                        nextArrow.SetActive(false);
                    }
                    else
                    {
                        prevArrow.SetActive(true);
                        nextArrow.SetActive(true);
                    }
                }
            }
        }

        void UpdateView()
        {
            // Nothing is laid out until the list binding exists and is bound to data.
            if (binding == null || binding.IsBound == false)
            {
                return;
            }

            // Updates the binding's set of live item views first, so that RefreshView positions
            // the current set.
            binding.UpdateItems();

            RefreshView();
        }

        float GetTotalSize()
        {
            var itemsSource = binding.ItemsSource;
            // Content length along the scroll axis is the item count times itemSize; 12 items of
            // 80 give 960.
            return itemSize * itemsSource.Count;
        }

        /// <summary>
        /// Leading offset of an item from the content start: itemSize added once per preceding
        /// item, with the index capped at the item count. With itemSize 100, index 3 gives 300;
        /// with only 2 items, index 5 is capped to 2 and gives 200. Returns 0 when there is no item
        /// source.
        /// </summary>
        float GetSizeByIndex(int targetIndex)
        {
            if (binding.ItemsSource == null)
            {
                return 0;
            }

            if (targetIndex > binding.ItemsSource.Count)
            {
                targetIndex = binding.ItemsSource.Count;
            }
            
            float offset = 0;
            for (int i = 1; i <= targetIndex; i++)
            {
                offset += itemSize;
            }

            return offset;
        }

        /// <summary>
        /// Finds the first and last items overlapping the viewport by accumulating item ends.
        /// startIndex is the first item whose end passes the scroll position; endIndex is the first
        /// whose end passes the viewport's far edge, or the last item if none does. Example:
        /// itemSize 100, position 150, viewport 300, 10 items: the end 200 sets start 1, and the
        /// end 500 &gt; 450 sets end 4. If the position lies past all items, startIndex stays -1.
        /// </summary>
        void CalculateIndexRange(ref int startIndex, ref int endIndex)
        {
            var itemsSource = binding.ItemsSource;
            startIndex = -1;
            endIndex = itemsSource.Count - 1;
            var rect = scrollRect.viewport.rect;
            // The horizontal position is negated so that, like vertical y, it grows as the content
            // scrolls forward.
            float pos = viewType == ScrollViewType.Vertical ? content.anchoredPosition.y : -content.anchoredPosition.x;
            float totalLength = 0;
            float viewSizeOffset = viewType == ScrollViewType.Vertical ? rect.height : rect.width;

            for (int i = 0; i < itemsSource.Count; i++)
            {
                totalLength += itemSize;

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
            // Runs only while an animation is pending, moving the content by linear interpolation
            // over transitionTime seconds.
            if (focusLerp == true)
            {
                timer += Time.deltaTime;
                if (timer > transitionTime)
                {
                    // On completion, snaps exactly to the target and makes it the next start
                    // point. It also zeroes the velocity, so ScrollRect inertia does not carry the
                    // content away from the focused item.
                    scrollRect.content.anchoredPosition = targetPosition;
                    startPosition = targetPosition;
                    scrollRect.velocity = Vector3.zero;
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
        /// Computes the content position that brings focusIndex to the viewport start, capturing
        /// the current position as the start and resetting the animation clock.
        /// </summary>
        void UpdateLerpTargetPosition()
        {
            // 记录起始点
            startPosition = scrollRect.content.anchoredPosition;

            var contentRect = content.rect;

            float x, y;

            if (viewType == ScrollViewType.Vertical)
            {
                x = 0;
                // The vertical target is the item's leading offset clamped to [0, content height
                // minus viewport height]. With 10 items of 100 and a viewport of 300 the maximum
                // is 700, so focus 8 (offset 800) stops at 700.
                y = GetSizeByIndex(focusIndex);
                y = y < 0 ? 0 : y;
                float maxLength = content.rect.height > scrollRect.viewport.rect.height ? content.rect.height - scrollRect.viewport.rect.height : 0;
                y = y > maxLength ? maxLength : y;
            }
            else
            {
                // The horizontal target is the negated offset clamped to [viewport width minus
                // content width, 0].
                x = -GetSizeByIndex(focusIndex);
                y = 0;
                float minLength = scrollRect.viewport.rect.width < content.rect.width ? scrollRect.viewport.rect.width - content.rect.width : 0;
                x = x < minLength ? minLength : x;
                x = x > 0 ? 0 : x;
            }

            targetPosition = new Vector3(x, y, 0);
            timer = 0;
        }

        /// <summary>
        /// Returns the visible index range. The same list instance is cleared and refilled on each
        /// call, so a caller must not keep it across calls. An empty source gives an empty list.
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

            // Clamping turns an unset start of -1 into 0 and keeps both ends within the item
            // count.
            startIndex = Mathf.Clamp(startIndex, 0, max);
            endIndex = Mathf.Clamp(endIndex, 0, max);

            for (int i = startIndex; i <= endIndex; i++)
            {
                indexList.Add(i);
            }

            return indexList;
        }

        /// <summary>
        /// Resizes the content to the total item length and lays out every bound view by its index.
        /// The cross-axis sizeDelta is 0, so that dimension equals the distance between the
        /// content's anchors.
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

                // 重新设置位置的原因 when Axis == Horizontal，sizeDelta的y会变成负的, anchoredPosition也要重新设置
                if (viewType == ScrollViewType.Vertical)
                {
                    scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, 0);
                }
                else
                {
                    scrollRect.content.anchoredPosition = new Vector2(0, scrollRect.content.anchoredPosition.y);
                }

                // Keeps a running focus animation from jumping back to a position measured before
                // the reset.
                startPosition = scrollRect.content.anchoredPosition;
            }

            var contentRect = content.rect;

            foreach (var kv in binding.BindingDictionary)
            {
                var item = kv.Value;

                float tx, ty, tsx, tsy;

                if (viewType == ScrollViewType.Vertical)
                {
                    tx = contentRect.width / 2;
                    // Items are placed by their centre and span the content's full cross-axis
                    // size. Index 2 with itemSize 100 gets y = -250 in a vertical list, or x = 250
                    // in a horizontal one.
                    ty = -GetSizeByIndex(item.index) - itemSize / 2;
                    tsx = contentRect.width;
                    tsy = itemSize;
                }
                else
                {
                    tx = GetSizeByIndex(item.index) + itemSize / 2;
                    ty = -contentRect.height / 2;
                    tsx = itemSize;
                    tsy = contentRect.height;
                }

                RectTransform rectTransform = item.view.transform as RectTransform;

                var targetPos = new Vector2(tx, ty);
                var targetSize = new Vector2(tsx, tsy);

                // Properties are written only when they differ, avoiding redundant RectTransform
                // changes on each refresh.
                if (targetPos != rectTransform.anchoredPosition)
                {
                    rectTransform.anchoredPosition = targetPos;
                }

                if (targetSize != rectTransform.sizeDelta)
                {
                    rectTransform.sizeDelta = targetSize;
                }

                // Views are named after their data index, which shows the mapping in the
                // hierarchy.
                var name = string.Format("{0} {1}", itemPrefab.name, item.index);
                if (item.view.name != name)
                {
                    item.view.name = name;
                }
            }
        }

        /// <summary>
        /// Registers the list binding, with this component as its view factory, and a focus binding
        /// writing FocusIndex, against the data context found from this transform.
        /// </summary>
        public void CreateBinding()
        {
            binding = new ListDynamicBinding(path, this);
            focusBinding = new Binding(focusPath, this, nameof(FocusIndex));
            bindings = new List<IBinding>(){ binding, focusBinding };

            BindingUtility.AddBinding(bindings, transform, out dataContext);
        }

        /// <summary>
        /// Supplies a view from the shared pool if one was obtained, otherwise from the local queue
        /// or as a new instance. SetParent with worldPositionStays false keeps the view's local
        /// layout values under content.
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
        /// Returns a view to the pool if there is one; otherwise the view is deactivated and parked
        /// in the local queue with a marker name.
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

        /// <summary>
        /// Forwards the drag end to the enclosing binder first, then snaps focus to the nearest
        /// item. Returns without changing focus when the content fits inside the viewport.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (parentBinder != null)
            {
                parentBinder.OnEndDrag(eventData);
            }

            float viewportSize, contentRange;
            if (viewType == ScrollViewType.Vertical)
            {
                contentRange = content.rect.height - scrollRect.viewport.rect.height;
                if (contentRange < 0)
                {
                    return;
                }
                else
                {
                    var pos = scrollRect.content.anchoredPosition.y;
                    // When the overflow is under one item there is no index step to round to, so
                    // scrolling past halfway selects the last item. Otherwise, the position plus
                    // half an item, divided by itemSize and truncated, gives the nearest item: y
                    // 260 with itemSize 100 gives 3.
                    if (contentRange < itemSize && pos > contentRange / 2)
                    {
                        FocusIndex = binding.ItemsSource.Count - 1;
                    }
                    else
                    {
                        FocusIndex = (int)((scrollRect.content.anchoredPosition.y + itemSize * 0.5f) / itemSize);
                    }
                }
            }
            else
            {
                contentRange = content.rect.width - scrollRect.viewport.rect.width;
                if (contentRange < 0)
                {
                    return;
                }
                else
                {
                    var pos = scrollRect.content.anchoredPosition.x;
                    // Same rule with the horizontal position negated; x -140 with itemSize 100
                    // gives focus 1.
                    if (contentRange < itemSize && pos < -contentRange / 2)
                    {
                        FocusIndex = binding.ItemsSource.Count - 1;
                    }
                    else
                    {
                        FocusIndex = (int)((-scrollRect.content.anchoredPosition.x + itemSize * 0.5f) / itemSize);
                    }
                }
            }
        }
    }
}
