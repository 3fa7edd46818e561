using System;
using UnityEngine;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The clock of the game and its server.
    /// </summary>
    public static class TimeUtility
    {
        private static DateTime? origin;

        /// <summary>
        /// The wall-clock time when the game started, moved on by the engine's realtime since
        /// startup, so it runs with the frames the engine has played.
        /// </summary>
        public static DateTime Now()
        {
            float sinceStartup = Time.realtimeSinceStartup;
            if (origin == null)
            {
                origin = DateTime.Now - TimeSpan.FromSeconds(sinceStartup);
            }
            return origin.Value + TimeSpan.FromSeconds(sinceStartup);
        }

        /// <summary>
        /// Moves the clock on to a time it has not reached, so it never runs back behind a saved
        /// time (when the engine's time runs faster than the wall clock, or the wall clock was
        /// set back).
        /// </summary>
        internal static void NotBefore(DateTime time)
        {
            var now = Now();
            if (time > now)
            {
                origin += time - now;
            }
        }
    }
}
