// Stand-in for Unity.Mathematics' float3: three floats, convertible to and from UnityEngine.Vector3 as in the engine.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator float3(UnityEngine.Vector3 vector)
        {
            return new float3(vector.x, vector.y, vector.z);
        }

        public static implicit operator UnityEngine.Vector3(float3 vector)
        {
            return new UnityEngine.Vector3(vector.x, vector.y, vector.z);
        }
    }
}
