// Stand-in for Unity.Mathematics' quaternion: a rotation held as a float4, convertible from UnityEngine.Quaternion as in the engine.
using System;

// The package's type names are lower case, as here.
#pragma warning disable CS8981

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion
    {
        public float4 value;

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }

        public static implicit operator quaternion(UnityEngine.Quaternion rotation)
        {
            return new quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
        }
    }
}
