/*
 * Prices bound goods at a ceiling that rises with recent purchase heat and falls again while the
 * item sits idle. Each item template id has a mutable runtime state in one dictionary, and every
 * read or write of that dictionary or config happens under a single lock. A unit costs the
 * seven-day average silver times the premium factor times one plus the heat step times the window
 * volume, rounded and then clamped between the item's floor and hard cap. Price reads and
 * purchases first apply idle decay, so reading a price can change stored heat. A purchase charges
 * each unit at the price before that unit adds its heat. An unknown item id gets a default state
 * on first use.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public sealed class DynamicCeilingShop
    {
        /// <summary>
        /// Replaced as a whole by UpdateConfig under _sync. The Config getter reads it without
        /// taking the lock.
        /// </summary>
        private DynamicCeilingShopConfig _config;
        private readonly object _sync = new();
        /// <summary>
        /// Live per-item states keyed by template id. Entries are only touched under _sync, and
        /// GetItemStateSnapshot hands out copies rather than these objects.
        /// </summary>
        private readonly Dictionary<int, CeilingShopItemRuntimeState> _states = new();

        public DynamicCeilingShop(DynamicCeilingShopConfig? config = null)
        {
            _config = config ?? new DynamicCeilingShopConfig();
            RebuildStatesFromConfig(_config);
        }

        public string ShopId => _config.ShopId;

        public DynamicCeilingShopConfig Config => _config;

        public void UpdateConfig(DynamicCeilingShopConfig newConfig)
        {
            ArgumentNullException.ThrowIfNull(newConfig);

            lock (_sync)
            {
                _config = newConfig;
                // Rebuilding updates or adds entries but never removes any. Existing items keep
                // their heat and timestamps, and items left out of the new config stay priced.
                RebuildStatesFromConfig(newConfig);
            }
        }

        /// <summary>
        /// Example: avg 80,000, premium 1.2, step 0.05, volume 4 gives 80,000 × 1.2 × 1.2 =
        /// 115,200, which lies inside floor 100,000 and cap 200,000. A premium below 1 counts as 1,
        /// and a negative step or volume counts as 0.
        /// </summary>
        public static long ComputeUnitPrice(
            long sevenDayAvgSilver,
            double premiumFactor,
            double heatStepPerUnit,
            double windowPurchaseVolume,
            long floorPrice,
            long hardCapPrice)
        {
            var raw = sevenDayAvgSilver
                      * Math.Max(1.0, premiumFactor)
                      * (1.0 + Math.Max(0.0, heatStepPerUnit) * Math.Max(0.0, windowPurchaseVolume));
            // Rounds half away from zero, so 115,200.5 becomes 115,201.
            var rounded = (long)Math.Round(raw, MidpointRounding.AwayFromZero);
            var floor = Math.Max(1L, floorPrice);
            // The floor is at least 1 and the cap is lifted to the floor when it is lower, which
            // keeps Math.Clamp from throwing on min > max.
            var hardCap = Math.Max(floor, hardCapPrice);
            return Math.Clamp(rounded, floor, hardCap);
        }

        /// <summary>
        /// The heat-free price, with step and volume both zero, so it depends only on the average,
        /// premium, floor and cap.
        /// </summary>
        public static long ComputeBaseCeilingPrice(
            long sevenDayAvgSilver,
            double premiumFactor,
            long floorPrice,
            long hardCapPrice)
        {
            return ComputeUnitPrice(
                sevenDayAvgSilver,
                premiumFactor,
                0.0,
                0.0,
                floorPrice,
                hardCapPrice);
        }

        public long GetCurrentUnitPrice(int itemTemplateId, DateTimeOffset? nowUtc = null)
        {
            lock (_sync)
            {
                var state = GetOrCreateStateUnlocked(itemTemplateId);
                // Decay changes the stored heat before pricing, so this getter has a side effect
                // and may also create the item's state.
                ApplyIdleDecayIfNeededUnlocked(state, nowUtc ?? DateTimeOffset.UtcNow);
                return ComputeUnitPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    _config.HeatStepPerUnit,
                    state.WindowPurchaseVolume,
                    state.FloorPrice,
                    state.HardCapPrice);
            }
        }

        public long GetBaseCeilingUnitPrice(int itemTemplateId)
        {
            lock (_sync)
            {
                // No decay is applied here because this price ignores heat, but an unknown id
                // still gets a default state added.
                var state = GetOrCreateStateUnlocked(itemTemplateId);
                return ComputeBaseCeilingPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    state.FloorPrice,
                    state.HardCapPrice);
            }
        }

        public CeilingShopPurchaseQuote RecordPurchase(
            int itemTemplateId,
            int quantity,
            DateTimeOffset? purchaseTimeUtc = null)
        {
            // A quantity of zero or less is charged and recorded as one unit.
            var safeQuantity = Math.Max(1, quantity);
            var purchaseTime = purchaseTimeUtc ?? DateTimeOffset.UtcNow;

            lock (_sync)
            {
                var state = GetOrCreateStateUnlocked(itemTemplateId);
                ApplyIdleDecayIfNeededUnlocked(state, purchaseTime);

                var basePrice = ComputeBaseCeilingPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    state.FloorPrice,
                    state.HardCapPrice);

                var firstUnit = ComputeUnitPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    _config.HeatStepPerUnit,
                    state.WindowPurchaseVolume,
                    state.FloorPrice,
                    state.HardCapPrice);

                var total = 0L;
                // Example: avg 100,000, premium 1, step 0.1, volume 0, quantity 3 gives unit
                // prices of 100,000, 110,000 and 120,000, for a total of 330,000. Volume ends at
                // 3, so the price after the purchase is 130,000.
                for (var i = 0; i < safeQuantity; i++)
                {
                    var unitNow = ComputeUnitPrice(
                        state.SevenDayAvgSilver,
                        _config.PremiumFactor,
                        _config.HeatStepPerUnit,
                        state.WindowPurchaseVolume,
                        state.FloorPrice,
                        state.HardCapPrice);
                    total += unitNow;
                    state.WindowPurchaseVolume += 1.0; // 热度+1/件
                }

                state.LastPurchaseAtUtc = purchaseTime;
                // Resetting the decay clock to the purchase time makes idle decay count from the
                // latest purchase.
                state.LastDecayEvaluatedAtUtc = purchaseTime;

                var lastUnitAfterPurchase = ComputeUnitPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    _config.HeatStepPerUnit,
                    state.WindowPurchaseVolume,
                    state.FloorPrice,
                    state.HardCapPrice);

                // IsBound is always true for this shop.
                return new CeilingShopPurchaseQuote(
                    _config.ShopId,
                    state.ItemTemplateId,
                    state.Name,
                    safeQuantity,
                    IsBound: true,
                    BaseCeilingUnitPrice: basePrice,
                    UnitPriceBeforePurchase: firstUnit,
                    UnitPriceAfterPurchase: lastUnitAfterPurchase,
                    TotalSilverCost: total,
                    WindowVolumeAfterPurchase: state.WindowPurchaseVolume);
            }
        }

        /// <summary>
        /// 供测试或生命周期服务调用：把玩家空闲时间手动推到“被评估时间”，
        /// 按配置的间隔衰减热度。
        /// </summary>
        public long AdvanceIdleTimeAndDecay(int itemTemplateId, TimeSpan idleDuration)
        {
            lock (_sync)
            {
                var state = GetOrCreateStateUnlocked(itemTemplateId);
                // The assumed time is measured from the last purchase. If decay has already been
                // evaluated past that point, the elapsed time is negative and nothing decays.
                var assumedNow = state.LastPurchaseAtUtc + idleDuration;
                ApplyIdleDecayIfNeededUnlocked(state, assumedNow);
                return ComputeUnitPrice(
                    state.SevenDayAvgSilver,
                    _config.PremiumFactor,
                    _config.HeatStepPerUnit,
                    state.WindowPurchaseVolume,
                    state.FloorPrice,
                    state.HardCapPrice);
            }
        }

        /// <summary>
        /// Returns a copy, so changes made by the caller never reach the shop's state.
        /// </summary>
        public CeilingShopItemRuntimeState GetItemStateSnapshot(int itemTemplateId)
        {
            lock (_sync)
            {
                var state = GetOrCreateStateUnlocked(itemTemplateId);
                return new CeilingShopItemRuntimeState
                {
                    ItemTemplateId = state.ItemTemplateId,
                    Name = state.Name,
                    IsGem = state.IsGem,
                    GemLevel = state.GemLevel,
                    SevenDayAvgSilver = state.SevenDayAvgSilver,
                    FloorPrice = state.FloorPrice,
                    HardCapPrice = state.HardCapPrice,
                    WindowPurchaseVolume = state.WindowPurchaseVolume,
                    LastPurchaseAtUtc = state.LastPurchaseAtUtc,
                    LastDecayEvaluatedAtUtc = state.LastDecayEvaluatedAtUtc
                };
            }
        }

        /// <summary>
        /// Upserts by template id. The last duplicate id in Goods wins, and heat is set to 0 only
        /// for newly created entries.
        /// </summary>
        private void RebuildStatesFromConfig(DynamicCeilingShopConfig cfg)
        {
            foreach (var good in cfg.Goods)
            {
                if (_states.TryGetValue(good.ItemTemplateId, out var existing))
                {
                    existing.Name = good.Name;
                    existing.IsGem = good.IsGem;
                    existing.GemLevel = good.GemLevel;
                    existing.SevenDayAvgSilver = good.SevenDayAvgSilver;
                    existing.FloorPrice = good.FloorPrice;
                    existing.HardCapPrice = good.HardCapPrice;
                    continue;
                }

                _states[good.ItemTemplateId] = new CeilingShopItemRuntimeState
                {
                    ItemTemplateId = good.ItemTemplateId,
                    Name = good.Name,
                    IsGem = good.IsGem,
                    GemLevel = good.GemLevel,
                    SevenDayAvgSilver = good.SevenDayAvgSilver,
                    FloorPrice = good.FloorPrice,
                    HardCapPrice = good.HardCapPrice,
                    WindowPurchaseVolume = 0,
                };
            }
        }

        /// <summary>
        /// The caller must already hold _sync. Defaults for unknown ids: the average of 80,000 sits
        /// below the 100,000 floor, so with premium 1 the base price is lifted to 100,000.
        /// </summary>
        private CeilingShopItemRuntimeState GetOrCreateStateUnlocked(int itemTemplateId)
        {
            if (_states.TryGetValue(itemTemplateId, out var state))
            {
                return state;
            }

            // The gem check decides both the display name and whether GemLevel is 1 or null.
            var created = new CeilingShopItemRuntimeState
            {
                ItemTemplateId = itemTemplateId,
                Name = EightGemSynthesisRules.IsCoreEightGem(itemTemplateId)
                    ? $"绑定1级{EightGemSynthesisRules.GetCoreGemName(itemTemplateId)}"
                    : $"绑定商品_{itemTemplateId}",
                IsGem = EightGemSynthesisRules.IsCoreEightGem(itemTemplateId),
                GemLevel = EightGemSynthesisRules.IsCoreEightGem(itemTemplateId) ? 1 : null,
                SevenDayAvgSilver = 80_000,
                FloorPrice = 100_000,
                HardCapPrice = 200_000,
                WindowPurchaseVolume = 0
            };

            _states[itemTemplateId] = created;
            return created;
        }

        private void ApplyIdleDecayIfNeededUnlocked(
            CeilingShopItemRuntimeState state,
            DateTimeOffset nowUtc)
        {
            // With no heat the decay clock is left where it is. The next purchase resets it.
            if (state.WindowPurchaseVolume <= 0)
            {
                return;
            }

            // The interval is at least one minute, which also guards the division below.
            var intervalMinutes = Math.Max(1.0, _config.DecayIntervalMinutes);
            var elapsedMinutes = (nowUtc - state.LastDecayEvaluatedAtUtc).TotalMinutes;
            if (elapsedMinutes < intervalMinutes)
            {
                return;
            }

            // Only whole intervals count. Example: interval 30 and elapsed 75 minutes gives 2
            // ticks.
            var ticks = (int)Math.Floor(elapsedMinutes / intervalMinutes);
            // The rate is kept between 0.05 and 1.0, so every tick removes at least 5% of the heat
            // plus 2.
            var decayRate = Math.Clamp(_config.DecayRatePerInterval, 0.05, 1.0);

            // 每个间隔按衰减率保留热度，并额外扣 2 单位惩罚
            for (var i = 0; i < ticks; i++)
            {
                // Example: volume 10 at rate 0.5 drops to 10 × 0.5 − 2 = 3, and on the next tick
                // to 1.5 − 2 = −0.5, which is clamped to 0.
                state.WindowPurchaseVolume = state.WindowPurchaseVolume * (1.0 - decayRate) - 2.0;
                if (state.WindowPurchaseVolume <= 0.05)
                {
                    state.WindowPurchaseVolume = 0;
                    // Once heat reaches 0 the remaining ticks would leave it at 0, so the loop
                    // stops early. The clock below still advances by every tick.
                    break;
                }
            }

            // The clock moves forward by whole ticks rather than to nowUtc. In the 75-minute
            // example it moves 60 minutes, and the 15 left over count toward the next tick.
            state.LastDecayEvaluatedAtUtc = state.LastDecayEvaluatedAtUtc.AddMinutes(ticks * intervalMinutes);
        }
    }
}
