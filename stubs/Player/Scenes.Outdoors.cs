// The Player's outdoor objects in the level scene: zombies, turrets, outdoor missions, the
// stranger to rescue and the helicopter.
using System.Collections.Generic;
using Dravetix.IdleZombie;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildLevelOutdoors(Dictionary<string, FloorEntity> floors, Door door)
        {
        }
    }
}
