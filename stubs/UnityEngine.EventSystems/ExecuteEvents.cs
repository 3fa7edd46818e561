// Stand-in for UnityEngine.EventSystems' ExecuteEvents: calls an event on the handlers of an object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = CallPointerClick;

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_PointerClickHandler; }
        }

        /// <summary>Calls the function on each handler of type T among the object's running components; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            List<T> handlers = new List<T>();
            foreach (T handler in target.GetComponents<T>())
            {
                if (!(handler is Behaviour behaviour) || behaviour.enabled)
                {
                    handlers.Add(handler);
                }
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
            return handlers.Count > 0;
        }

        private static void CallPointerClick(IPointerClickHandler handler, BaseEventData eventData)
        {
            // Event data that is not a PointerEventData reaches the handler as null in this stub,
            // unlike Unity, whose ExecuteEvents throws an ArgumentException for it instead.
            handler.OnPointerClick(eventData as PointerEventData);
        }
    }
}
