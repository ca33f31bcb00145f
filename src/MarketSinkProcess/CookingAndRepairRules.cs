/*
 * Turns a batch of cooking actions into a per-draw list of outcomes, and prices and resolves a
 * single equipment repair in one of three tiers. EvaluateCooking draws one random number per draw
 * and sorts it into a reserve soup, a 24-hour buff or a scrap dish. It also forces a reserve soup
 * and a scrap dish near the end of the batch if none came up. EvaluateRepair first rejects invalid
 * or full equipment, then branches on tier using the cost helpers and the lock check. It returns
 * the new durability and fail count without storing them, so the caller must persist them and pass
 * them back on the next call.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 厨艺三抽与装备三级修理（通用白银/仙玉快捷/珍珠无损特修）纯领域规则集与 C# 评估器。
/// </summary>
public static class CookingAndRepairRules
{
    // -------------------------------------------------------------------------
    // 三抽厨艺结算器与保底双回退
    // -------------------------------------------------------------------------

    /// <summary>
    /// 评估厨艺 X 次连续行动，按每次行动的抽数生成掉落（倒数第 2 抽补大补保底，最后一抽补碎片保底）。
    /// </summary>
    public static CookingBatchEvaluationResult EvaluateCooking(
        int actionCount,
        CookingThreeDrawConfig? config = null,
        System.Random? rng = null,
        int? drawsPerActionOverride = null)
    {
        var cfg = config ?? new CookingThreeDrawConfig();
        var normalizedActions = Math.Max(1, actionCount);
        // Only the configured DrawsPerAction is floored at 1; an override is used exactly as
        // passed. With 3 actions and 3 draws each, totalDraws is 9.
        var drawsPer = drawsPerActionOverride ?? Math.Max(1, cfg.DrawsPerAction);
        var totalDraws = normalizedActions * drawsPer;
        // Casting to long before multiplying keeps a large product out of int range. The
        // per-action cost is floored at 1, so 3 actions at cost 0 still consume 3.
        var vitalityConsumed = (long)normalizedActions * Math.Max(1, cfg.VitalityCostPerAction);

        // Without an injected generator, the shared process-wide instance is used.
        var drawRng = rng ?? Random.Shared;
        var outcomes = new List<CookingSingleDrawOutcome>(totalDraws);
        var hpCount = 0;
        var buffCount = 0;
        var scrapCount = 0;
        long totalHp = 0;
        long totalMp = 0;
        string? latestBuffId = null;
        string? latestBuffName = null;

        var effectiveReserveProb = Math.Clamp(cfg.ReserveSoupProbability, 0d, 1.0d);
        // Reserve is clamped to [0, 1] and the buff share to what reserve leaves, so the two never
        // sum past 1 and the remainder is the natural scrap share. For example, reserve 0.3 and
        // buff 0.9 become 0.3 and 0.7, leaving no chance of scrap.
        var effectiveBuffMax = Math.Clamp(cfg.GlobalBuff24hProbability, 0d, 1.0d - effectiveReserveProb);

        // 逐抽随机推演，并在最后两抽插入保底。
        for (var step = 0; step < totalDraws; step++)
        {
            // Guarantee positions count over the whole batch, not per action: with 9 draws, step 7
            // may force a reserve soup and step 8 a scrap dish. A single-draw batch has no
            // second-to-last step, so only the scrap guarantee can apply.
            var shouldInsertReserveGuarantee = step == totalDraws - 2;
            var shouldInsertScrapGuarantee = step == totalDraws - 1;

            // A number is drawn on every step, even when a guarantee overrides it, so a seeded
            // generator advances the same way whichever guarantees fire.
            var draw = drawRng.NextDouble();
            CookingOutcomeKind kind;

            // 倒数第 2 抽且尚未抽中大补时，强制抽中大补
            if (shouldInsertReserveGuarantee && hpCount == 0 && effectiveReserveProb > 0d)
            {
                kind = CookingOutcomeKind.ReserveSoupPool;
            }
            // 最后一抽且尚未抽中碎片时，强制抽中碎片
            else if (shouldInsertScrapGuarantee && scrapCount == 0 && cfg.ScrapDishProbability > 0d)
            {
                kind = CookingOutcomeKind.ScrapDishItem;
            }
            else if (draw < effectiveReserveProb)
            {
                kind = CookingOutcomeKind.ReserveSoupPool;
            }
            else if (draw < effectiveReserveProb + effectiveBuffMax)
            {
                kind = CookingOutcomeKind.GlobalBuff24h;
            }
            else
            {
                kind = CookingOutcomeKind.ScrapDishItem;
            }

            if (kind == CookingOutcomeKind.ReserveSoupPool)
            {
                hpCount++;
                totalHp += cfg.ReserveHpPerSoupHit;
                totalMp += cfg.ReserveMpPerSoupHit;
                outcomes.Add(new CookingSingleDrawOutcome(step + 1, kind, cfg.ReserveHpPerSoupHit, cfg.ReserveMpPerSoupHit, null, null, 0, 0));
            }
            else if (kind == CookingOutcomeKind.GlobalBuff24h)
            {
                buffCount++;
                // The buff is picked by step index, not by chance: with 3 entries, step 4 takes
                // entry 1. An empty pool yields a default entry instead of throwing.
                var buffEntry = cfg.BuffPool24h.Count > 0 ? cfg.BuffPool24h[step % cfg.BuffPool24h.Count] : new CookingGlobalBuffEntry();
                // Only the most recent buff hit is kept; both fields stay null when no buff is
                // drawn.
                latestBuffId = buffEntry.BuffId;
                latestBuffName = buffEntry.NameZh;
                outcomes.Add(new CookingSingleDrawOutcome(step + 1, kind, 0, 0, buffEntry.BuffId, buffEntry.NameZh, 0, 0));
            }
            else
            {
                scrapCount++;
                // Each scrap hit grants one item, which is why the granted total equals the hit
                // count.
                outcomes.Add(new CookingSingleDrawOutcome(step + 1, CookingOutcomeKind.ScrapDishItem, 0, 0, null, null, cfg.ScrapDishItemTemplateId, 1));
            }
        }

        return new CookingBatchEvaluationResult(
            ActionCount: normalizedActions,
            TotalDraws: totalDraws,
            TotalVitalityCost: vitalityConsumed,
            ReserveSoupHitCount: hpCount,
            GlobalBuffHitCount: buffCount,
            ScrapDishHitCount: scrapCount,
            TotalReserveHpAdded: totalHp,
            TotalReserveMpAdded: totalMp,
            TotalScrapDishItemsGranted: scrapCount,
            ScrapDishItemTemplateId: cfg.ScrapDishItemTemplateId,
            LatestBuffId: latestBuffId,
            LatestBuffNameZh: latestBuffName,
            Draws: outcomes);
    }

    // -------------------------------------------------------------------------
    // 装备三级修理成本与概率快算器
    // -------------------------------------------------------------------------

    /// <summary>普通白银修理累计失败达上限（默认 3 次）即锁定。</summary>
    public static bool IsNormalRepairLocked(int currentFailCount, int maxFailures = 3)
    {
        // maxFailures is floored at 1, so passing 0 locks after one failure; with the default 3,
        // counts 0 to 2 are unlocked.
        return currentFailCount >= Math.Max(1, maxFailures);
    }

    /// <summary>普通修理：白银 = max(装备等级, 10)^2 * 耐久缺口（向上取整） * 系数（默认 3）。</summary>
    public static long ComputeNormalRepairSilverCost(int equipLevel, double currentDurability, int durabilityMax, int coeff = 3)
    {
        // A fractional gap is rounded up, and durability above the maximum gives a gap of 0 rather
        // than a negative cost.
        var deficit = (int)Math.Ceiling(Math.Max(0, durabilityMax - currentDurability));
        if (deficit <= 0)
        {
            deficit = 0;
        }

        var e = (long)Math.Max(10, equipLevel);
        // Levels below 10 are priced as 10 and the coefficient is floored at 1. Level 8 at 37.2 of
        // 50 gives a gap of 13 and 10*10*13*3 = 3900; level 25 gives 625*13*3 = 24375.
        return e * e * deficit * Math.Max(1, coeff);
    }

    /// <summary>仙玉快捷修理总额：基础收费（默认 20） + max(1, floor(装备等级 / 10)) * 每10级加价（默认 5），最低 5。</summary>
    public static long ComputeXianyuExpressRepairCost(int equipLevel, int baseCost = 20, int perTenLevels = 5)
    {
        // Integer division sets the tier, floored at 1: levels up to 19 count as 1 and level 35 as
        // 3, so the defaults give 20 + 3*5 = 35. The minimum of 5 only matters for small or
        // negative base costs.
        var tenLevelTiers = Math.Max(1, equipLevel / 10);
        return Math.Max(5L, baseCost + ((long)tenLevelTiers * Math.Max(1, perTenLevels)));
    }

    /// <summary>执行修理推演（可注入固定掷骰值：小于成功率即成功，0.0 必成功）。</summary>
    public static EquipmentRepairOutcome EvaluateRepair(
        EquipmentRepairTier tier,
        int equipLevel,
        double currentDurability,
        int durabilityMax,
        int currentFailCount,
        bool hasEasyRepairEffect = false,
        int? providedPearlLevel = null,
        ThreeTierRepairConfig? config = null,
        double? fixedRollZeroToOne = null)
    {
        var cfg = config ?? new ThreeTierRepairConfig();
        var maxFailures = Math.Max(1, cfg.MaxNormalFailureCount);

        // Validity and fullness are checked before the tier branch, so they reject every tier
        // alike and nothing is charged or consumed.
        if (durabilityMax <= 0)
        {
            return new EquipmentRepairOutcome(
                IsAllowed: false,
                RepairSucceeded: false,
                Tier: tier,
                PreviousDurability: currentDurability,
                NewDurability: currentDurability,
                DurabilityMax: durabilityMax,
                PreviousFailCount: currentFailCount,
                NewFailCount: currentFailCount,
                IsNormalRepairLockedAfter: IsNormalRepairLocked(currentFailCount, maxFailures),
                SilverCost: 0,
                XianyuCost: 0,
                ConsumedPearlCount: 0,
                PearlTemplateId: null,
                ErrorCode: "MK_REPAIR_INVALID_EQUIP",
                ErrorMessage: "目标物品无有效耐久度上限，无法修理。");
        }

        var isAlreadyFull = currentDurability >= durabilityMax;
        if (isAlreadyFull)
        {
            return new EquipmentRepairOutcome(
                IsAllowed: false,
                RepairSucceeded: false,
                Tier: tier,
                PreviousDurability: currentDurability,
                NewDurability: currentDurability,
                DurabilityMax: durabilityMax,
                PreviousFailCount: currentFailCount,
                NewFailCount: currentFailCount,
                IsNormalRepairLockedAfter: IsNormalRepairLocked(currentFailCount, maxFailures),
                SilverCost: 0,
                XianyuCost: 0,
                ConsumedPearlCount: 0,
                PearlTemplateId: null,
                ErrorCode: "MK_REPAIR_ALREADY_FULL",
                ErrorMessage: "装备耐久度已满，无需修理。");
        }

        switch (tier)
        {
            case EquipmentRepairTier.NormalSilver:
                // A locked item is refused without a roll or charge; the lock here follows only
                // from the fail count the caller passes in.
                if (IsNormalRepairLocked(currentFailCount, maxFailures))
                {
                    return new EquipmentRepairOutcome(
                        IsAllowed: false,
                        RepairSucceeded: false,
                        Tier: tier,
                        PreviousDurability: currentDurability,
                        NewDurability: currentDurability,
                        DurabilityMax: durabilityMax,
                        PreviousFailCount: currentFailCount,
                        NewFailCount: currentFailCount,
                        IsNormalRepairLockedAfter: true,
                        SilverCost: 0,
                        XianyuCost: 0,
                        ConsumedPearlCount: 0,
                        PearlTemplateId: null,
                        ErrorCode: "MK_REPAIR_NORMAL_LOCKED",
                        ErrorMessage: $"该装备普通修理已累计失败 {currentFailCount} 次（达上限 {maxFailures} 次），普通修理已永久锁定，请使用珍珠无损特修或仙玉快捷修理！");
                }

                var cost = ComputeNormalRepairSilverCost(equipLevel, currentDurability, durabilityMax, cfg.NormalSilverCostCoeff);
                // The bonus is added before clamping and the rate never drops below 0.05, so a
                // fixed roll of 0.0 always succeeds. Base 0.6 plus bonus 0.2 gives 0.8: a roll of
                // 0.79 succeeds and 0.8 fails.
                var effectiveSuccess = Math.Clamp(cfg.NormalBaseSuccessRate + (hasEasyRepairEffect ? cfg.EasyRepairBonusRate : 0d), 0.05d, 1.0d);
                var roll = fixedRollZeroToOne ?? Random.Shared.NextDouble();
                var success = roll < effectiveSuccess;

                // Silver is charged whether or not the roll succeeds. Success restores full
                // durability but does not reset the fail count. Failure keeps durability and adds
                // one, so at 2 of 3 a failure reports the item locked.
                var newFailCount = success ? currentFailCount : currentFailCount + 1;
                var newDurability = success ? durabilityMax : currentDurability;
                var willLock = IsNormalRepairLocked(newFailCount, maxFailures);

                return new EquipmentRepairOutcome(
                    IsAllowed: true,
                    RepairSucceeded: success,
                    Tier: tier,
                    PreviousDurability: currentDurability,
                    NewDurability: newDurability,
                    DurabilityMax: durabilityMax,
                    PreviousFailCount: currentFailCount,
                    NewFailCount: newFailCount,
                    IsNormalRepairLockedAfter: willLock,
                    SilverCost: cost,
                    XianyuCost: 0,
                    ConsumedPearlCount: 0,
                    PearlTemplateId: null);

            case EquipmentRepairTier.PearlSpecial:
                // The pearl level must be at least the equipment level; a missing or lower pearl
                // is refused with none consumed, though the pearl template is still reported.
                if (providedPearlLevel is null || providedPearlLevel.Value < equipLevel)
                {
                    return new EquipmentRepairOutcome(
                        IsAllowed: false,
                        RepairSucceeded: false,
                        Tier: tier,
                        PreviousDurability: currentDurability,
                        NewDurability: currentDurability,
                        DurabilityMax: durabilityMax,
                        PreviousFailCount: currentFailCount,
                        NewFailCount: currentFailCount,
                        IsNormalRepairLockedAfter: IsNormalRepairLocked(currentFailCount, maxFailures),
                        SilverCost: 0,
                        XianyuCost: 0,
                        ConsumedPearlCount: 0,
                        PearlTemplateId: cfg.PearlItemTemplateId,
                        ErrorCode: "MK_REPAIR_PEARL_LEVEL_TOO_LOW",
                        ErrorMessage: $"珍珠等级不足（装备等级 {equipLevel}，提供的珍珠等级 {providedPearlLevel?.ToString() ?? "无"}），拒绝特修且不消耗珍珠。");
                }

                // Always succeeds, consumes exactly one pearl and leaves the fail count as it was,
                // so an item locked for normal repair stays locked.
                return new EquipmentRepairOutcome(
                    IsAllowed: true,
                    RepairSucceeded: true,
                    Tier: tier,
                    PreviousDurability: currentDurability,
                    NewDurability: durabilityMax,
                    DurabilityMax: durabilityMax,
                    PreviousFailCount: currentFailCount,
                    NewFailCount: currentFailCount,
                    IsNormalRepairLockedAfter: IsNormalRepairLocked(currentFailCount, maxFailures),
                    SilverCost: 0,
                    XianyuCost: 0,
                    ConsumedPearlCount: 1,
                    PearlTemplateId: cfg.PearlItemTemplateId);

            case EquipmentRepairTier.XianyuExpress:
                // Always succeeds, priced from level alone, whatever the durability gap or fail
                // count.
                var xyCost = ComputeXianyuExpressRepairCost(equipLevel, cfg.XianyuExpressBaseCost, cfg.XianyuCostPerTenLevels);
                return new EquipmentRepairOutcome(
                    IsAllowed: true,
                    RepairSucceeded: true,
                    Tier: tier,
                    PreviousDurability: currentDurability,
                    NewDurability: durabilityMax,
                    DurabilityMax: durabilityMax,
                    PreviousFailCount: currentFailCount,
                    NewFailCount: currentFailCount,
                    IsNormalRepairLockedAfter: IsNormalRepairLocked(currentFailCount, maxFailures),
                    SilverCost: 0,
                    XianyuCost: xyCost,
                    ConsumedPearlCount: 0,
                    PearlTemplateId: null);

            default:
                // Reached only by a tier value outside the declared enum members, such as one cast
                // from an integer.
                throw new ArgumentOutOfRangeException(nameof(tier), tier, "未知的装备修理档位。");
        }
    }
}
