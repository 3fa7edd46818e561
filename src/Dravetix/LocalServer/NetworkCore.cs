namespace Dravetix.LocalServer
{
    /// <summary>
    /// Connects the client to a game server. There is no network here: either way the client
    /// talks to the local game server, and a remote address is only logged.
    /// </summary>
    public class NetworkCore
    {
        private static readonly ILogger logger = new UnityLogger(typeof(NetworkCore));

        public static NetworkCore Instance { get { return Nested.instance; } }

        /// <summary>
        /// Points the client at the local game server and starts the time service.
        /// </summary>
        public void Init()
        {
            ClientService.Instance.ServerService = LocalServerService.Instance;
            _ = TimeService.Instance;
        }

        public void Init(string ip, int port)
        {
            logger.Warn("No network to reach {0}:{1}; the local game server answers.", ip, port);
            Init();
        }

        class Nested
        {
            internal static readonly NetworkCore instance = new NetworkCore();
        }
    }
}
