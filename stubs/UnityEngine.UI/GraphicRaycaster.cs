// Stand-in for UnityEngine.UI's GraphicRaycaster: finds the UI under a pointer in the engine; here it only holds its switch.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
