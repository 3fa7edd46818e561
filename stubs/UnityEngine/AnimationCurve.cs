// Stand-in for UnityEngine's AnimationCurve: keys joined by straight lines (no tangents), held flat past either end.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Keys;

        /// <summary>A curve through those keys (kept in time order).</summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        /// <summary>The value at that time: 0 with no keys; the first or last key's value outside them; else linear between the two keys around it.</summary>
        public float Evaluate(float time)
        {
            Keyframe[] all = Keys;
            if (all.Length == 0)
            {
                return 0f;
            }
            if (time <= all[0].time)
            {
                return all[0].value;
            }
            for (int i = 1; i < all.Length; i++)
            {
                if (time <= all[i].time)
                {
                    Keyframe from = all[i - 1];
                    Keyframe to = all[i];
                    float span = to.time - from.time;
                    return span <= 0f ? to.value : Mathf.Lerp(from.value, to.value, (time - from.time) / span);
                }
            }
            return all[all.Length - 1].value;
        }

        private Keyframe[] Keys
        {
            get { return m_Keys ?? (m_Keys = new Keyframe[0]); }
        }
    }
}
