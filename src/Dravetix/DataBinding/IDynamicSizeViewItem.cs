/*
 * Lets a view item expose a size index and a callback slot for size changes.
 */
using System;

namespace Dravetix.DataBinding
{
    public interface IDynamicSizeViewItem
    {
        int ItemSizeIndex { get; }

        Action OnItemSizeChanged { get; set; }
    }
}
