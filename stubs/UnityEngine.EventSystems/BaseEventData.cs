// Stand-in for UnityEngine.EventSystems' BaseEventData: the data an event carries, from the event system that sent it.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
