// Stand-in for UnityEngine.AI's NavMeshHit: the point a NavMesh query found.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
