/*
 * A stair that links two floor entities, with its waypoint transforms stored in order for each
 * direction. Awake builds the ascending and descending lists by comparing the heights of the first
 * and last waypoints. GetHeighter and GetLower pick an end by grid y, and CheckBlock reports
 * whether either end is in the manager's blocked list, which excludes the stair from routing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class StairPath : MonoBehaviour
    {
        public FloorEntity pathEnd1;
        public FloorEntity pathEnd2;
        public Transform[] stairPaths;
        List<Transform> stairPathList;

        List<Transform> height2LowPaths;
        List<Transform> low2HeightPaths;

        public List<Transform> Height2LowPaths => this.height2LowPaths;
        public List<Transform> Low2HeightPaths => this.low2HeightPaths;

        private void Awake()
        {
            // With no waypoints both lists stay null, so a stair used in a route needs at least
            // one waypoint.
            if (stairPaths.Length == 0)
                return;

            this.height2LowPaths = new List<Transform>();
            this.low2HeightPaths = new List<Transform>();

            List<Transform> cacheTransforms = new List<Transform>();
            cacheTransforms.AddRange(stairPaths);

            // If the first waypoint is lower than the last, the array order counts as ascending.
            // Otherwise, including equal heights, it counts as descending.
            if (cacheTransforms[0].position.y < cacheTransforms[cacheTransforms.Count - 1].position.y)
            {
                this.low2HeightPaths.AddRange(cacheTransforms);
                cacheTransforms.Reverse();
                this.height2LowPaths.AddRange(cacheTransforms);
            }
            else
            {
                this.height2LowPaths.AddRange(cacheTransforms);
                cacheTransforms.Reverse();
                this.low2HeightPaths.AddRange(cacheTransforms);
            }
        }

        public FloorEntity GetHeighter()
        {
            // When both ends have equal y, GetHeighter returns pathEnd2 and GetLower returns
            // pathEnd1, so the two never return the same end.
            if (pathEnd1.posInt.y > pathEnd2.posInt.y)
                return pathEnd1;
            else
                return pathEnd2;
        }

        public FloorEntity GetLower()
        {
            if (pathEnd1.posInt.y <= pathEnd2.posInt.y)
                return pathEnd1;
            else
                return pathEnd2;
        }

        public bool CheckBlock()
        {
            if (FloorEntityManager.Instance.BlockPosList.Contains(pathEnd1.posInt) ||
                FloorEntityManager.Instance.BlockPosList.Contains(pathEnd2.posInt) )
            {
                return true;
            }
            return false;
        }
    }
}
