// Stand-in for UnityEngine's Animator: remembers its parameters; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps bool, trigger, float and integer parameters in dictionaries keyed by StringToHash and
    /// animates nothing. Any name or id is stored, while Unity logs a warning for a parameter its
    /// controller does not have. Reads of parameters never set give false or zero. A trigger is
    /// stored as a bool that nothing clears but ResetTrigger.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();

        [SerializeField]
        private AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;

        public AnimatorCullingMode cullingMode
        {
            get { return m_CullingMode; }
            set { m_CullingMode = value; }
        }

        /// <summary>One: the base layer (there are no controllers here to add more).</summary>
        public int layerCount
        {
            get { return 1; }
        }

        /// <summary>A number for a parameter or state name: the same name always gives the same number.</summary>
        public static int StringToHash(string name)
        {
            // FNV-1a over the UTF-16 code units.
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "")
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return m_Bools.TryGetValue(id, out bool value) && value;
        }

        /// <summary>Sets the trigger; with no state machine to use it up, it stays set until ResetTrigger.</summary>
        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_Bools[id] = false;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return m_Floats.TryGetValue(id, out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            m_Integers[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return m_Integers.TryGetValue(id, out int value) ? value : 0;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        /// <summary>Nothing plays here.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }
}
