// Stand-in for UnityEngine's WaitForSecondsRealtime: a coroutine waits that many seconds of unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntil = -1.0;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                // The wait starts when the coroutine first asks, and the instruction can be used again after.
                if (waitUntil < 0.0)
                {
                    waitUntil = Time.UnscaledSeconds + waitTime;
                }
                if (Time.UnscaledSeconds + Time.Tolerance < waitUntil)
                {
                    return true;
                }
                waitUntil = -1.0;
                return false;
            }
        }
    }
}
