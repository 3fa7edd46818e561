// Stand-in for UnityEngine.EventSystems' PointerEventData: where a pointer is and what it is over, as the Player gives it.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        /// <summary>What the pointer is over now (an empty result when nothing is set).</summary>
        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
