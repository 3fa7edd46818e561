// Stand-in for the online game server's connection: there is no server to connect to, so a connection never comes up.
using System;
using UnityEngine;

namespace Dravetix.Server
{
    /// <summary>
    /// The client's connection to the online game server.
    /// </summary>
    public class ConnectionController
    {
        private static ConnectionController instance;
        public static ConnectionController Instance => instance ?? (instance = new ConnectionController());

        private readonly SessionController sessionController = new SessionController();

        /// <summary>
        /// Raised once connected: never here.
        /// </summary>
        public event Action Connected
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raised when a connection attempt runs out of time: never here, since Connect fails at
        /// once.
        /// </summary>
        public event Action ConnectionTimeout
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Set when the client plays offline, so it no longer tries to connect.
        /// </summary>
        public bool DisableNetwork { get; set; }

        public SessionController SessionController => sessionController;

        /// <summary>
        /// Starts connecting; false when the attempt can't start, which is always the case here.
        /// </summary>
        public bool Connect()
        {
            Debug.Log("No game server to connect to");
            return false;
        }

        /// <summary>
        /// Closes the connection: there is none.
        /// </summary>
        public void Disconnect()
        {
        }
    }
}
