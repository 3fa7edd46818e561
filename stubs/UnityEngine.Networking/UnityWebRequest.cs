// Stand-in for UnityEngine.Networking's UnityWebRequest: there is no network, so every request ends with a connection error.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private const string NoConnection = "Cannot connect to destination host";

        private bool failed;

        private UnityWebRequest()
        {
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { downloadHandler = new DownloadHandler() };
        }

        public DownloadHandler downloadHandler { get; private set; }

        /// <summary>Null until the request ends; then the connection error.</summary>
        public string error
        {
            get { return failed ? NoConnection : null; }
        }

        public bool isNetworkError
        {
            get { return failed; }
        }

        public bool isHttpError
        {
            get { return false; }
        }

        /// <summary>The request ends at the end of this frame, so a coroutine waiting on it goes on the next.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(this);
        }

        internal void Fail()
        {
            failed = true;
        }
    }
}
