/*
 * Keeps the grid model of a multi-floor building: floor entities by cell, blocked cells, stairs
 * grouped by floor height, and per-cell build config that supplies world positions. Awake sets the
 * shared instance, loads that config, and groups the stairs by the floor of each end. FindPath
 * runs per-floor searches through Pathfinding.FindPath, limited by CheckPathable to registered,
 * unblocked cells on that floor. For routes across floors it uses GetPath to choose a chain of
 * stairs, then joins the floor legs and stair waypoints into world points raised by
 * floorThickness. tempPath and the stair lists are fields that each FindPath call reuses and
 * clears.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Dravetix;
using Dravetix.Data;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
    public class FloorEntityManager : MonoBehaviour
    {
        /// <summary>
        /// Prefix for Resources.Load in GetFloorPrefab; a prefab name X loads "Build/X".
        /// </summary>
        public string path = "Build/";
        public BuildingTable buildingConfig;
        /// <summary>
        /// Added to the y of every returned path point, stair waypoints included.
        /// </summary>
        public float floorThickness = 0.1f;
        public Tilemap[] tileMaps;
        public StairPath[] stairs;
        public Door door;
        public GameObject baseFloorHint;
        public GameObject buildHint;
        public GameObject selectHint;
        public GameObject upgradingHint;
        public GameObject completeHint;

        [Header("Effects")]
        public GameObject completeEffect;
        public GameObject firstCompleteEffect;
        
        //所有建築物的相對格子位置表
        private Dictionary<Vector3Int, FloorEntity> floorEntityDictionary;
        //可透過路的相對格子位置表
        private List<Vector3Int> pathPosList;
        //被阻擋的格子表
        private List<Vector3Int> blockPosList;
        //階層與階梯的對應表
        private Dictionary<int, List<StairPath>> stageStairDictionary;
        //建築工程配置表
        private Dictionary<Vec3PosInt, FloorConfig> buildingConfigDictionary;
        
        /// <summary>
        /// These properties return the manager's own collections, so changes made by callers alter
        /// its state directly.
        /// </summary>
        public Dictionary<Vector3Int, FloorEntity> FloorEntityDictionary => floorEntityDictionary;
        public Dictionary<Vec3PosInt, FloorConfig> BuildingConfigDictionary => buildingConfigDictionary;
        public List<Vector3Int> BlockPosList => blockPosList;
        
        /// <summary>
        /// True exactly when GameDataSet is not initialized, the same case in which the config
        /// comes from the inspector table.
        /// </summary>
        internal bool enableDebug;

        static FloorEntityManager instance;
        /// <summary>
        /// Falls back to a scene search when no instance is set; Awake sets the instance and
        /// OnDestroy clears it.
        /// </summary>
        public static FloorEntityManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<FloorEntityManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
            
            // The config and the debug flag are set before Initialize builds the lookup tables.
            this.enableDebug = !GameDataSet.Instance.Initialized;

            this.buildingConfigDictionary = GetBuildConfigDictionary();

            Initialize();
        }

        private void OnDestroy()
        {
            instance = null;
        }

        private void Initialize()
        {
            floorEntityDictionary = new Dictionary<Vector3Int, FloorEntity>();
            blockPosList = new List<Vector3Int>();
            pathPosList = new List<Vector3Int>();
            
            this.stageStairDictionary = new Dictionary<int, List<StairPath>>();
            for (int i = 0; i < stairs.Length; i++)
            {
                var stair = this.stairs[i];
                // Each stair is filed under the floor of both its ends, so it can be found from
                // either one. The Contains guard stops a double entry when both ends share a floor
                // or a stair is listed twice.
                int stage = stair.pathEnd1.posInt.y;

                //紀錄某樓層相連結的階梯
                if (!this.stageStairDictionary.ContainsKey(stage))
                {
                    this.stageStairDictionary.Add(stage, new List<StairPath>() { stair });
                }
                else
                {
                    if (!this.stageStairDictionary[stage].Contains(stair))
                        this.stageStairDictionary[stage].Add(stair);
                }

                stage = stair.pathEnd2.posInt.y;
                if (!this.stageStairDictionary.ContainsKey(stage))
                {
                    this.stageStairDictionary.Add(stage, new List<StairPath>() { stair });
                }
                else
                {
                    if (!this.stageStairDictionary[stage].Contains(stair))
                        this.stageStairDictionary[stage].Add(stair);
                }
            }
        }

        private Dictionary<Vec3PosInt, FloorConfig> GetBuildConfigDictionary()
        {
            // When game data is ready, the config for the player's current level and round comes
            // from GameDataSet.
            if (GameDataSet.Instance.Initialized)
            {
                return GameDataSet.Instance.LoadBuildingConfig(PlayerCharacter.Instance.PlayerMsg.LevelState.Level, PlayerCharacter.Instance.PlayerMsg.LevelState.Round);
            }

            // Otherwise a copy of the inspector table is flattened. Positions must be unique
            // across all floors, or Dictionary.Add throws.
            var config = Instantiate(this.buildingConfig);
            Dictionary<Vec3PosInt, FloorConfig> dictionary = new Dictionary<Vec3PosInt, FloorConfig>();
            foreach (var floorConfigs in config.buildingFloorConfigs)
            {
                foreach (var floorConfig in floorConfigs.floorConfigs)
                {
                    dictionary.Add(floorConfig.posInt, floorConfig);
                }
            }
            return dictionary;
        }

        public void AddEntity(FloorEntity entity)
        {
            // For a repeated position the first entity is kept, and the cell is listed as walkable
            // only once.
            if (!floorEntityDictionary.ContainsKey(entity.posInt))
            {
                floorEntityDictionary.Add(entity.posInt, entity);
            }

            if (!pathPosList.Contains(entity.posInt))
            {
                pathPosList.Add(entity.posInt);
            }
        }

        public void AddBlock(Vector3Int pos)
        {
            if (!blockPosList.Contains(pos))
            {
                blockPosList.Add(pos);
            }
        }

        public void RemoveBlock(Vector3Int pos)
        {
            if (blockPosList.Contains(pos))
            {
                blockPosList.Remove(pos);
            }
        }

        public GameObject GetFloorPrefab(string prefabName)
        {
            return Resources.Load<GameObject>(path + prefabName);
        }

        /// <summary>
        /// 隨機取得地板位置，需不是阻擋點
        /// </summary>
        public Vector3Int FindPathRandomPos()
        {
            Vector3Int pos = Vector3Int.zero;

            // Except yields the distinct walkable cells minus the blocked ones. It is evaluated
            // lazily, once for Count and again for ElementAt.
            var randomPosList = pathPosList.Except(blockPosList);

            // Random.Range with ints excludes the maximum, giving 0 to Count-1. At least one
            // unblocked cell must exist, since with none ElementAt(0) throws.
            var randRange = UnityEngine.Random.Range(0, randomPosList.Count());
            pos = randomPosList.ElementAt(randRange);

            return pos;
        }

        public bool GetPathPos(Vector3Int posInt, out Vector3 pos)
        {
            pos = Vector3.zero;
            // Returns true on every path that returns; a cell missing from the config throws from
            // the indexer instead.
            pos = buildingConfigDictionary[posInt].position;
            pos.y += floorThickness;
            return true;
        }
        /// <summary>
        /// 尋找路徑
        /// </summary>
        /// <returns>回傳路徑點(世界座標)</returns>
        public List<PathPosInfo> FindPath(Vector3Int start, Vector3Int target)
        {
            List<PathPosInfo> path = new List<PathPosInfo>();
            this.tempPath.Clear();

            //起始位置終點位置相同
            if (start == target)
            {
                // When start equals target, the single point is returned without any search or
                // block check.
                var posInfo = new PathPosInfo()
                {
                    posInt = start,
                    pos = buildingConfigDictionary[start].position,
                    onStair = false
                };
                posInfo.pos.y += floorThickness;
                path.Add(posInfo);
                return path;
            }

            //起始位置跟終點位置同階層
            if (start.y == target.y)
            {
                // The search works in 2D: a node's x and y become the cell's x and z on this
                // floor, and CheckPathable applies the same mapping. A failed search returns an
                // empty list.
                if (Pathfinding.FindPath(start, target, out tempPath, a => CheckPathable(a, start.y)))
                {
                    foreach (var p in tempPath)
                    {
                        var posInfo = new PathPosInfo()
                        {
                            posInt = new Vector3Int(p.Position.x, start.y, p.Position.y),
                            onStair = false
                        };
                        posInfo.pos = buildingConfigDictionary[posInfo.posInt].position;
                        posInfo.pos.y += floorThickness;
                        path.Add(posInfo);
                    }
                }
                return path;
            }

            //各層樓梯

            if (!stageStairDictionary.TryGetValue(start.y, out var startStairs))
            {
                return path;
            }
            // Both the start floor and the target floor must have stairs; otherwise the result is
            // an empty path.
            if (!stageStairDictionary.TryGetValue(target.y, out var targetStairs))
            {
                return path;
            }

            pathStairs = null;
            pathStairList.Clear();

            // GetPath's loop only counts upward from the target stage to the current one, which
            // suits descending. For an ascent both floors are negated: start 1 and target 3 become
            // GetPath(-1, -3), which visits -3 and -2, and Mathf.Abs turns these back into floors
            // 3 and 2. This relies on floor y values being zero or positive.
            int minStage = start.y;
            int maxStage = target.y;
            bool isHeighter = minStage < maxStage;
            if (isHeighter)
            {
                minStage = -minStage;
                maxStage = -maxStage;
            }

            if (!GetPath(minStage, maxStage))
            {
                return path;
            }

            for (int i = 0; i < pathStairList.Count; i++)
            {
                var tempStair = pathStairList[i];
                // For an ascent each stair is entered at its lower end, and for a descent at its
                // higher end.
                FloorEntity tempTarget = isHeighter ? tempStair.GetLower() : tempStair.GetHeighter();
                // The first leg walks from the start to the first stair; later legs walk from the
                // previous stair's exit. Any failed leg discards the whole route and returns a new
                // empty list.
                if (i == 0)
                {
                    //初始樓層
                    if (!Pathfinding.FindPath(start, tempTarget.posInt, out tempPath, a => CheckPathable(a, start.y)))
                    {
                        return new List<PathPosInfo>();
                    }
                    foreach (var p in tempPath)
                    {
                        var posInfo = new PathPosInfo()
                        {
                            posInt = new Vector3Int(p.Position.x, start.y, p.Position.y),
                            onStair = false
                        };
                        posInfo.pos = buildingConfigDictionary[posInfo.posInt].position;
                        posInfo.pos.y += floorThickness;
                        path.Add(posInfo);
                    }
                }
                else
                {
                    // The exit end of the previous stair: its higher end when ascending, its lower
                    // end when descending.
                    FloorEntity tempStart = isHeighter ? pathStairList[i - 1].GetHeighter() : pathStairList[i - 1].GetLower();

                    //上一階終點，到這一階的起點
                    if (!Pathfinding.FindPath(tempStart.posInt, tempTarget.posInt, out tempPath, a => CheckPathable(a, tempStart.posInt.y)))
                    {
                        return new List<PathPosInfo>();
                    }
                    foreach (var p in tempPath)
                    {
                        var posInfo = new PathPosInfo()
                        {
                            posInt = new Vector3Int(p.Position.x, tempStart.posInt.y, p.Position.y),
                            onStair = false
                        };
                        posInfo.pos = buildingConfigDictionary[posInfo.posInt].position;
                        posInfo.pos.y += floorThickness;
                        path.Add(posInfo);
                    }
                }

                //此階樓梯路徑
                var stairPos = isHeighter ? pathStairList[i].Low2HeightPaths : pathStairList[i].Height2LowPaths;
                // Waypoints come already ordered for the direction of travel. Each is tagged with
                // the exit cell and onStair true, and takes its rotation from the waypoint
                // transform.
                foreach (var p in stairPos)
                {
                    var posInfo = new PathPosInfo()
                    {
                        posInt = isHeighter ? pathStairList[i].GetHeighter().posInt : pathStairList[i].GetLower().posInt,
                        pos = p.position,
                        onStair = true,
                        rotEuler = p.rotation.eulerAngles
                    };
                    posInfo.pos.y += floorThickness;
                    path.Add(posInfo);
                }

                //最後一階樓梯
                if (i == pathStairList.Count - 1)
                {
                    // After the last stair, the final leg runs from that stair's exit to the
                    // target.
                    tempTarget = isHeighter ? tempStair.GetHeighter() : tempStair.GetLower();

                    //到目標位置
                    if (!Pathfinding.FindPath(tempTarget.posInt, target, out tempPath, a => CheckPathable(a, tempTarget.posInt.y)))
                    {
                        return new List<PathPosInfo>();
                    }
                    foreach (var p in tempPath)
                    {
                        var posInfo = new PathPosInfo()
                        {
                            posInt = new Vector3Int(p.Position.x, tempTarget.posInt.y, p.Position.y),
                            onStair = false
                        };
                        posInfo.pos = buildingConfigDictionary[posInfo.posInt].position;
                        posInfo.pos.y += floorThickness;
                        path.Add(posInfo);
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Scratch buffers shared by FindPath and GetPath and cleared or overwritten on each use.
        /// </summary>
        List<Node> tempPath = new List<Node>();
        List<StairPath> pathStairList = new List<StairPath>();
        List<StairPath> nextStairs = new List<StairPath>();
        List<StairPath> cacheStairs = new List<StairPath>();
        IEnumerable<StairPath> pathStairs;

        /// <summary>
        /// Depth-first search over stages, which may be negated. For each stage s from the target
        /// up to the current one, it finds unblocked stairs listed under both floors, appends the
        /// first, and recurses from s. Going down from 3 to 1, it tries floor 1 directly before
        /// floor 2.
        /// </summary>
        private bool GetPath(int curStage, int targetStage)
        {
            if (curStage == targetStage)
            {
                return true;
            }

            // A copy of the stored list, of this call's own, so the removals below leave
            // stageStairDictionary as it is.
            if (!stageStairDictionary.TryGetValue(Mathf.Abs(curStage), out var tempStairs))
            {
                this.pathStairList.Clear();
                return false;
            }
            tempStairs = new List<StairPath>(tempStairs);

            cacheStairs.Clear();
            cacheStairs.AddRange(tempStairs);
            // The loop walks a separate list because removing from the list being enumerated would
            // throw. Any stair with a blocked end is dropped.
            foreach (var stair in cacheStairs)
            {
                if (stair.CheckBlock())
                {
                    tempStairs.Remove(stair);
                }
            }

            // The stage range is empty unless targetStage is below curStage, which FindPath
            // ensures through negation.
            for (int s = targetStage; s < curStage; s++)
            {
                if (stageStairDictionary.TryGetValue(Mathf.Abs(s), out nextStairs))
                {
                    nextStairs = new List<StairPath>(nextStairs);
                    cacheStairs.Clear();
                    cacheStairs.AddRange(nextStairs);
                    foreach (var stair in cacheStairs)
                    {
                        if (stair.CheckBlock())
                        {
                            nextStairs.Remove(stair);
                        }
                    }

                    // The intersection keeps the stairs that connect both floors, and only the
                    // first of them is tried.
                    this.pathStairs = nextStairs.Intersect(tempStairs);
                    if (this.pathStairs.Count() != 0)
                    {
                        this.pathStairList.Add(this.pathStairs.First());

                        // The chosen stair is taken back if this recursion fails.
                        if (GetPath(s, targetStage))
                        {
                            return true;
                        }
                        this.pathStairList.RemoveAt(this.pathStairList.Count - 1);
                    }
                }
            }

            // A dead end leaves the stairs chosen by outer calls to them.
            return false;
        }

        /// <summary>
        /// Every entity except the one at this position is deselected; the selected entity itself
        /// is not touched.
        /// </summary>
        internal void SelectEntity(Vector3Int position)
        {
            foreach (var entity in this.FloorEntityDictionary)
            {
                if (entity.Key == position)                 //選中的建築物
                    continue;

                entity.Value.Select(false);
            }
        }

        /// <summary>
        /// 判斷該格子是否能走
        /// </summary>
        private bool CheckPathable(Vector2Int pos, int stage)
        {
            // The 2D point (x, y) maps to the cell (x, stage, y). A block wins over registration,
            // and cells never added through AddEntity are not walkable.
            Vector3Int check = new Vector3Int(pos.x, stage, pos.y);
            if (blockPosList.Contains(check))
            {
                return false;
            }
            if (pathPosList.Contains(check))
            {
                return true;
            }
            return false;
        }

    }
}
