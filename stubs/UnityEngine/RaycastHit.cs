// Stand-in for UnityEngine's RaycastHit: what a raycast hit (here raycasts hit nothing, so it stays empty).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; }

        public Collider collider { get; }
    }
}
