/*
 * Computes one reward evaluation for a table and a context. Evaluate runs four stages in a fixed
 * order: formula rules, weighted pools, independent drops, then the optional sixteen-slot wheel.
 * All of them draw from one Random, so a seeded replay only repeats its results when the stages
 * and tables are unchanged. The pools and independent rules also share a working copy of the pity
 * counters and one set of currency, item and pet ledgers. Each hit goes through AppendDropToDelta,
 * which sorts it by resource key into those ledgers. The wheel builds its own separate ledger,
 * which is returned beside the main delta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 奖励表动态评估与掉落矩阵引擎。
/// 支持公式结算、带保底权重池、独立掉落规则级联计算。
/// </summary>
public static class RewardTableEvaluator
{
    /// <summary>
    /// Key names for instance metadata; in this code only MetaEquipmentQuality is written, by
    /// AppendDropToDelta.
    /// </summary>
    public const string MetaGemLevel = "GemLevel";
    public const string MetaUnidentifiedLuckTier = "UnidentifiedLuckTier";
    public const string MetaEquipmentIdentified = "EquipmentIdentified";
    public const string MetaEquipmentQuality = "EquipmentQuality";
    public const string MetaEquipSlot = "equipSlot";
    public const string MetaEquipLevel = "equipLevel";
    public const string MetaPetModel = "PetModel";
    public const string MetaPetKind = "PetKind";
    public const string MetaPetIsBaby = "PetIsBaby";
    public const string MetaForceUnbound = "ForceUnbound";
    public const string MetaRewardRuleId = "RewardRuleId";

    /// <summary>
    /// 评估奖励表定义在当前上下文环境下的抽取结果。
    /// </summary>
    public static RewardEvaluationResult Evaluate(
        RewardTableDefinition table,
        RewardEvaluationContext context,
        Random? customRandom = null)
    {
        ArgumentNullException.ThrowIfNull(table);
        ArgumentNullException.ThrowIfNull(context);

        // An injected Random wins, then a Random seeded from DeterministicSeed, then the shared
        // instance. Every NextDouble and Next call below advances it, so the order of calls
        // decides which values each stage sees.
        var rng = customRandom ?? (context.DeterministicSeed.HasValue 
            ? new Random(context.DeterministicSeed.Value) 
            : Random.Shared);

        // 1. 初始化上下文计数器快照
        var updatedPityCounters = new Dictionary<string, int>(StringComparer.Ordinal);
        // The caller's counters are copied into a new ordinal dictionary, so the input snapshot is
        // left unchanged and the result carries the updated copy.
        if (context.PityCounters != null)
        {
            foreach (var kvp in context.PityCounters)
            {
                updatedPityCounters[kvp.Key] = kvp.Value;
            }
        }

        var firedThresholds = new List<string>();
        // Currency keys are case-insensitive, so "Gold" and "gold" sum into one entry.
        var currencyDeltas = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        var itemDeltas = new List<EconomyItemDelta>();
        var petDeltas = new List<EconomyPetDelta>();

        // 提取隔离区确定性 RNG 目标覆盖
        string? overrideTarget = context.RngOverrideTarget;
        // An explicit target wins, and the resolver is asked only when the target is blank. The
        // one resolved value is then matched against pool EntryIds, independent RuleIds and wheel
        // slots alike.
        if (string.IsNullOrWhiteSpace(overrideTarget) && context.RngOverrideResolver != null)
        {
            overrideTarget = context.RngOverrideResolver.Invoke(context.AccountId, table.TableId);
        }

        // 2. 执行基础公式结算
        var level = Math.Max(1, context.TeamAverageLevel);
        var ring = Math.Max(1, context.RingIndex);
        var decayMul = Math.Clamp(context.DecayMultiplier, 0.0, 10.0);

        foreach (var rule in table.FormulaRewards)
        {
            // Example: BaseAmount 100, LevelFactor 2, RingFactor 5, level 69, ring 3 gives 100 +
            // 138 + 15 = 253. With a decay of 0.5 this becomes 126.5, which rounds away from zero
            // to 127.
            var rawAmount = rule.BaseAmount + (rule.LevelFactor * level) + (rule.RingFactor * ring);
            if (rule.ApplyDecay)
            {
                rawAmount *= decayMul;
            }

            long finalAmount = (long)Math.Round(rawAmount, MidpointRounding.AwayFromZero);
            // Results of zero or below are dropped, so negative factors can never subtract
            // currency.
            if (finalAmount <= 0)
            {
                continue;
            }

            // The double-point adjustment is applied to the already rounded positive amount.
            finalAmount = ResourceCatalog.ApplyDoublePointIsolation(finalAmount, rule.ResourceKey, context.IsDoublePointActive, table.DoublePointIsolation);
            AddCurrencyDelta(currencyDeltas, rule.ResourceKey, finalAmount);
        }

        // 3. 执行带保底机制的加权随机掉落池
        foreach (var pool in table.WeightedPools)
        {
            // A null or empty entry list skips the pool without touching its pity counter.
            if (pool.Entries is not { Count: > 0 })
            {
                continue;
            }

            var hasPity = !string.IsNullOrWhiteSpace(pool.PityCounterKey) && pool.PityThreshold > 0;
            var currentPityCount = (hasPity && updatedPityCounters.TryGetValue(pool.PityCounterKey!, out var cnt)) ? cnt : 0;
            // The stored count holds misses so far, and pity fires on the draw that would reach
            // the threshold. With threshold 10 and count 9, 9 + 1 >= 10 triggers.
            var isPityTriggered = hasPity && (currentPityCount + 1 >= pool.PityThreshold);

            // 隔离区确定性测试目标指派
            WeightedDropEntry? forced = null;
            if (!string.IsNullOrWhiteSpace(overrideTarget))
            {
                // The first entry whose EntryId matches, ignoring case, is forced.
                forced = pool.Entries.FirstOrDefault(e => string.Equals(e.EntryId, overrideTarget, StringComparison.OrdinalIgnoreCase));
            }

            // The conditions short-circuit in order: forced, pity, certain, then roll. NextDouble
            // is consumed only when none of the earlier ones holds and the probability is above 0.
            var shouldFire = forced != null || isPityTriggered || pool.TriggerProbability >= 1.0 || (pool.TriggerProbability > 0.0 && rng.NextDouble() < pool.TriggerProbability);
            if (!shouldFire)
            {
                if (hasPity)
                {
                    // A miss increments the counter, which starts at 0 when the key is absent.
                    updatedPityCounters[pool.PityCounterKey!] = currentPityCount + 1;
                }
                continue;
            }

            if (hasPity)
            {
                // Any fire resets the counter, whether forced, natural or pity. Only pity-caused
                // fires are reported in firedThresholds.
                updatedPityCounters[pool.PityCounterKey!] = 0;
                if (isPityTriggered)
                {
                    firedThresholds.Add(pool.PityCounterKey!);
                }
            }

            // A forced entry skips the weighted pick. When no entry has a positive weight, pick is
            // null and nothing is added, although the counter was still reset.
            var pick = forced ?? PickWeightedEntry(pool.Entries, rng);
            if (pick != null)
            {
                AppendDropToDelta(pick.ResourceKey, pick.ItemTemplateId, pick.Amount, pick.PoolTier, pick.InstanceRollSpec, rng, currencyDeltas, itemDeltas, petDeltas);
            }
        }

        // 4. 执行独立概率掉落规则
        foreach (var rule in table.IndependentDrops)
        {
            // The pity rules match the pool stage, but forcing matches on RuleId and the rule's
            // own fields are the drop.
            var hasPity = !string.IsNullOrWhiteSpace(rule.PityCounterKey) && rule.PityThreshold > 0;
            var currentPityCount = (hasPity && updatedPityCounters.TryGetValue(rule.PityCounterKey!, out var cnt)) ? cnt : 0;
            var isPityTriggered = hasPity && (currentPityCount + 1 >= rule.PityThreshold);

            var isForced = !string.IsNullOrWhiteSpace(overrideTarget) && string.Equals(rule.RuleId, overrideTarget, StringComparison.OrdinalIgnoreCase);
            var shouldFire = isForced || isPityTriggered || rule.Probability >= 1.0 || (rule.Probability > 0.0 && rng.NextDouble() < rule.Probability);

            if (!shouldFire)
            {
                if (hasPity)
                {
                    updatedPityCounters[rule.PityCounterKey!] = currentPityCount + 1;
                }
                continue;
            }

            if (hasPity)
            {
                updatedPityCounters[rule.PityCounterKey!] = 0;
                if (isPityTriggered)
                {
                    firedThresholds.Add(rule.PityCounterKey!);
                }
            }

            AppendDropToDelta(rule.ResourceKey, rule.ItemTemplateId, rule.Amount, rule.PoolTier, rule.InstanceRollSpec, rng, currencyDeltas, itemDeltas, petDeltas);
        }

        // 5. 执行十六面幸运转盘模型（Wheel16）游标抽取结算
        Wheel16DrawOutcome? wheelOutcome = null;
        var wheel = table.Wheel16;
        // Wheel16 runs only when it is enabled and has slots. DrawWheel16 still throws unless
        // there are exactly 16, and its delta is not merged into finalDelta.
        if (wheel != null && wheel.Enabled && wheel.Slots?.Count > 0)
        {
            wheelOutcome = DrawWheel16(table.Wheel16!, overrideTarget, rng);
        }

        // Empty ledgers are passed as null rather than as empty collections.
        var finalDelta = new EconomyResourceDelta(
            currencyDeltas.Count > 0 ? currencyDeltas : null,
            itemDeltas.Count > 0 ? itemDeltas : null,
            petDeltas.Count > 0 ? petDeltas : null);

        // The updated counters and fired keys are returned for the caller to store; Evaluate does
        // not write them back itself.
        return new RewardEvaluationResult(
            table.TableId,
            finalDelta,
            wheelOutcome,
            updatedPityCounters,
            firedThresholds);
    }

    /// <summary>
    /// 纯函数化执行十六面转盘游标扫描抽取（要求恰好包含 16 个扇区）。
    /// </summary>
    /// <param name="wheel">十六面转盘配置。</param>
    /// <param name="overrideTarget">隔离区指定开出物标识（可选）。</param>
    /// <param name="customRandom">注入确定性随机数生成器。</param>
    public static Wheel16DrawOutcome DrawWheel16(Wheel16Config wheel, string? overrideTarget = null, Random? customRandom = null)
    {
        ArgumentNullException.ThrowIfNull(wheel);
        if (wheel.Slots == null || wheel.Slots.Count != 16)
        {
            throw new InvalidOperationException($"Wheel16 '{wheel.WheelId}' 必须精确包含 16 个扇区（当前为 {wheel.Slots?.Count ?? 0} 个）。");
        }

        var rng = customRandom ?? Random.Shared;
        Wheel16SlotConfig? winningSlot = null;

        if (!string.IsNullOrWhiteSpace(overrideTarget))
        {
            // The override is first read as an integer and matched against the SlotIndex property,
            // not the list position. Otherwise it is compared with SlotId or Label, ignoring case.
            // A target that matches no slot falls through to a random draw.
            if (int.TryParse(overrideTarget, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int forcedIdx))
            {
                winningSlot = wheel.Slots.FirstOrDefault(s => s.SlotIndex == forcedIdx);
            }
            if (winningSlot == null)
            {
                winningSlot = wheel.Slots.FirstOrDefault(s =>
                    string.Equals(s.SlotId, overrideTarget, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(s.Label, overrideTarget, StringComparison.OrdinalIgnoreCase));
            }
        }

        if (winningSlot == null)
        {
            // Only positive weights count toward the total, and the scan below skips the same
            // slots.
            int totalSectorWeight = 0;
            foreach (var s in wheel.Slots)
            {
                if (s.Weight > 0)
                {
                    totalSectorWeight += s.Weight;
                }
            }

            if (totalSectorWeight <= 0)
            {
                throw new InvalidOperationException($"Wheel16 '{wheel.WheelId}' 扇区总权重必须大于 0。");
            }
            
            // Next(total) gives 0 to total minus 1. With weights 50, 0, 30 the total is 80: picks
            // 0 to 49 land on the first slot, and 50 to 79 land on the third.
            int pickWeight = rng.Next(totalSectorWeight);
            int accWeight = 0;
            foreach (var s in wheel.Slots)
            {
                if (s.Weight <= 0)
                {
                    continue;
                }

                accWeight += s.Weight;
                if (pickWeight < accWeight)
                {
                    winningSlot = s;
                    break;
                }
            }
            
            if (winningSlot == null)
            {
                winningSlot = wheel.Slots[^1];
            }
        }

        var resourceDeltas = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        var itemDeltas = new List<EconomyItemDelta>();
        var petDeltas = new List<EconomyPetDelta>();

        // The wheel hit is written into ledgers local to this draw, separate from any Evaluate
        // ledgers.
        AppendDropToDelta(winningSlot.ResourceKey, winningSlot.ItemTemplateId, winningSlot.Amount, winningSlot.PoolTier, winningSlot.InstanceRollSpec, rng, resourceDeltas, itemDeltas, petDeltas);

        var delta = new EconomyResourceDelta(
            resourceDeltas.Count > 0 ? resourceDeltas : null,
            itemDeltas.Count > 0 ? itemDeltas : null,
            petDeltas.Count > 0 ? petDeltas : null);

        // The reported index is the slot's SlotIndex property.
        return new Wheel16DrawOutcome(wheel.WheelId, winningSlot.SlotIndex, winningSlot, delta);
    }

    /// <summary>
    /// 加权随机轮询抓取单条掉落项目。
    /// </summary>
    private static WeightedDropEntry? PickWeightedEntry(IReadOnlyList<WeightedDropEntry> entries, Random rng)
    {
        // The same cumulative scan is used as in the wheel, but here it returns null instead of
        // throwing when no entry has a positive weight.
        var totalWeight = 0;
        foreach (var e in entries)
        {
            if (e.Weight > 0)
            {
                totalWeight += e.Weight;
            }
        }

        if (totalWeight <= 0)
        {
            return null;
        }

        var pickCursor = rng.Next(totalWeight);
        var accumulated = 0;

        foreach (var e in entries)
        {
            if (e.Weight <= 0)
            {
                continue;
            }

            accumulated += e.Weight;
            if (pickCursor < accumulated)
            {
                return e;
            }
        }

        return entries[^1];
    }

    /// <summary>
    /// 将评估命中的单条掉落规则解析并加载至增量账本集合中。
    /// </summary>
    public static void AppendDropToDelta(
        string resourceKey,
        int? itemTemplateId,
        long amount,
        EconomyPoolTier poolTier,
        ItemInstanceRollSpec? spec,
        Random rng,
        Dictionary<string, long> currencyDeltas,
        List<EconomyItemDelta> itemDeltas,
        List<EconomyPetDelta> petDeltas)
    {
        // 1. 根据 ForceUnbound 指令与池级绑定铁律判定绑定状态
        bool? boundOverride = spec?.ForceUnbound == true ? false : null;
        var isBound = ResourceCatalog.ResolveBoundFlag(poolTier, boundOverride);

        if (string.Equals(resourceKey, "item", StringComparison.OrdinalIgnoreCase))
        {
            // 2. 解析宝石等级范围区间
            int? resolvedGemLevel = spec?.GemLevel;
            // An explicit GemLevel wins. A range is used only when both bounds are set; swapped
            // bounds are put back in order, and the + 1 makes Next's exclusive upper bound
            // inclusive. Min 5 and max 3 yields 3 to 5.
            if (resolvedGemLevel is null && spec != null && spec.GemLevelMin is int minLvl && spec.GemLevelMax is int maxLvl)
            {
                var aMin = Math.Min(minLvl, maxLvl);
                var aMax = Math.Max(minLvl, maxLvl);
                resolvedGemLevel = (aMin == aMax) ? aMin : rng.Next(aMin, aMax + 1);
            }

            string? resolvedEquipQuality = null;
            if (spec?.EquipmentIdentified == true)
            {
                // An identified item with a blank quality defaults to "standard".
                resolvedEquipQuality = string.IsNullOrWhiteSpace(spec.EquipmentQuality) ? "standard" : spec.EquipmentQuality;
            }

            Dictionary<string, string>? extraMeta = null;
            if (spec?.ExtraMeta is { Count: > 0 })
            {
                // The spec's metadata is copied, so adding the quality below never changes the
                // configured dictionary.
                extraMeta = new Dictionary<string, string>(spec.ExtraMeta, StringComparer.Ordinal);
            }

            // The item delta has no quality field, so an identified quality travels in the
            // instance meta under MetaEquipmentQuality.
            if (resolvedEquipQuality != null)
            {
                extraMeta ??= new Dictionary<string, string>(StringComparer.Ordinal);
                extraMeta[MetaEquipmentQuality] = resolvedEquipQuality;
            }

            // A missing template becomes 0, and the count is raised to at least 1 before the cast
            // to int.
            itemDeltas.Add(new EconomyItemDelta(
                ItemTemplateId: itemTemplateId ?? 0,
                DeltaCount: (int)Math.Max(1, amount),
                PoolTier: poolTier,
                IsBound: isBound,
                UnidentifiedLuckTier: spec?.UnidentifiedLuckTier,
                GemLevel: resolvedGemLevel,
                InstanceMeta: extraMeta));
        }
        else if (string.Equals(resourceKey, "pet", StringComparison.OrdinalIgnoreCase))
        {
            // The pet template comes from spec.PetTemplateId, then the drop's template, then 1.
            // The pet is a variant only when PetKind is exactly "变异", and it always starts at
            // level 0.
            petDeltas.Add(new EconomyPetDelta(
                PetTemplateId: spec?.PetTemplateId ?? itemTemplateId ?? 1,
                DeltaCount: (int)Math.Max(1, amount),
                InitialLevel: 0,
                IsVariant: string.Equals(spec?.PetKind, "变异", StringComparison.Ordinal),
                IsBaby: spec?.PetIsBaby ?? true,
                PoolTier: poolTier,
                IsBound: isBound));
        }
        else
        {
            // Any key other than "item" or "pet" is treated as a currency, with at least 1 added.
            AddCurrencyDelta(currencyDeltas, resourceKey, Math.Max(1, amount));
        }
    }

    /// <summary>
    /// 匯總仿貨幣性質的資源量。
    /// </summary>
    private static void AddCurrencyDelta(Dictionary<string, long> currencyDeltas, string key, long amount)
    {
        // Repeated keys are summed, so several rules for the same currency add up to one total.
        if (currencyDeltas.TryGetValue(key, out var existing))
        {
            currencyDeltas[key] = existing + amount;
        }
        else
        {
            currencyDeltas[key] = amount;
        }
    }
}
