// Stand-in for the online game server's session: nothing is connected, so no login is sent.
using UnityEngine;

namespace Dravetix.Server
{
    /// <summary>
    /// The player's session on the online game server.
    /// </summary>
    public class SessionController
    {
        /// <summary>
        /// Logs in with the device's account: not connected, so nothing is sent and no reply
        /// comes.
        /// </summary>
        public void Login()
        {
            Debug.LogWarning("Not connected to a game server: login not sent");
        }
    }
}
