// Stand-in for UnityEngine's Rect: a position and a size.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Plain public fields here, where Unity's Rect has properties, and there are no xMin, xMax,
    /// center or Contains members.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Equals(Rect other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        }

        public override bool Equals(object other)
        {
            return other is Rect r && Equals(r);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, width, height);
        }

        public override string ToString()
        {
            return "(x:" + FloatText.Fixed(x, 2) + ", y:" + FloatText.Fixed(y, 2) + ", width:" + FloatText.Fixed(width, 2) + ", height:" + FloatText.Fixed(height, 2) + ")";
        }
    }
}
