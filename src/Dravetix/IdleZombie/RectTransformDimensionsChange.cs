/*
 * When this object's rect changes size, the component marks the nearest ancestor LayoutGroup's
 * RectTransform for a layout rebuild. If the canvas is already rebuilding layout, the mark is
 * deferred one frame. The ancestor is looked up once and cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
    public   class RectTransformDimensionsChange : MonoBehaviour
    {
        RectTransform layout;
        bool initialized;

        void OnRectTransformDimensionsChange()
        {
            FindLayout();
            if (layout != null)
            {
                if (!CanvasUpdateRegistry.IsRebuildingLayout())
                {
                    LayoutRebuilder.MarkLayoutForRebuild(layout);
                }
                else
                {
                    // During an active layout rebuild the mark is postponed to the next frame, so
                    // it lands outside the current pass.
                    StartCoroutine(DelayedSetDirty(layout));
                }
            }
        }
        System.Collections.IEnumerator DelayedSetDirty(RectTransform rectTransform)
        {
            yield return null;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
        /// <summary>
        /// The lookup runs only once. If no ancestor has a LayoutGroup, layout stays null and later
        /// size changes do nothing, even if the hierarchy changes afterwards.
        /// </summary>
        void FindLayout()
        {
            if (initialized)
                return;
            initialized = true;
            // The search starts at the parent, so a LayoutGroup on this object itself is never
            // chosen.
            for (var rect = transform.parent; rect; rect = rect.parent)
            {
                LayoutGroup layout = rect.GetComponent<LayoutGroup>();
                if (layout != null)
                {
                    this.layout = layout.GetComponent<RectTransform>();
                    return;
                }
            }
        }
    }
}
