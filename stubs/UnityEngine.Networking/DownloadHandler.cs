// Stand-in for UnityEngine.Networking's DownloadHandler: it never receives anything, so its text is null.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text
        {
            get { return null; }
        }
    }
}
