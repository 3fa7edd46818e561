/*
 * Looks up floor configurations by grid position. The first GetFloorConfig call flattens the
 * floorConfigs of every entry in buildingFloorConfigs into one dictionary keyed by posInt, and
 * later calls reuse it.
 */
namespace Dravetix.IdleZombie
{
    using UnityEngine;
    using System.Collections.Generic;
    using Dravetix.Data;
    [System.Serializable]
    [CreateAssetMenu(fileName = "NewBuildingTable", menuName = "Dravetix/Building Table")]
    public class BuildingTable : ScriptableObject
    {
        public BuildingFloorConfig[] buildingFloorConfigs;
        /// <summary>
        /// This is built lazily and never rebuilt, so edits to buildingFloorConfigs after the first
        /// lookup are not seen.
        /// </summary>
        Dictionary<Vector3Int, FloorConfig> floorConfigDictionary;
        public FloorConfig GetFloorConfig(Vector3Int vect3Int)
        {
            if (floorConfigDictionary == null)
            {
                floorConfigDictionary = new Dictionary<Vector3Int, FloorConfig>();
                foreach (var b in buildingFloorConfigs)
                {
                    foreach (var b1 in b.floorConfigs)
                    {
                        // Two configs with the same posInt make Add throw ArgumentException during
                        // that first lookup.
                        floorConfigDictionary.Add(b1.posInt, b1);
                    }
                }
            }
            FloorConfig ret;
            if (floorConfigDictionary.TryGetValue(vect3Int, out ret))
            {
                return ret;
            }
            // An unknown position gives null rather than an exception.
            return null;
        }
    }

    
}
