namespace Dravetix.GameEvent
{
    /// <summary>
    /// Takes the game's events for whoever handles them. Nothing in the game handles one yet, so
    /// a queued event is logged and dropped.
    /// </summary>
    public class EventManager
    {
        private static readonly ILogger logger = new UnityLogger(typeof(EventManager));

        private static EventManager instance;
        public static EventManager Instance => instance ?? (instance = new EventManager());

        public void QueueEvent(object gameEvent)
        {
            logger.Info("{0} queued; nothing handles it.", gameEvent.GetType().Name);
        }
    }
}
