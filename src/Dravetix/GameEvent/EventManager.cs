namespace Dravetix.GameEvent
{
    /// <summary>
    /// Takes the game's events for whoever handles them. Nothing in the game handles one yet, so
    /// a queued event is logged and dropped.
    /// </summary>
    public class EventManager
    {
        private static readonly ILogger logger = new UnityLogger(typeof(EventManager));

        public static EventManager Instance { get { return Nested.instance; } }

        public void QueueEvent(object gameEvent)
        {
            logger.Info("{0} queued; nothing handles it.", gameEvent.GetType().Name);
        }

        class Nested
        {
            internal static readonly EventManager instance = new EventManager();
        }
    }
}
