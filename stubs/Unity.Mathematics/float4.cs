// Stand-in for Unity.Mathematics' float4: four floats (here the storage of a quaternion).
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
