// Stand-in for UnityEngine.AI's NavMesh: there is no baked mesh here; everywhere counts as walkable.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        /// <summary>The point itself is on the mesh: hit.position is the point given, and it is found.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
