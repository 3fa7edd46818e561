namespace Dravetix.GameEvent
{
    /// <summary>
    /// Asks for the GM (debug) toolset to open.
    /// </summary>
    public class GMToolsetEvent
    {
    }
}
