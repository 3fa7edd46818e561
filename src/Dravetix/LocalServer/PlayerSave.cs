using System;
using System.Collections.Generic;
using Dravetix.Data;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// Everything the local game server keeps about the player, as it is saved.
    /// </summary>
    internal class PlayerSave
    {
        public string userID;
        public string userName;
        public string userIcon;
        public long gold;
        public long diamond;
        public int heart;
        public int heartCapacity;
        public int level;
        public int round;
        public DateTime doubleIncomeDate;
        public List<FloorSave> floors = new List<FloorSave>();
        public long nextInstanceID = 1;
        public List<CharacterSave> characters = new List<CharacterSave>();
        public Dictionary<string, long> fragments = new Dictionary<string, long>();
        public Dictionary<int, MissionSave> missions = new Dictionary<int, MissionSave>();
        public Dictionary<string, AdSave> ads = new Dictionary<string, AdSave>();
        public ulong tutorialFlag;
        public int enterIndex;

        /// <summary>
        /// When the game was last saved or left; null on a new game.
        /// </summary>
        public DateTime? lastExitTime;
    }

    internal class FloorSave
    {
        public long instanceID;
        public string itemID;
        public Vec3PosInt pos;
        public int level;
        public int realLevel;
        public int targetLevel;
        public bool stairUp;
        public bool canCollect;
        public DateTime lastCollectTime;
    }

    internal class CharacterSave
    {
        public string itemID;
        public CharacterState state;
        public bool newFlag;
    }

    internal class MissionSave
    {
        public MissionState state;
        public long currentValue;
    }

    internal class AdSave
    {
        public int viewCount;
        public int totalViewCount;
        public DateTime startTime;

        /// <summary>
        /// The last view, to start a new day's count.
        /// </summary>
        public DateTime lastViewTime;
    }
}
