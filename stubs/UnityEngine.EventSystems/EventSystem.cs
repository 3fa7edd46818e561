// Stand-in for UnityEngine.EventSystems' EventSystem: the object that routes pointer events; here raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The Player delivers taps and drags by calling the handlers itself.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>The event system in use: the first one enabled, unless set otherwise.</summary>
        public static EventSystem current { get; set; }

        /// <summary>Clears the list: there is nothing under any pointer to hit.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        protected override void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
