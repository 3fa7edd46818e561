/*
 * Handles the building's floors on the local server, working on the save's floor list and gold. An
 * upgrade takes two steps: UpgradeFloorLevel pays and raises realLevel, and SyncFloorLevel later
 * brings level up to it, but a first build raises both at once. A floor earns income once its type
 * is IncomeNormal and its level is at least 1: CheckFloorCollect marks it ready once its cooldown
 * has passed, and CollectFloor pays FloorIncome and starts the clock again. LoadNextLevel compares
 * the summed completion of the floors with the level's total and replaces the floor list with the
 * next level's building.
 */
using System;
using System.Linq;
using Dravetix.Data;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The building: upgrades, their collection, the floors' income and the levels.
    /// </summary>
    public partial class LocalServerService
    {
        public void UpgradeFloorLevel(long instanceID, bool firstBuild)
        {
            var floor = FindFloor(instanceID);
            var data = floor == null ? null : Data.GetFloorData(floor.itemID);
            if (data == null)
            {
                logger.Warn("Upgrade of unknown floor {0}.", instanceID);
                return;
            }
            // Three refusals: firstBuild has to match whether the floor is unbuilt (level below
            // 0), no finished upgrade may wait for collection, and the level must be below the
            // target. A floor at level 2 with realLevel 3 is refused until SyncFloorLevel runs.
            if (firstBuild != (floor.level < 0) || floor.realLevel > floor.level || floor.level >= floor.targetLevel)
            {
                logger.Warn("Floor {0} at level {1} (real {2}, target {3}) can't be upgraded now.", instanceID, floor.level, floor.realLevel, floor.targetLevel);
                return;
            }

            int nextLevel = floor.level + 1;
            // The cost is taken at the level being reached, so a first build from -1 pays the cost
            // at index 0.
            int cost = data.UpgradeCost.GetValue(nextLevel);
            if (save.gold < cost)
            {
                logger.Warn("Floor {0} costs {1} gold, the player has {2}.", instanceID, cost, save.gold);
                return;
            }

            save.gold -= cost;
            // For a later upgrade only realLevel moves; level waits for SyncFloorLevel, and the
            // gap blocks another upgrade until then.
            floor.realLevel = nextLevel;
            bool missionsChanged = false;
            if (firstBuild)
            {
                // A first build is paid and built at once; the survivor's work follows on the client.
                floor.level = nextLevel;
                // The first build is counted here; since level already equals realLevel,
                // SyncFloorLevel will return early and not count it again.
                missionsChanged = AddProgress(KPIType.BuildFloor, 1);
            }
            SaveAndPush(missionsChanged);
        }

        public void SyncFloorLevel(long instanceID)
        {
            var floor = FindFloor(instanceID);
            // With nothing waiting the call returns without saving or pushing.
            if (floor == null || floor.realLevel <= floor.level)
            {
                return;
            }

            // Normally 1, since another upgrade is refused while one waits.
            int gained = floor.realLevel - floor.level;
            // A floor below level 1 has not earned yet, so its clock starts at this sync and no
            // income counts from before it.
            if (floor.level < 1)
            {
                // The income starts now: the first collection comes after one cooldown.
                floor.lastCollectTime = TimeUtility.Now();
                floor.canCollect = false;
            }
            floor.level = floor.realLevel;
            bool missionsChanged = AddProgress(KPIType.BuildFloor, gained);
            SaveAndPush(missionsChanged);
        }

        /// <summary>
        /// A floor's income is ready once its cooldown has passed since it was last collected.
        /// </summary>
        public void CheckFloorCollect(long instanceID)
        {
            var floor = FindFloor(instanceID);
            if (floor == null)
            {
                // An unknown floor is answered with a default position.
                Client.RaiseReplyCheckFloorCollect(InventoryResult.NotAvailable, default(Vec3PosInt));
                return;
            }
            var data = Data.GetFloorData(floor.itemID);
            if (!EarnsIncome(floor, data))
            {
                Client.RaiseReplyCheckFloorCollect(InventoryResult.NotAvailable, floor.pos);
                return;
            }
            // Once set, the flag stays until CollectFloor clears it, so later checks succeed
            // without looking at the cooldown again.
            if (!floor.canCollect)
            {
                if (!CooledDown(floor, data))
                {
                    Client.RaiseReplyCheckFloorCollect(InventoryResult.NotAvailable, floor.pos);
                    return;
                }
                // The new flag is saved and pushed so the client sees the income as ready.
                floor.canCollect = true;
                SavePlayer();
                PushInventory();
            }
            Client.RaiseReplyCheckFloorCollect(InventoryResult.Success, floor.pos);
        }

        public void CollectFloor(long instanceID)
        {
            var floor = FindFloor(instanceID);
            var data = floor == null ? null : Data.GetFloorData(floor.itemID);
            // A null floor makes EarnsIncome false, which ends the test before floor.canCollect is
            // read; otherwise either the flag or a passed cooldown is enough.
            if (!EarnsIncome(floor, data) || (!floor.canCollect && !CooledDown(floor, data)))
            {
                logger.Warn("Floor {0} has no income to collect.", instanceID);
                return;
            }

            // Collection pays the double-income buff as well, unlike the offline estimate.
            save.gold += FloorIncome(floor, data, true);
            floor.lastCollectTime = TimeUtility.Now();
            floor.canCollect = false;
            bool missionsChanged = AddProgress(KPIType.CollectFloor, 1);
            SaveAndPush(missionsChanged);
        }

        /// <summary>
        /// Once the level's completion is reached, the next level begins with its own building;
        /// gold, diamonds and survivors are kept.
        /// </summary>
        public void LoadNextLevel()
        {
            // When NotBegun holds the call returns without sending any reply.
            if (NotBegun())
            {
                return;
            }
            var levelData = Data.GetLevelData(save.level, save.round);
            // A level with no LevelData skips the completion check and goes straight to looking
            // for the next level.
            if (levelData != null && GetCompletion() < levelData.TotalCompletion)
            {
                Client.RaiseReplyLoadLevel(LevelResult.NotCompleted, save.level, save.round);
                return;
            }
            var next = Data.GetNextLevelData(save.level, save.round);
            if (next == null)
            {
                Client.RaiseReplyLoadLevel(LevelResult.MaxLevel, save.level, save.round);
                return;
            }

            save.level = next.Level;
            save.round = next.Round;
            // The new building from CreateFloors replaces every floor of the old one.
            save.floors = CreateFloors(save, next.Level, next.Round);
            SavePlayer();
            PushPlayer();
            PushInventory();
            Client.RaiseReplyLoadLevel(LevelResult.Success, save.level, save.round);
        }

        private FloorSave FindFloor(long instanceID)
        {
            // Returns null when there is no save or no floor with that ID.
            return save?.floors.FirstOrDefault(x => x.instanceID == instanceID);
        }

        private static bool EarnsIncome(FloorSave floor, FloorData data)
        {
            return floor != null && data != null && data.Type == FloorType.IncomeNormal && floor.level >= 1;
        }

        private static bool CooledDown(FloorSave floor, FloorData data)
        {
            // The cooldown in seconds is read at the floor's current level: with 30 at level 2, a
            // floor collected 20 seconds ago is not ready.
            return TimeUtility.Now() - floor.lastCollectTime >= TimeSpan.FromSeconds(data.CoolDown.GetValue(floor.level));
        }

        /// <summary>
        /// The gold of one collection: the floor's own output at its level, times 1 plus the rates
        /// of the income-rate floors, doubled while the double-income buff lasts (when asked).
        /// </summary>
        private long FloorIncome(FloorSave floor, FloorData data, bool withBuff)
        {
            // The floor's output at its level times IncomeRate: an output of 100 with a rate of
            // 1.5 gives 150, and 300 while the buff lasts.
            double income = data.AttributeValue.GetValue(floor.level) * IncomeRate();
            if (withBuff && TimeUtility.Now() < save.doubleIncomeDate)
            {
                income *= 2;
            }
            // The cast drops the fraction, so 150.9 pays 150.
            return (long)income;
        }

        private double IncomeRate()
        {
            // Adds the AttributeValue of every IncomeRate floor at its level before the total is
            // combined.
            double rate = 0;
            foreach (var floor in save.floors)
            {
                var data = Data.GetFloorData(floor.itemID);
                if (data != null && data.Type == FloorType.IncomeRate)
                {
                    rate += data.AttributeValue.GetValue(floor.level);
                }
            }
            // The summed rate passes through AbilityItemData.CalCombined as GlobalOut, and its
            // result is the multiplier of each collection.
            return AbilityItemData.CalCombined(ModifyDataType.GlobalOut, rate, 0, 0);
        }

        /// <summary>
        /// The completion of the building: what each floor's levels up to its own add.
        /// </summary>
        private float GetCompletion()
        {
            float completion = 0f;
            foreach (var floor in save.floors)
            {
                var data = Data.GetFloorData(floor.itemID);
                if (data == null)
                {
                    continue;
                }
                // Adds the floor's Completion entries from index 0 through its level, capped by
                // the list's length: level 2 with [1,2,3,4] adds 6, and an unbuilt floor at -1
                // adds nothing.
                for (int i = 0; i <= floor.level && i < data.Completion.Count; i++)
                {
                    completion += data.Completion[i];
                }
            }
            return completion;
        }
    }
}
