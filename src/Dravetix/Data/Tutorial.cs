using System;

namespace Dravetix.Data
{
    /// <summary>
    /// The tutorial stages; each is one bit of the tutorial flag the server keeps.
    /// </summary>
    [Flags]
    public enum ConditionTutorialStage : ulong
    {
        None = 0,
        Tutorial_Body = 1UL << 0,
        Tutorial_LookHeart = 1UL << 1,
        Tutorial_CharacterAdd = 1UL << 2,
        Tutorial_SecretRoomOpen = 1UL << 3,
        row_4 = 1UL << 4,
        FloorFullState = 1UL << 5,
        RotateCamera = 1UL << 6,
    }

    /// <summary>
    /// The steps of the tutorial's stages (Resources/Tutorial). The collect step is 7 and the
    /// base-floor step 9: callers cast those numbers.
    /// </summary>
    public enum GuideStepType
    {
        None = 0,
        Intro = 1,
        SystemUnlock = 2,
        SurvivorMenu = 3,
        SurvivorHint = 4,
        KeepBuilding = 5,
        IntroScene = 6,
        Collect = 7,
        AutoMatch = 8,
        BaseFloor = 9,
        SurvivorAppear = 10,
        ZombieAppear = 11,
        LeadIn = 12,
    }

    /// <summary>
    /// Marks a ulong field that holds flags of the given enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ULongEnumAttribute : Attribute
    {
        public ULongEnumAttribute(Type enumType)
        {
        }
    }
}
