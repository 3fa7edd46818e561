namespace Dravetix.LocalServer
{
    /// <summary>
    /// The version file (Version.json) beside the saves: which save format wrote them.
    /// </summary>
    public class Version
    {
        public string saveVersion;
    }
}
