// Stand-in for the online game server's client service: nothing is connected, so no request is sent and no reply comes.
using System;
using UnityEngine;

namespace Dravetix.Server
{
    /// <summary>
    /// Sends the online game server's requests and raises its replies.
    /// </summary>
    public class ClientNetworkService
    {
        private static ClientNetworkService instance;
        public static ClientNetworkService Instance => instance ?? (instance = new ClientNetworkService());

        private readonly RemoteServerService serverService = new RemoteServerService();

        public event Action<LoginResult, LoginReplyMessage> ReplyLoginEvent
        {
            add { }
            remove { }
        }

        public event Action<AccountResult> ReplyCreateAccountEvent
        {
            add { }
            remove { }
        }

        public event Action<int> ReplyGetServerVersionEvent
        {
            add { }
            remove { }
        }

        public RemoteServerService ServerService => serverService;
    }

    /// <summary>
    /// The requests of the online game server.
    /// </summary>
    public class RemoteServerService
    {
        public void GetServerVersion()
        {
            NotSent(nameof(GetServerVersion));
        }

        public void CreateAccount(AccountArgs args)
        {
            NotSent(nameof(CreateAccount));
        }

        public void SetPlatformInfo(PlatformInfo info)
        {
            NotSent(nameof(SetPlatformInfo));
        }

        private static void NotSent(string request)
        {
            Debug.LogWarningFormat("Not connected to a game server: {0} not sent", request);
        }
    }
}
