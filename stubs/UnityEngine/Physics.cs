// Stand-in for UnityEngine's Physics: overlap queries by plain distance tests over the live colliders; raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2), the engine's default for queries.</summary>
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity
        {
            get { return new Vector3(0f, -9.81f, 0f); }
        }

        /// <summary>Nothing is hit: there are no shapes to cast against.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        /// <summary>The live colliders on those layers whose spheres overlap the sphere given (triggers included).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in PhysicsStep.LiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Touches(position, radius))
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        /// <summary>True if any live collider (but those on "Ignore Raycast") overlaps the sphere given.</summary>
        public static bool CheckSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, DefaultRaycastLayers).Length > 0;
        }
    }
}
