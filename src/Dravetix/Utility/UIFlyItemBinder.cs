using UnityEngine;

namespace Dravetix.Utility
{
    /// <summary>
    /// The view piece that starts the flights of UIItemFlyManager. Its users only hold it, so it
    /// carries nothing here.
    /// </summary>
    public class UIFlyItemBinder : MonoBehaviour
    {
    }
}
