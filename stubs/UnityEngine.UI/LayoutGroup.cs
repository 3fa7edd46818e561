// Stand-in for UnityEngine.UI's LayoutGroup: the base of the components that lay out their children; nothing is laid out here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }
}
