// Stand-in for UnityEngine's Collider: a shape with a centre and a radius for the plain distance tests of Physics.
namespace UnityEngine
{
    /// <summary>
    /// Each shape counts as a sphere: its world centre and a radius (see PhysicsStep for the
    /// trigger messages). Nothing collides.
    /// </summary>
    public abstract class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private bool m_IsTrigger;

        static Collider()
        {
            PhysicsStep.Hook();
        }

        public bool enabled
        {
            get
            {
                ThrowIfDestroyed();
                return m_Enabled;
            }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The centre of the shape in the object's own space.</summary>
        internal abstract Vector3 LocalCenter { get; }

        /// <summary>The radius of the sphere that stands for the shape, in the object's own units.</summary>
        internal abstract float LocalRadius { get; }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(LocalCenter); }
        }

        /// <summary>The radius scaled by the largest axis of the object's world scale.</summary>
        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.LossyScale;
                return LocalRadius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }

        /// <summary>Takes part in physics: enabled, not destroyed, on an active scene object.</summary>
        internal bool IsLive
        {
            get { return !isDestroyed && m_Enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>True when the two shapes' spheres overlap: their centres are closer than their radii together.</summary>
        internal bool Touches(Vector3 center, float radius)
        {
            return Vector3.Distance(WorldCenter, center) < WorldRadius + radius;
        }
    }
}
