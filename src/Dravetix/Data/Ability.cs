using System.Collections.Generic;

namespace Dravetix.Data
{
    /// <summary>
    /// The abilities modifiers add to. The values run from 0 without gaps: AbilityManager keeps
    /// them in an array indexed by value.
    /// </summary>
    public enum ModifyDataType
    {
        Null,
        /// <summary>
        /// A floor's own income per collect.
        /// </summary>
        BuildingOut,
        /// <summary>
        /// A rate on the income of every floor.
        /// </summary>
        GlobalOut,
    }

    public enum AbilityOperation
    {
        Add,
        Set,
        Maximize,
        Subtract,
    }

    /// <summary>
    /// How ability values combine.
    /// </summary>
    public static class AbilityItemData
    {
        /// <summary>
        /// The subscription ability that adds to a normal one; none exists in the local game, so
        /// it is always Null.
        /// </summary>
        public static ModifyDataType ConvertNormalToSubscription(ModifyDataType type)
        {
            return ModifyDataType.Null;
        }

        /// <summary>
        /// Rates (GlobalOut) combine to a multiplier, 1 plus their sum; other abilities
        /// are the sum of their parts. Example: two income-rate floors of 0.1 and 0.2 give 1.3.
        /// </summary>
        public static double CalCombined(ModifyDataType type, double localLevelValue, double localItemValue, double globalValue)
        {
            double sum = localLevelValue + localItemValue + globalValue;
            return IsRate(type) ? 1 + sum : sum;
        }

        public static bool IsRate(ModifyDataType type)
        {
            return type == ModifyDataType.GlobalOut;
        }
    }

    /// <summary>
    /// Compares ModifyDataType keys without boxing.
    /// </summary>
    public class ModifyDataTypeCompare : IEqualityComparer<ModifyDataType>
    {
        public bool Equals(ModifyDataType x, ModifyDataType y)
        {
            return x == y;
        }

        public int GetHashCode(ModifyDataType obj)
        {
            return (int)obj;
        }
    }
}
