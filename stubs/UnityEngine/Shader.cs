// Stand-in for UnityEngine's Shader: property ids, and global values kept but drawn with nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds.Add(name, id);
            }
            return id;
        }

        /// <summary>
        /// Global values are only stored here; nothing reads them back or draws with them, unlike
        /// Unity, where shaders use them.
        /// </summary>
        public static void SetGlobalFloat(int nameID, float value)
        {
            globals[nameID] = value;
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            globals[nameID] = value;
        }

        internal static void ResetGlobals()
        {
            globals.Clear();
        }
    }
}
