using System.Collections;
using UnityEngine;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// A coroutine wait that ignores the time scale: it ends once the given real seconds have
    /// passed.
    /// </summary>
    public class WaitForRealSeconds : IEnumerator
    {
        private readonly float endTime;

        public WaitForRealSeconds(float seconds)
        {
            endTime = Time.realtimeSinceStartup + seconds;
        }

        public object Current => null;

        public bool MoveNext()
        {
            return Time.realtimeSinceStartup < endTime;
        }

        public void Reset()
        {
        }
    }
}
