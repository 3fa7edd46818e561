/*
 * Sums stat bonuses from registered modifier sources in one shared instance. Refresh zeroes the
 * global array and clears the per-key tables, then asks each modifier to report through
 * ModifyValue. ModifyValue puts values that carry an owner key into that key's table and all
 * others into the global array. GetAttributeValue combines the level-keyed, item-keyed and global
 * values through AbilityItemData.CalCombined and scales the result by a "Buff" entry.
 * TestPropability compares that value with a random number. Totals reflect the modifier list only
 * as of the last Refresh, so adds or removes made with refresh set to false need a later Refresh
 * call.
 */
using System.Collections.Generic;
using Dravetix.Data;
using Dravetix;
using System.Reflection;
using System.Text;
using UnityEngine;
using System;

namespace Dravetix.IdleZombie
{
    public class AbilityManager
    {
        static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Invoked at the end of every Refresh, after all modifiers have reported, so subscribers
        /// read the new totals.
        /// </summary>
        internal Action OnAbilityRefresh;

        /// <summary>
        /// Global totals, indexed by the ModifyDataType value cast to int.
        /// </summary>
        double[] abilityValues;
        List<IDataModifier> dataModifiers;
        int abilityCount;
        /// <summary>
        /// Per-owner totals keyed by string. GetAttributeValue reads item IDs, the level keys from
        /// GetLevelKey and the "Buff" key from here.
        /// </summary>
        Dictionary<string, Dictionary<ModifyDataType, double>> localAttributeContainer;

        #region Singleton

        StringBuilder sb = new StringBuilder();

        private AbilityManager()
        {
            Initialize();
        }
        /// <summary>
        /// The constructor is private and the only instance lives in this nested class's static
        /// field, so Instance is the only way to reach it and the runtime creates it once.
        /// </summary>
        private class Nested
        {
            static internal readonly AbilityManager instance = new AbilityManager();
        }

        public static AbilityManager Instance => Nested.instance;

        #endregion

        void Initialize()
        {
            // The array holds one slot more than the enum has members; for example, 10 members
            // give 11 slots.
            this.abilityCount = Enum.GetValues(typeof(ModifyDataType)).Length + 1;
            this.abilityValues = new double[abilityCount];
            this.dataModifiers = new List<IDataModifier>();
            this.localAttributeContainer = new Dictionary<string, Dictionary<ModifyDataType, double>>();
        }
        /// <summary>
        /// 將能力來源加入特殊能力資料紀錄
        /// </summary>
        public void AddDataModifier(IDataModifier modifier, bool refresh = true)
        {
            // A duplicate modifier is ignored, and no Refresh runs in that case even when refresh
            // is true.
            if (dataModifiers.Contains(modifier))
            {
                return;
            }
            dataModifiers.Add(modifier);

            // Passing false lets a caller add several modifiers and then call Refresh once.
            if (refresh)
            {
                Refresh();
            }
        }
        /// <summary>
        /// 移除特殊能力資料源
        /// </summary>
        public void RemoveDataModifier(IDataModifier modifier, bool refresh = true)
        {
            // Removing a modifier that is not in the list changes nothing, but Refresh still runs
            // when it is requested.
            dataModifiers.Remove(modifier);

            if (refresh)
            {
                Refresh();
            }
        }
        /// <summary>
        /// 重新加總全能力修飾資料
        /// </summary>
        public void Refresh()
        {
            //归零
            for (int i = 0; i < this.abilityCount; i++)
            {
                // Totals are rebuilt from zero; without this reset each Refresh would add onto the
                // previous sums.
                this.abilityValues[i] = 0;
            }
            this.localAttributeContainer.Clear();

            foreach (var modifier in dataModifiers)
            {
                // Modifiers apply in list order, which matters for the Set and Maximize
                // operations: a later Set overwrites what earlier modifiers added.
                modifier.Modify(ModifyValue);
            }

            if (OnAbilityRefresh != null)
            {
                OnAbilityRefresh();
            }
        }

        /// <summary>
        /// For example, level 3 gives "level_3". A modifier that passes this string as ownerItemID
        /// stores values that only this level's lookups read.
        /// </summary>
        public string GetLevelKey(int level)
        {
            return string.Format("level_{0}", level);
        }

        /// <summary>
        /// 獲得屬性值
        /// </summary>
        public double GetAttributeValue(ModifyDataType dataType, string itemID, int level)
        {
            //取得目標能力值
            int index = (int)dataType;
            // An enum value outside the array is rejected before any lookup.
            if (index < 0 || index >= abilityValues.Length)
            {
                throw new IndexOutOfRangeException();
            }

            //加上額外
            ModifyDataType secondaryType = AbilityItemData.ConvertNormalToSubscription(dataType);
            // The subscription counterpart of dataType is added in too, for both the level table
            // and the item table, unless the conversion yields Null.
            double localLevelAttr = 0;
            if (this.localAttributeContainer.TryGetValue(GetLevelKey(level), out var localValues))
            {
                if (localValues.ContainsKey(dataType))
                    localLevelAttr += localValues[dataType];
                if (secondaryType != ModifyDataType.Null && localValues.ContainsKey(secondaryType))
                    localLevelAttr += localValues[secondaryType];
            }

            double localAttr = 0;
            // A null or empty itemID skips item-specific values entirely.
            if (!string.IsNullOrEmpty(itemID) && this.localAttributeContainer.TryGetValue(itemID, out var itemValues))
            {
                if (itemValues.ContainsKey(dataType))
                    localAttr += itemValues[dataType];
                if (secondaryType != ModifyDataType.Null && itemValues.ContainsKey(secondaryType))
                    localAttr += itemValues[secondaryType];
            }

            // A "Buff" entry of 0.2 for this type gives a multiplier of 1.2. With no entry the
            // rate stays 1, and the secondary type is not consulted here.
            double buffRate = 1;
            if (this.localAttributeContainer.TryGetValue("Buff", out var buffAttributes) && buffAttributes.ContainsKey(dataType))
            {
                buffRate = 1 + buffAttributes[dataType];
            }

            double globalAttr = abilityValues[index];
            // The three sums are merged by CalCombined, and the buff multiplier applies to that
            // merged result.
            double r = AbilityItemData.CalCombined(dataType, localLevelAttr, localAttr, globalAttr) * buffRate;
            return r;
        }
        /// <summary>
        /// 獲得屬性值
        /// </summary>
        public double GetAttributeValue(ModifyDataType dataType, string itemID)
        {
            // This overload returns only the item table's value for the exact type, with no
            // global, level, secondary or buff part.
            double localAttr = 0;
            if (!string.IsNullOrEmpty(itemID) && this.localAttributeContainer.TryGetValue(itemID, out var itemValues))
            {
                if (itemValues.ContainsKey(dataType))
                    localAttr += itemValues[dataType];
            }

            return localAttr;
        }
        /// <summary>
        /// equal attribute, like critical rate, counter rate
        /// </summary>
        public bool TestPropability(ModifyDataType dataType, string itemID, int respawnLevel)
        {
            // The attribute is treated as a chance. Range(0f, 1f) on floats can return both ends,
            // so a value of 0 or less never succeeds, a value above 1 always does, and 0.25
            // succeeds about a quarter of the time.
            double value = GetAttributeValue(dataType, itemID, respawnLevel);
            double rand = UnityEngine.Random.Range(0f, 1f);
            if (value > rand)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// equal attribute, like critical rate, counter rate with base value
        /// </summary>
        public bool TestPropability(double baseValue, ModifyDataType dataType, string itemID, int respawnLevel)
        {
            // The base value is added before the comparison; for example, a base of 0.05 plus an
            // attribute of 0.1 gives a 0.15 chance.
            double value = baseValue + GetAttributeValue(dataType, itemID, respawnLevel);
            double rand = UnityEngine.Random.Range(0f, 1f);
            if (value > rand)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 紀錄屬性值
        /// </summary>
        public void ModifyValue(double value, ModifyDataType abilityType, AbilityOperation operation = AbilityOperation.Add, string ownerItemID = null)
        {
            // Any non-empty owner key routes the value to that key's table and leaves the global
            // array untouched.
            if (!string.IsNullOrEmpty(ownerItemID))
            {
                ModifyLocalValue(ownerItemID, value, abilityType, operation);
                return;
            }
            // Operation values not listed fall through and change nothing. A type cast past the
            // array length throws IndexOutOfRangeException, since there is no range check here.
            switch (operation)
            {
                case AbilityOperation.Add:
                    this.abilityValues[(int)abilityType] += value;
                    break;
                case AbilityOperation.Set:
                    this.abilityValues[(int)abilityType] = value;
                    break;
                case AbilityOperation.Maximize:
                    // Maximize keeps the larger value: a current 3 with value 5 becomes 5, and
                    // with value 2 it stays 3.
                    this.abilityValues[(int)abilityType] = this.abilityValues[(int)abilityType] > value ? this.abilityValues[(int)abilityType] : value;
                    break;
                case AbilityOperation.Subtract:
                    this.abilityValues[(int)abilityType] -= value;
                    break;
            }
        }

        void ModifyLocalValue(string itemID, double value, ModifyDataType abilityType, AbilityOperation operation = AbilityOperation.Add)
        {
            // The per-key table is created the first time a key is written, using
            // ModifyDataTypeCompare as its comparer.
            if (!this.localAttributeContainer.TryGetValue(itemID, out var attrDic))
            {
                this.localAttributeContainer.Add(itemID, attrDic = new Dictionary<ModifyDataType, double>(new ModifyDataTypeCompare()));
            }
            // New entries start at 0, so Maximize with -1 on a fresh entry leaves it at 0, and
            // Subtract 2 gives -2.
            if (!attrDic.ContainsKey(abilityType))
            {
                attrDic.Add(abilityType, 0);
            }
            switch (operation)
            {
                case AbilityOperation.Add:
                    attrDic[abilityType] += value;
                    break;
                case AbilityOperation.Set:
                    attrDic[abilityType] = value;
                    break;
                case AbilityOperation.Maximize:
                    attrDic[abilityType] = attrDic[abilityType] > value ? attrDic[abilityType] : value;
                    break;
                case AbilityOperation.Subtract:
                    attrDic[abilityType] -= value;
                    break;
            }
        }
    }
}
