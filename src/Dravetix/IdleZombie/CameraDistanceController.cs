/*
 * Sets the scene camera's distance from inspector configs chosen by level, round and current floor
 * count. Awake indexes the configs by level and round, keeping the first one for any repeated
 * pair. Start subscribes to the player's level-state changes and applies a distance once. Each
 * later change to level, round or floor count re-runs the choice, which takes the entry with the
 * highest baseFloorNum not above the floor count.
 */
using Dravetix.Data;
using Dravetix.LocalServer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class CameraDistanceController : MonoBehaviour
    {
        /// <summary>
        /// Used as a dictionary key; default struct equality compares both int fields, so any two
        /// keys with the same level and round match.
        /// </summary>
        [System.Serializable]
        public struct LevelInfo {
            int level;
            int round;
            public LevelInfo(int level, int round)
            {
                this.level = level;
                this.round = round;
            }
        }
        public SceneCameraController cameraController;
        public LevelCameraConfig[] levelCameraConfigs;
        [System.Serializable]
        public class LevelCameraConfig
        {
            public int level;
            public int round;
            public FloorNum2CameraDis[] configs;
        }
        [System.Serializable]
        public class FloorNum2CameraDis
        {
            public int baseFloorNum;
            public float distance;
        }

        Dictionary<LevelInfo, LevelCameraConfig> configDictionary = new Dictionary<LevelInfo, LevelCameraConfig>();
        List<FloorNum2CameraDis> configList = new List<FloorNum2CameraDis>();

        /// <summary>
        /// Taken from PlayerMsg.LevelState on the first check and reused afterwards.
        /// </summary>
        LevelMessage levelInfo;

        private void Awake()
        {
            foreach (var config in this.levelCameraConfigs)
            {
                var levelInfo = new LevelInfo(config.level, config.round);
                // When two configs share a level and round, the first one in the array wins.
                if (!configDictionary.ContainsKey(levelInfo))
                {
                    configDictionary.Add(levelInfo, config);
                }
            }
        }

        private void Start()
        {
            // The handler is attached before the first check, so later level changes re-run the
            // distance choice.
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged += LevelState_PropertyChanged;
            CheckCameraDistance();
        }
        private void OnDestroy()
        {
            // Detaching here keeps the level state from holding and calling into this destroyed
            // component.
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged -= LevelState_PropertyChanged;
        }
        private void CheckCameraDistance()
        {
            if (this.levelInfo == null)
            {
                this.levelInfo = PlayerCharacter.Instance.PlayerMsg.LevelState;
            }

            //取得該樓層鏡頭遠近參數組
            if (configDictionary.TryGetValue(new LevelInfo(levelInfo.Level, levelInfo.Round), out LevelCameraConfig config))
            {
                //找到該樓層比自己低的樓層層數設定
                this.configList.Clear();
                // The floor configs are copied into a reused list, so sorting leaves the inspector
                // array's order alone.
                this.configList.AddRange(config.configs);
                // The sort is descending by baseFloorNum. With entries 0, 5 and 10 and FloorCount
                // 7, entry 10 fails and entry 5 is applied; if FloorCount is below every entry,
                // the distance stays unchanged.
                this.configList.Sort((a, b) => b.baseFloorNum.CompareTo(a.baseFloorNum));
                foreach(var item in this.configList)
                {
                    if(levelInfo.FloorCount >= item.baseFloorNum)
                    {
                        this.cameraController.SetDistance(item.distance);
                        return;
                    }
                }
            }
        }

        private void LevelState_PropertyChanged(object arg1, string arg2)
        {
            // nameof yields the plain property names "Level", "Round" and "FloorCount"; any other
            // property change is ignored.
            if (arg2 == nameof(levelInfo.Level) ||
                arg2 == nameof(levelInfo.Round) ||
                arg2 == nameof(levelInfo.FloorCount))
            {
                this.CheckCameraDistance();
            }
        }
    }
}
