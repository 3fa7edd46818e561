/*
 * Handles the local server's rewards: the offline income, ad views, the level's airdrop and the
 * survivors' outside missions, all given through the gold, diamond and heart fields of the save.
 * The offline income is paid in three steps: SaveGoldSaveTime records when the player left,
 * GetOfflineGold works out the amount and keeps it in pendingOfflineGold, and ClaimOfflineGold
 * pays it and clears both fields, so a second claim finds nothing. Ad views go through GetAdSave,
 * which finds each ad's saved counts and starts the daily count again on a new day, and
 * CompleteAdView, which counts the view, gives the rewards and buff, then saves and pushes.
 * ViewAd, ClaimAdReward and the ad path of the offline claim share these two steps.
 */
using System;
using System.Collections.Generic;
using Dravetix.Data;
using Dravetix.Service;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// Rewards: the offline income, ads, the airdrop and the outside missions.
    /// </summary>
    public partial class LocalServerService
    {
        /// <summary>
        /// When the offline time counts from; null once its income is claimed.
        /// </summary>
        private DateTime? offlineStart;

        /// <summary>
        /// The offline income last worked out, waiting for its claim.
        /// </summary>
        private long pendingOfflineGold;

        #region Offline income

        /// <summary>
        /// Each call replaces the earlier exit time; nothing is checked about the time itself.
        /// </summary>
        public void SaveGoldSaveTime(DateTime exitTime)
        {
            if (NotBegun())
            {
                return;
            }
            offlineStart = exitTime;
        }

        /// <summary>
        /// Income earned while away: the floors' income per second times the share earned
        /// offline, for the time away up to the limit. Nothing when the time is too short or the
        /// floors earn nothing (ticks is then 0).
        /// </summary>
        public void GetOfflineGold()
        {
            var message = new OfflineRewardMessage();
            // Cleared first, so a call that finds nothing to pay also discards any amount not yet
            // claimed.
            pendingOfflineGold = 0;
            if (save != null && offlineStart.HasValue)
            {
                var config = Data.Config;
                var away = TimeUtility.Now() - offlineStart.Value;
                var max = TimeSpan.FromHours(config.MaxOfflineHours);
                // Time away is capped at MaxOfflineHours: with 8 hours, 10 hours away counts as 8,
                // while 3 hours counts as 3 and leaves 5 hours in extraTicks.
                var counted = away < max ? away : max;
                double perSecond = OfflineIncomePerSecond();
                // Counted seconds times the income per second, truncated: 7200 seconds at 0.5
                // gives 3600 gold.
                long gold = (long)(counted.TotalSeconds * perSecond);
                // The minimum is tested against the full time away, not the capped one.
                if (away.TotalSeconds >= config.MinOfflineSeconds && gold > 0)
                {
                    message.ticks = away.Ticks;
                    message.offlineGold = gold;
                    message.extraTicks = away < max ? (max - away).Ticks : 0;
                    message.totalTicks = max.Ticks;
                    message.offlineTicks = counted.Ticks;
                    // One hour of offline income at the current rate.
                    message.managerGold = (long)(perSecond * 3600);
                    message.overNormalMaxTime = away > max;
                    pendingOfflineGold = gold;
                }
            }
            // A reply is always raised; an empty message means there is nothing to claim.
            Client.RaiseReplyOfflineGold(message);
        }

        /// <summary>
        /// Claims the offline income: as it is, doubled for the offline reward's ad
        /// (OfflineAdScale; the ad plays first and counts as a view of it), or bought with
        /// diamonds (OfflineBuyPrice, OfflineBuyScale).
        /// </summary>
        public void ClaimOfflineGold(OfflineRewardState rewardState)
        {
            // With nothing pending, every kind of claim is answered with NoReward.
            if (save == null || pendingOfflineGold <= 0)
            {
                Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.NoReward, rewardState, 0);
                return;
            }

            var config = Data.Config;
            long gold = pendingOfflineGold;
            switch (rewardState)
            {
                case OfflineRewardState.NormalReward:
                    break;
                case OfflineRewardState.AdReward:
                    var adData = Data.GetAdvertisementItemData(AdCategory.OfflineReward);
                    var ad = GetAdSave(adData, TimeUtility.Now());
                    // The daily limit is checked before the ad plays.
                    if (adData.EnableDailyCount && ad.viewCount >= adData.DailyCount)
                    {
                        Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.NoReward, rewardState, 0);
                        return;
                    }
                    // The reply comes from the ad's callback, where pendingOfflineGold is read
                    // again, so a claim finished in the meantime leaves NoReward here.
                    AdvertisementManager.Instance.ShowImmediately(adData.AdSceneID, adData.ItemAdsType, result =>
                    {
                        if (result != AdsResult.Success || pendingOfflineGold <= 0)
                        {
                            Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.NoReward, rewardState, 0);
                            return;
                        }
                        // The pending amount times OfflineAdScale: 1000 with a scale of 2 pays
                        // 2000.
                        long doubled = pendingOfflineGold * config.OfflineAdScale;
                        save.gold += doubled;
                        pendingOfflineGold = 0;
                        offlineStart = null;
                        // CompleteAdView saves and pushes the player, which covers the gold added
                        // just above.
                        CompleteAdView(adData, ad, new ViewAdReplyMessage { Category = adData.Category });
                        Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.Success, rewardState, doubled);
                    });
                    return;
                case OfflineRewardState.BuyReward:
                    // Buying is refused without a change when diamonds fall short of
                    // OfflineBuyPrice.
                    if (save.diamond < config.OfflineBuyPrice)
                    {
                        Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.NotEnoughDiamond, rewardState, 0);
                        return;
                    }
                    save.diamond -= config.OfflineBuyPrice;
                    // The pending amount times OfflineBuyScale: 1000 with a scale of 3 pays 3000.
                    gold *= config.OfflineBuyScale;
                    break;
                default:
                    Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.NoReward, rewardState, 0);
                    return;
            }

            // The normal and bought claims end here; the ad claim has already returned and pays in
            // its callback.
            save.gold += gold;
            pendingOfflineGold = 0;
            offlineStart = null;
            SavePlayer();
            PushPlayer();
            Client.RaiseReplyClaimOfflineGold(OfflineRewardResult.Success, rewardState, gold);
        }

        private double OfflineIncomePerSecond()
        {
            double perSecond = 0;
            foreach (var floor in save.floors)
            {
                var data = Data.GetFloorData(floor.itemID);
                if (!EarnsIncome(floor, data))
                {
                    continue;
                }
                // The cooldown is held to at least 1 second, so a cooldown of 0 does not divide by
                // zero.
                float coolDown = Math.Max(1f, data.CoolDown.GetValue(floor.level));
                // Income per second without the buff: 60 gold every 30 seconds adds 2, and an
                // OfflineIncomeRate of 0.5 then gives 1 per second.
                perSecond += FloorIncome(floor, data, false) / coolDown;
            }
            return perSecond * Data.Config.OfflineIncomeRate;
        }

        #endregion

        #region Ads

        /// <summary>
        /// Plays the category's ad through the advertisement manager, unless the view is free,
        /// then gives its reward.
        /// </summary>
        public void ViewAd(AdCategory category)
        {
            var reply = new ViewAdReplyMessage { Category = category };
            var data = Data.GetAdvertisementItemData(category);
            if (save == null || data == null)
            {
                Client.RaiseReplyViewAd(ViewAdResult.Failed, reply);
                return;
            }
            var now = TimeUtility.Now();
            var ad = GetAdSave(data, now);
            // The checks run in a fixed order: the daily limit first, then the countdown, then
            // whether the view is free.
            if (data.EnableDailyCount && ad.viewCount >= data.DailyCount)
            {
                Client.RaiseReplyViewAd(ViewAdResult.TimesLimit, reply);
                return;
            }
            if (InCountdown(data, ad, now))
            {
                Client.RaiseReplyViewAd(ViewAdResult.CountingDown, reply);
                return;
            }

            // With DailyResetFree the free views come from today's count, otherwise from the
            // lifetime count: with FreeCount 1, the first view of each day is free in the first
            // case and only the very first view ever in the second.
            bool free = data.DailyResetFree ? ad.viewCount < data.FreeCount : ad.totalViewCount < data.FreeCount;
            if (free)
            {
                CompleteAdView(data, ad, reply);
                Client.RaiseReplyViewAd(ViewAdResult.Success, reply);
                return;
            }
            var ads = AdvertisementManager.Instance;
            // Without an advertisement manager the view fails before any ad plays.
            if (ads == null)
            {
                Client.RaiseReplyViewAd(ViewAdResult.Failed, reply);
                return;
            }
            // The AdSave fetched before the ad is the one counted in the callback.
            ads.ShowImmediately(data.AdSceneID, data.ItemAdsType, result =>
            {
                if (result != AdsResult.Success)
                {
                    Client.RaiseReplyViewAd(ViewAdResult.Failed, reply);
                    return;
                }
                CompleteAdView(data, ad, reply);
                Client.RaiseReplyViewAd(ViewAdResult.Success, reply);
            });
        }

        /// <summary>
        /// Gives the reward of an ad the client played itself (an interstitial).
        /// </summary>
        public void ClaimAdReward(string adSceneID)
        {
            var reply = new ViewAdReplyMessage();
            var data = Data.GetAdvertisementItemDataByScene(adSceneID);
            if (save == null || data == null)
            {
                Client.RaiseReplyClaimAdReward(adSceneID, InventoryResult.NotAvailable, reply);
                return;
            }
            reply.Category = data.Category;
            var ad = GetAdSave(data, TimeUtility.Now());
            // Only the daily limit is checked here; countdown and free views are not.
            if (data.EnableDailyCount && ad.viewCount >= data.DailyCount)
            {
                Client.RaiseReplyClaimAdReward(adSceneID, InventoryResult.NotAvailable, reply);
                return;
            }
            CompleteAdView(data, ad, reply);
            Client.RaiseReplyClaimAdReward(adSceneID, InventoryResult.Success, reply);
        }

        public void GetViewAdCountDown()
        {
            if (save != null)
            {
                // The state is pushed only when a save exists, but the reply is raised either way.
                PushState();
            }
            Client.RaiseReplyGetViewAdCountDown();
        }

        /// <summary>
        /// Counts the view, starts the countdown, gives the ad's rewards and buff, saves and
        /// pushes.
        /// </summary>
        private void CompleteAdView(AdvertisementItem data, AdSave ad, ViewAdReplyMessage reply)
        {
            var now = TimeUtility.Now();
            // Both counts rise, and startTime starts the countdown that InCountdown checks.
            ad.viewCount++;
            ad.totalViewCount++;
            ad.startTime = now;
            ad.lastViewTime = now;
            // Each reward given is added to the reply's EntryList.
            bool inventoryChanged = GiveRewards(data.RewardItems, reply.EntryList);
            if (data.BuffDuration > TimeSpan.Zero)
            {
                // The only buff is the double income; a new one adds to what is left.
                var from = save.doubleIncomeDate > now ? save.doubleIncomeDate : now;
                save.doubleIncomeDate = from + data.BuffDuration;
            }
            SavePlayer();
            // The inventory is pushed only when fragments were given.
            if (inventoryChanged)
            {
                PushInventory();
            }
            PushState();
            PushPlayer();
        }

        /// <summary>
        /// The ad's saved state, its daily count started again on a new day.
        /// </summary>
        private AdSave GetAdSave(AdvertisementItem data, DateTime now)
        {
            // An ad's state is created the first time it is asked for, keyed by its ItemID.
            if (!save.ads.TryGetValue(data.ItemID, out var ad))
            {
                ad = new AdSave();
                save.ads.Add(data.ItemID, ad);
            }
            // A view on an earlier day resets only the daily viewCount; totalViewCount keeps
            // counting.
            if (ad.viewCount > 0 && !ad.lastViewTime.IsSameDay(now))
            {
                ad.viewCount = 0;
            }
            return ad;
        }

        private static bool InCountdown(AdvertisementItem data, AdSave ad, DateTime now)
        {
            // The countdown applies only after the first view ever and runs from the last view's
            // startTime.
            return data.EnableCountdown && ad.totalViewCount > 0 && now - ad.startTime < data.CountDown;
        }

        #endregion

        #region Airdrop and outside missions

        /// <summary>
        /// The airdrop gives its RewardCount times the airdrop scale of every floor but the
        /// platforms; for diamonds (DiamondCost) it gives DiamondRewardScale times that.
        /// </summary>
        public void ClaimAirdropReward(int level, int round, OfflineRewardState rewardState)
        {
            var data = Data.GetAirDropData(level, round);
            // Only the airdrop of the level being played can be claimed.
            if (save == null || data == null || level != save.level || round != save.round)
            {
                Client.RaiseReplyClaimAirdropReward(InventoryResult.NotAvailable, round, level, rewardState);
                return;
            }

            // The scales of every floor but the platforms multiply: two floors at 1.2 and 1.5 with
            // RewardCount 100 give 1.8 × 100 = 180 gold.
            float scale = 1f;
            foreach (var floor in save.floors)
            {
                var floorData = Data.GetFloorData(floor.itemID);
                if (floorData != null && floorData.Type != FloorType.Platform)
                {
                    scale *= floorData.AirdropScale.GetValue(floor.level);
                }
            }
            long reward = (long)(scale * data.RewardCount);

            if (rewardState == OfflineRewardState.ExtractDiamonds)
            {
                if (save.diamond < data.DiamondCost)
                {
                    Client.RaiseReplyClaimAirdropReward(InventoryResult.NotEnoughResources, round, level, rewardState);
                    return;
                }
                save.diamond -= data.DiamondCost;
                // The diamond multiplier is at least 1, so a scale of 0 still pays the free
                // amount.
                reward *= Math.Max(1, data.DiamondRewardScale);
            }
            else if (rewardState != OfflineRewardState.ExtractFree)
            {
                // Any state other than the free or diamond claim is refused.
                Client.RaiseReplyClaimAirdropReward(InventoryResult.NotAvailable, round, level, rewardState);
                return;
            }

            save.gold += reward;
            SavePlayer();
            PushPlayer();
            Client.RaiseReplyClaimAirdropReward(InventoryResult.Success, round, level, rewardState);
        }

        /// <summary>
        /// Gives what a survivor brought back; a mission with Impact is raised by every floor but
        /// the empty ones: (RewardCount + their BranchValues) times their BranchScales.
        /// </summary>
        public void GetBranchMissionReward(int round, int level, BranchMission mission)
        {
            // The arguments arrive as round then level, but the lookup takes level then round.
            var data = save == null ? null : Data.GetBranchMissionData(level, round, mission);
            if (data == null)
            {
                // A missing mission or save ends the call with a warning and no reply.
                logger.Warn("No outside mission {0} in level {1} round {2}.", mission, level, round);
                return;
            }

            long count = data.RewardCount;
            if (data.Impact)
            {
                float scale = 1f;
                // The values add before the scales multiply: RewardCount 10 and two floors with
                // BranchValue 5 each and BranchScale 1 and 2 give (10 + 10) × 2 = 40.
                float baseValue = data.RewardCount;
                foreach (var floor in save.floors)
                {
                    var floorData = Data.GetFloorData(floor.itemID);
                    if (floorData == null || floorData.Type == FloorType.Kong)
                    {
                        continue;
                    }
                    scale *= floorData.BranchScale.GetValue(floor.level);
                    baseValue += floorData.BranchValue.GetValue(floor.level);
                }
                // The cast drops the fraction of the scaled count.
                count = (int)(scale * baseValue);
            }
            // The mission's reward is paid in its RewardType currency.
            AddCurrency(data.RewardType, count);
            SavePlayer();
            PushPlayer();
        }

        #endregion

        #region Giving

        /// <summary>
        /// Gives each reward and lists it in entries. Returns whether the inventory changed
        /// (fragments).
        /// </summary>
        private bool GiveRewards(IEnumerable<Reward> rewards, List<Reward> entries)
        {
            bool inventoryChanged = false;
            foreach (var reward in rewards)
            {
                switch (reward.ItemType)
                {
                    case ItemType.Currency:
                        {
                            var currency = Data.GetCurrencyItemData(reward.ItemID);
                            if (currency == null)
                            {
                                logger.Warn("Unknown currency {0}.", reward.ItemID);
                                // Skipping with continue also keeps the unknown reward out of
                                // entries.
                                continue;
                            }
                            // The item's own Amount times how many were rewarded: 100 gold items
                            // awarded 3 times give 300.
                            AddCurrency(currency.CurrencyType, currency.Amount * reward.Amount);
                        }
                        break;
                    case ItemType.Heart:
                        {
                            var heart = Data.GetHeartItemData(reward.ItemID);
                            if (heart == null)
                            {
                                logger.Warn("Unknown heart item {0}.", reward.ItemID);
                                continue;
                            }
                            AddCurrency(CurrencyType.Heart, heart.Amount * reward.Amount);
                        }
                        break;
                    case ItemType.Fragment:
                        // A fragment not yet owned starts from a count of 0.
                        save.fragments.TryGetValue(reward.ItemID, out var count);
                        save.fragments[reward.ItemID] = count + reward.Amount;
                        inventoryChanged = true;
                        break;
                    default:
                        logger.Warn("Rewards of type {0} are not given.", reward.ItemType);
                        continue;
                }
                // Only rewards that were given are listed.
                entries.Add(reward);
            }
            return inventoryChanged;
        }

        /// <summary>
        /// Hearts stop at their capacity.
        /// </summary>
        private void AddCurrency(CurrencyType type, long amount)
        {
            // Currency types other than gold, diamond and heart change nothing.
            switch (type)
            {
                case CurrencyType.Gold:
                    save.gold += amount;
                    break;
                case CurrencyType.Diamond:
                    save.diamond += amount;
                    break;
                case CurrencyType.Heart:
                    // Hearts are capped: with capacity 5, 4 hearts plus 3 gives 5.
                    save.heart = (int)Math.Min(save.heartCapacity, save.heart + amount);
                    break;
            }
        }

        #endregion
    }
}
