/*
 * Bit flags for red-point categories that can be combined; for example, DailyMission|BuildFloor is
 * 17.
 */
using System;

namespace Dravetix.IdleZombie
{
    [Flags]
    public enum RedPointType
    {
        None = 0,
        DailyMission = 1,
        AchievementMission = 2,
        BattlePath = 4,
        UnlockCharacter = 8,
        BuildFloor = 16,
    }
}
