// Stand-in for UnityEngine's Plane: a normal and a distance from the origin; the normal's side is positive.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        /// <summary>The plane through inPoint, facing along inNormal (normalized).</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>True when the point is on the side the normal faces.</summary>
        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance > 0f;
        }
    }
}
