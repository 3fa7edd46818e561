using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.Data
{
    /// <summary>
    /// One cell of a building: the floor built there and where it stands.
    /// </summary>
    [System.Serializable]
    public class FloorConfig
    {
        public Vec3PosInt posInt;

        /// <summary>
        /// World position; the data gives a cell size and GameDataSet works it out from posInt.
        /// </summary>
        [JsonIgnore]
        public Vector3 position;

        public string itemID;

        /// <summary>
        /// The highest level the floor reaches in this level of the game.
        /// </summary>
        public int targetLevel;

        /// <summary>
        /// The level a new game starts the floor at: -1 unbuilt, 0 built.
        /// </summary>
        public int initLevel = -1;

        public bool stairUp;

        /// <summary>
        /// What each level asks for, by level; GameDataSet fills it from the floor's costs.
        /// </summary>
        [JsonIgnore]
        public List<FloorBaseOption> baseOptions;
    }

    /// <summary>
    /// What one level of a floor asks for.
    /// </summary>
    [System.Serializable]
    public class FloorBaseOption
    {
        public int Count;
    }

    /// <summary>
    /// The building of one level and round of the game.
    /// </summary>
    [System.Serializable]
    public class BuildingFloorConfig
    {
        public int level;
        public int round;
        public float cellWidth = 4f;
        public float floorHeight = 3f;
        public List<FloorConfig> floorConfigs = new List<FloorConfig>();
    }
}
