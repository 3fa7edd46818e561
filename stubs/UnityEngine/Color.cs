// Stand-in for UnityEngine's Color: four floats (red, green, blue, alpha) from 0 to 1.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        /// <summary>
        /// Exact comparison in this stub; Unity's == counts two colours as equal when they differ
        /// by no more than a tiny tolerance.
        /// </summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !lhs.Equals(rhs);
        }

        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        public override bool Equals(object other)
        {
            return other is Color c && Equals(c);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        public override string ToString()
        {
            return "RGBA(" + FloatText.Fixed(r, 3) + ", " + FloatText.Fixed(g, 3) + ", " + FloatText.Fixed(b, 3) + ", " + FloatText.Fixed(a, 3) + ")";
        }
    }
}
