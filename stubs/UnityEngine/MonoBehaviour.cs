// Stand-in for UnityEngine's MonoBehaviour: the base of game scripts, with coroutines and delayed calls.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the engine steps it on from there.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        /// <summary>Calls the method of that name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            InvokeScheduler.Add(this, methodName, time, 0f);
        }

        /// <summary>Calls the method of that name after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            InvokeScheduler.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            InvokeScheduler.Cancel(this, methodName);
        }
    }
}
