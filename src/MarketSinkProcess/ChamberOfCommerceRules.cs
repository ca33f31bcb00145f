/*
 * Stateless rule evaluators for the chamber-of-commerce side systems: a two-tier startup loan with
 * per-minute interest and repayment, a fee discount after repayment, a teahouse buff draw,
 * sixth-hero rescue contracts, and the PvE wipe penalty. Each method takes the caller's current
 * state and an optional config, using a default-constructed config when null. Config values are
 * clamped into fixed ranges before use, and the result is returned as a record. No state is kept
 * here, so the caller must persist returned values such as the new principal, the accrued interest
 * totals or the remaining rescue uses. The loan methods share one ResolveDailyInterestCap and the
 * same clamped tax-cut ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 合州客商会会馆支线规则中心。
/// 纯静态规则评估器：新手信用贷（两段等级阶梯 + 在线分钟计息 + 总额天花板 + 单日/累计双封顶）、
/// 江湖茶馆品茗抽签（稀有度权重分层）、第 6 人豪杰援护契约（同级面板折算 + 商铺购买 + 危急救场）、
/// PvE 团灭惩罚（新手等级豁免 + 经验/银两扣除 + 装备耐久折损）、结清授信后的交易税下调。
/// </summary>
public static class ChamberOfCommerceRules
{
    /// <summary>新手信用贷授信评估（首笔与二期两段按等级解锁，受总额天花板限制）。</summary>
    public static LoanGrantEvaluationResult EvaluateLoanGrant(
        int playerLevel,
        long currentPrincipal,
        bool tier1Claimed,
        bool tier2Claimed,
        bool isAlreadyRepaid,
        ChamberStartupLoanConfig? config = null)
    {
        var cfg = config ?? new ChamberStartupLoanConfig();
        // The repaid check runs before the level check, so a repaid account gets the
        // already-repaid code at any level.
        if (isAlreadyRepaid)
        {
            return new LoanGrantEvaluationResult(false, false, false, 0L, currentPrincipal, string.Empty, "CHAMBER_LOAN_ALREADY_REPAID", "该账号已完成新手信用贷清偿并获得【金融素养】永久凭证，无需再次申领启动贷。");
        }
        if (playerLevel < cfg.Tier1UnlockLevel)
        {
            return new LoanGrantEvaluationResult(false, false, false, 0L, currentPrincipal, string.Empty, "CHAMBER_LOAN_LEVEL_TOO_LOW", $"申领商会首笔启动信用贷需达到 {cfg.Tier1UnlockLevel} 级（当前 {playerLevel} 级）。");
        }
        // After the level gate above, the tier 1 level test is always true here. A player at the
        // tier 2 level who has claimed neither tier gets both principals summed in one call.
        bool grantTier1 = !tier1Claimed && playerLevel >= cfg.Tier1UnlockLevel;
        bool grantTier2 = !tier2Claimed && playerLevel >= cfg.Tier2UnlockLevel;
        if (!grantTier1 && !grantTier2)
        {
            // Reaching this point means tier 1 is already claimed. If tier 2 is still unclaimed,
            // the player is below its level; otherwise both tiers are used up.
            string msg = !tier2Claimed ? $"首笔 {cfg.Tier1PrincipalSilver:N0} 两启动贷已申领，二期 {cfg.Tier2PrincipalSilver:N0} 两追加贷需达到 {cfg.Tier2UnlockLevel} 级解锁（当前 {playerLevel} 级）。" : $"两段共 {cfg.TotalMaxPrincipalSilver:N0} 两启动信用贷已全部申领完毕。";
            return new LoanGrantEvaluationResult(false, false, false, 0L, currentPrincipal, string.Empty, "CHAMBER_LOAN_NO_AVAILABLE_TIER", msg);
        }
        long grantSilver = 0L;
        if (grantTier1) grantSilver += cfg.Tier1PrincipalSilver;
        if (grantTier2) grantSilver += cfg.Tier2PrincipalSilver;
        // The grant is cut to the room left under the total ceiling. For example, with a ceiling
        // of 5,000, a principal of 4,000 and a tier 2 amount of 2,000, only 1,000 is granted.
        long ceilingRemainder = Math.Max(0L, cfg.TotalMaxPrincipalSilver - currentPrincipal);
        grantSilver = Math.Min(grantSilver, ceilingRemainder);
        // The lv30 key is chosen whenever tier 2 is granted, even when tier 1 is granted in the
        // same call.
        string factKey = grantTier2 ? "chamber.loan.grant_lv30" : "chamber.loan.grant_lv10";
        // Success requires a positive amount. The tier flags still report eligibility even when
        // the ceiling cut the grant to zero.
        return new LoanGrantEvaluationResult(
            grantSilver > 0L,
            grantTier1,
            grantTier2,
            grantSilver,
            currentPrincipal + grantSilver,
            factKey);
    }

    /// <summary>按在线分钟计息，受单日封顶与历史累计封顶双重限制。</summary>
    public static LoanInterestAccrualResult AccrueInterest(
        long currentPrincipal,
        long currentAccruedInterest,
        long todayAccruedInterest,
        int onlineMinutesDelta,
        int offlineMinutesDelta = 0,
        ChamberStartupLoanConfig? config = null)
    {
        var cfg = config ?? new ChamberStartupLoanConfig();
        // Negative minute deltas count as zero. Offline minutes are only echoed back and never
        // affect interest.
        int onlineMin = Math.Max(0, onlineMinutesDelta);
        int offlineMin = Math.Max(0, offlineMinutesDelta);
        // With no principal or no online minutes, nothing accrues and the totals come back
        // unchanged. The cap-reached flag still reflects today's existing total.
        if (currentPrincipal <= 0L || onlineMin == 0)
        {
            long capNoPrincipal = ResolveDailyInterestCap(currentPrincipal, cfg);
            return new LoanInterestAccrualResult(currentPrincipal, onlineMin, offlineMin, 0L, 0L, 0L, todayAccruedInterest, currentAccruedInterest, capNoPrincipal, todayAccruedInterest >= capNoPrincipal && capNoPrincipal > 0L, false);
        }
        double perMinuteRate = Math.Max(0.0, cfg.OnlineInterestRatePerMinute);
        // Interest is principal × per-minute rate × minutes, rounded. For example, 10,000 × 0.0001
        // × 30 gives 30.
        long accruedDelta = (long)Math.Round(currentPrincipal * perMinuteRate * onlineMin);
        // When a positive rate rounds to zero on a small principal, at least 1 silver still
        // accrues.
        if (accruedDelta <= 0L && perMinuteRate > 0.0 && onlineMin > 0)
        {
            accruedDelta = 1L;
        }
        long dailyCap = ResolveDailyInterestCap(currentPrincipal, cfg);
        long dailyCapRemainder = Math.Max(0L, dailyCap - todayAccruedInterest);
        // The lifetime cap is principal × a ratio clamped to 0.05–1.0. For example, 10,000 × 0.2
        // allows 2,000 in total.
        long cumulativeCap = (long)Math.Round(currentPrincipal * Math.Clamp(cfg.MaxCumulativeInterestRatio, 0.05, 1.0));
        long cumulativeCapRemainder = Math.Max(0L, cumulativeCap - currentAccruedInterest);
        // The applied interest is the smallest of the raw amount and the two remaining cap
        // allowances. For example, a raw 30 with 20 left today and 500 left lifetime applies 20.
        long actualDelta = Math.Min(accruedDelta, Math.Min(dailyCapRemainder, cumulativeCapRemainder));
        long updatedTodayAccrued = todayAccruedInterest + actualDelta;
        long updatedCumulativeAccrued = currentAccruedInterest + actualDelta;
        // Each cap flag is true when the raw amount exceeded that cap's remaining room and the
        // updated total reached the cap. This includes calls made when the total already sits at
        // the cap.
        return new LoanInterestAccrualResult(
            currentPrincipal,
            onlineMin,
            offlineMin,
            0L,
            accruedDelta,
            actualDelta,
            updatedTodayAccrued,
            updatedCumulativeAccrued,
            dailyCap,
            updatedTodayAccrued >= dailyCap && accruedDelta > dailyCapRemainder,
            updatedCumulativeAccrued >= cumulativeCap && accruedDelta > cumulativeCapRemainder);
    }

    /// <summary>
    /// A positive fixed silver cap in the config wins. Otherwise the cap is principal × a ratio
    /// clamped to 0.001–0.10, with a floor of 100. For example, 20,000 × 0.01 gives 200, while a
    /// zero principal gives 100.
    /// </summary>
    private static long ResolveDailyInterestCap(long currentPrincipal, ChamberStartupLoanConfig cfg)
    {
        if (cfg.DailyInterestCapSilver > 0L) return cfg.DailyInterestCapSilver;
        return Math.Max(100L, (long)Math.Round(currentPrincipal * Math.Clamp(cfg.DailyInterestCapRatio, 0.001, 0.10)));
    }

    /// <summary>结清全部授信本金与利息，校验等级与银两是否充裕，并给出交易税下调比例。</summary>
    public static LoanRepaymentEvaluationResult EvaluateLoanRepayment(
        int playerLevel,
        long currentPrincipal,
        long currentAccruedInterest,
        long availableSilver,
        ChamberStartupLoanConfig? config = null)
    {
        var cfg = config ?? new ChamberStartupLoanConfig();
        // The level gate is checked before the principal, so an under-level player sees the level
        // message even with no loan.
        if (playerLevel < cfg.RepaymentUnlockLevel)
        {
            return new LoanRepaymentEvaluationResult(false, 0L, 0L, 0L, false, cfg.FinancialLiteracyFactKey, 0.0, "CHAMBER_REPAY_LEVEL_NOT_REACHED", $"商会结清授信支线需角色达到 {cfg.RepaymentUnlockLevel} 级方可办理（当前 {playerLevel} 级）。");
        }
        if (currentPrincipal <= 0L)
        {
            return new LoanRepaymentEvaluationResult(false, 0L, 0L, 0L, false, cfg.FinancialLiteracyFactKey, 0.0, "CHAMBER_NO_ACTIVE_LOAN", "当前无待还信用贷本金。");
        }
        // Negative accrued interest is treated as zero in the payoff sum.
        long payoffTotal = currentPrincipal + Math.Max(0L, currentAccruedInterest);
        if (availableSilver < payoffTotal)
        {
            // On a shortfall the amounts are still returned so the caller can show what is owed.
            return new LoanRepaymentEvaluationResult(false, currentPrincipal, currentAccruedInterest, payoffTotal, false, cfg.FinancialLiteracyFactKey, 0.0, "CHAMBER_INSUFFICIENT_SILVER_FOR_REPAY", $"银两不足以结清本息（需 {payoffTotal:N0} 两，当前拥有 {availableSilver:N0} 两）。");
        }
        // The cut ratio is bounded by the configured min and max. Math.Clamp throws if the min
        // exceeds the max.
        double taxDiscountRatio = Math.Clamp(cfg.FinancialLiteracyTaxCutRatio, cfg.MinTaxCutRatio, cfg.MaxTaxCutRatio);
        // Only amounts are reported here; no silver is deducted.
        return new LoanRepaymentEvaluationResult(
            true,
            currentPrincipal,
            Math.Max(0L, currentAccruedInterest),
            payoffTotal,
            true,
            cfg.FinancialLiteracyFactKey,
            taxDiscountRatio);
    }

    /// <summary>在线交易/商铺消费的折后手续费（持有金融素养凭证时按配置比例下调）。</summary>
    public static long ComputeDiscountedMarketFee(long baseFeeAmount, bool hasFinancialLiteracy, ChamberStartupLoanConfig? config = null)
    {
        // A negative fee returns 0, and without the credential the fee is returned unchanged.
        if (baseFeeAmount <= 0L || !hasFinancialLiteracy) return Math.Max(0L, baseFeeAmount);
        var cfg = config ?? new ChamberStartupLoanConfig();
        double rate = Math.Clamp(cfg.FinancialLiteracyTaxCutRatio, cfg.MinTaxCutRatio, cfg.MaxTaxCutRatio);
        // For example, a fee of 200 at a 0.1 cut gives 180. The floor of 1 keeps any positive fee
        // from reaching zero.
        return Math.Max(1L, (long)Math.Round(baseFeeAmount * (1.0 - rate)));
    }

    /// <summary>江湖茶馆品茗抽签评估（等级门槛 + 稀有度权重分层抽取，池内随机选取 buff）。</summary>
    public static TeahouseDrawEvaluationResult EvaluateTeahouseDraw(
        int playerLevel,
        ChamberTeahouseConfig? config = null,
        Random? rng = null,
        double? fixedRollZeroToOne = null)
    {
        var cfg = config ?? new ChamberTeahouseConfig();
        if (playerLevel < cfg.MinLevel)
        {
            return new TeahouseDrawEvaluationResult(false, 0L, string.Empty, string.Empty, ChamberBuffRarityTier.Common, cfg.DurationHours, string.Empty, 0.0, 0.0, "CHAMBER_TEAHOUSE_LEVEL_TOO_LOW", $"江湖茶馆品茗抽签需达到 {cfg.MinLevel} 级开放（当前 {playerLevel} 级）。");
        }
        // Without a supplied Random, the shared process-wide instance is used.
        var rngSelf = rng ?? Random.Shared;
        // A fixed roll replaces randomness only for the tier choice. The pick within the tier
        // below still uses the generator.
        double rawRoll = fixedRollZeroToOne ?? rngSelf.NextDouble();
        // Capping just under 1.0 keeps a roll of exactly 1.0 inside the last band. Rolls outside
        // 0–1 are pulled to the edges.
        double stratifiedRoll = Math.Clamp(rawRoll, 0.0, 0.999999);
        ChamberBuffRarityTier targetTier;
        double commonWeight = Math.Clamp(cfg.CommonTierWeight, 0.0, 1.0);
        // Rare weight is capped so common plus rare never exceeds 1, and ultra-rare takes the
        // remainder. With 0.7 and 0.25, rolls from 0.7 up to 0.95 are rare and rolls at 0.95 or
        // above are ultra-rare. A common weight of 1.0 forces every draw to common.
        double rareWeight = Math.Clamp(cfg.RareTierWeight, 0.0, 1.0 - commonWeight);
        if (stratifiedRoll < commonWeight)
        {
            targetTier = ChamberBuffRarityTier.Common;
        }
        else if (stratifiedRoll < commonWeight + rareWeight)
        {
            targetTier = ChamberBuffRarityTier.Rare;
        }
        else
        {
            targetTier = ChamberBuffRarityTier.UltraRare;
        }
        var matchingEntries = cfg.BuffPool.Where(b => b.RarityTier == targetTier).ToList();
        if (matchingEntries.Count == 0)
        {
            // When the configured pool has no entry for the chosen tier, the default pool's
            // entries for that tier are used.
            matchingEntries = ChamberTeahouseConfig.CreateDefaultBuffPool().Where(b => b.RarityTier == targetTier).ToList();
        }
        // A single matching entry is taken without consuming a random number.
        int pickIndex = matchingEntries.Count > 1 ? rngSelf.Next(matchingEntries.Count) : 0;
        var picked = matchingEntries[pickIndex];
        // The cup cost has a floor of 1. Duration uses the entry's own hours when positive,
        // otherwise the config's, with a floor of 1.
        return new TeahouseDrawEvaluationResult(
            true,
            Math.Max(1L, cfg.SilverCostPerCup),
            picked.BuffId,
            picked.NameZh,
            picked.RarityTier,
            Math.Max(1, picked.DurationHours > 0 ? picked.DurationHours : cfg.DurationHours),
            picked.StatKey,
            picked.StatDelta,
            stratifiedRoll);
    }

    /// <summary>第 6 人豪杰同级面板映射（按参考英雄面板 90%~95% 比例折算）。</summary>
    public static SixthManHeroStatResult ComputeSixthManHeroStats(
        int playerLevel,
        long referenceMaxHp,
        int referenceAttack,
        int referenceDefense,
        int referenceSpeed,
        string heroTemplateId = "hero_sixth_man_swordsman",
        string? heroNameZh = null,
        double? statScalingRatioOverride = null,
        ChamberRescueContractCatalogConfig? config = null)
    {
        var cfg = config ?? new ChamberRescueContractCatalogConfig();
        // The min ratio is pinned into 0.90–0.95, the max into min–0.95, and the applied ratio
        // lies between them. For example, with a configured min of 0.92, an override of 0.80
        // becomes 0.92.
        double clampMin = Math.Clamp(cfg.MinStatScalingRatio, 0.90, 0.95);
        double clampMax = Math.Clamp(cfg.MaxStatScalingRatio, clampMin, 0.95);
        double appliedRatio = Math.Clamp(statScalingRatioOverride ?? cfg.DefaultStatScalingRatio, clampMin, clampMax);
        // An explicit name wins, then a catalog contract whose template id matches
        // case-insensitively, then a fixed fallback name.
        string resolvedName = string.IsNullOrWhiteSpace(heroNameZh)
            ? cfg.Contracts.FirstOrDefault(c => string.Equals(c.HeroTemplateId, heroTemplateId, StringComparison.OrdinalIgnoreCase))?.HeroNameZh ?? "长安镇远剑侠（第6人豪杰）"
            : heroNameZh;
        // The scaled stats have floors: HP 100; attack, defense and speed 10; level 1. For
        // example, 5,000 HP at 0.92 gives 4,600.
        return new SixthManHeroStatResult(
            heroTemplateId,
            resolvedName,
            Math.Max(1, playerLevel),
            appliedRatio,
            Math.Max(100L, (long)Math.Round(referenceMaxHp * appliedRatio)),
            Math.Max(10, (int)Math.Round(referenceAttack * appliedRatio)),
            Math.Max(10, (int)Math.Round(referenceDefense * appliedRatio)),
            Math.Max(10, (int)Math.Round(referenceSpeed * appliedRatio)));
    }

    /// <summary>援护契约商铺购买准入校验（等级准入拦截 + 永久收藏防重复）。</summary>
    public static RescueContractPurchaseEvaluation EvaluateContractPurchase(
        int playerLevel,
        string contractDefId,
        bool alreadyOwnsPermanentSameHero = false,
        ChamberRescueContractCatalogConfig? config = null)
    {
        var cfg = config ?? new ChamberRescueContractCatalogConfig();
        // Lookup ignores case. A null id matches nothing and reports an empty id.
        var contractDef = cfg.Contracts.FirstOrDefault(c => string.Equals(c.ContractDefId, contractDefId, StringComparison.OrdinalIgnoreCase));
        if (contractDef == null)
        {
            return new RescueContractPurchaseEvaluation(false, contractDefId ?? string.Empty, string.Empty, string.Empty, "silver", 0L, cfg.DefaultStatScalingRatio, false, 0, string.Empty, "CHAMBER_CONTRACT_NOT_FOUND", $"未找到指定的第 6 人豪杰援护契约配置 '{contractDefId}'。");
        }
        // A permanent contract needs the higher of the catalog-wide permanent level and its own
        // level.
        int minLevelReq = contractDef.IsPermanentCollection
            ? Math.Max(cfg.PermanentCollectionMinLevel, contractDef.MinLevel)
            : contractDef.MinLevel;
        if (playerLevel < minLevelReq)
        {
            return new RescueContractPurchaseEvaluation(false, contractDef.ContractDefId, contractDef.HeroTemplateId, contractDef.HeroNameZh, contractDef.CurrencyKey, contractDef.CostAmount, contractDef.StatScalingRatio, contractDef.IsPermanentCollection, contractDef.DailyUsesCap, string.Empty, "CHAMBER_CONTRACT_LEVEL_TOO_LOW", $"购买【{contractDef.HeroNameZh}】需达到 {minLevelReq} 级（当前 {playerLevel} 级）。");
        }
        // The duplicate check applies only to permanent contracts; one-use contracts can be bought
        // again.
        if (contractDef.IsPermanentCollection && alreadyOwnsPermanentSameHero)
        {
            return new RescueContractPurchaseEvaluation(false, contractDef.ContractDefId, contractDef.HeroTemplateId, contractDef.HeroNameZh, contractDef.CurrencyKey, contractDef.CostAmount, contractDef.StatScalingRatio, true, contractDef.DailyUsesCap, string.Empty, "CHAMBER_PERMANENT_CONTRACT_ALREADY_OWNED", $"已拥有永久收藏契约【{contractDef.HeroNameZh}】，无需重复购买。");
        }
        // Unlike ComputeSixthManHeroStats, the config min and max are used as given, without the
        // 0.90–0.95 bounds.
        double sanitizedRatio = Math.Clamp(contractDef.StatScalingRatio, cfg.MinStatScalingRatio, cfg.MaxStatScalingRatio);
        // A currency key of "xianyu", in any case, selects its own sink; every other currency goes
        // to the silver sink.
        string sinkId = string.Equals(contractDef.CurrencyKey, "xianyu", StringComparison.OrdinalIgnoreCase)
            ? "sink.chamber.rescue_contract_xianyu"
            : "sink.chamber.rescue_contract_silver";
        // The cost and daily use cap each have a floor of 1.
        return new RescueContractPurchaseEvaluation(
            true,
            contractDef.ContractDefId,
            contractDef.HeroTemplateId,
            contractDef.HeroNameZh,
            contractDef.CurrencyKey,
            Math.Max(1L, contractDef.CostAmount),
            sanitizedRatio,
            contractDef.IsPermanentCollection,
            Math.Max(1, contractDef.DailyUsesCap),
            sinkId);
    }

    /// <summary>
    /// PvE 战斗危急时（团灭/危急回合、仅剩一人存活或最低血量比例低于阈值）触发第 6 人援护契约替身救场评估。
    /// </summary>
    public static CriticalRescueTriggerResult EvaluateCriticalRescueTrigger(
        bool isWipeOrCriticalTurn,
        double lowestAllyHpRatio,
        int aliveAllyCount,
        SixthManRescueContractSnapshot? activeContract,
        ChamberRescueContractCatalogConfig? config = null)
    {
        var cfg = config ?? new ChamberRescueContractCatalogConfig();
        // Any one condition triggers a rescue: the wipe or critical flag, at most one ally alive
        // (zero included), or the lowest HP ratio at or below the threshold.
        bool triggered = (isWipeOrCriticalTurn || aliveAllyCount <= 1) || lowestAllyHpRatio <= cfg.CriticalHpTriggerRatio;
        if (!triggered)
        {
            // When not triggered, the contract's details and remaining uses are passed back
            // unchanged.
            return new CriticalRescueTriggerResult(false, false, activeContract?.ContractInstanceId, activeContract?.HeroTemplateId, activeContract?.HeroNameZh, activeContract?.StatScalingRatio ?? 0.0, false, false, activeContract?.RemainingUsesToday ?? 0, "当前战况未达危急阈值，第 6 人援护契约保持待命。");
        }
        // A trigger with no contract or no uses left today yields no rescue and reports zero uses.
        if (activeContract == null || activeContract.RemainingUsesToday <= 0)
        {
            return new CriticalRescueTriggerResult(false, false, activeContract?.ContractInstanceId, activeContract?.HeroTemplateId, activeContract?.HeroNameZh, 0.0, false, false, 0, "未挂载可用第 6 人豪杰援护契约（或今日冷却次数已耗尽），无法替身救场。");
        }
        double effectiveRatio = Math.Clamp(activeContract.StatScalingRatio, cfg.MinStatScalingRatio, cfg.MaxStatScalingRatio);
        // One use is spent, with a floor of 0. For example, 3 remaining becomes 2.
        int resolvedRemaining = Math.Max(0, activeContract.RemainingUsesToday - 1);
        // Exactly one of the two flags is set: consume for one-use contracts, permanent for
        // collection contracts.
        bool triggerConsume = !activeContract.IsPermanentCollection;
        bool triggerPermanent = activeContract.IsPermanentCollection;
        string msg = activeContract.IsPermanentCollection
            ? $"危急回合触发永久收藏契约【{activeContract.HeroNameZh}】（同级属性 {effectiveRatio * 100.0:0.#}%）替身免死救场，今日剩余冷却次数 {resolvedRemaining} 次！"
            : $"危急回合触发【{activeContract.HeroNameZh}】（同级属性 {effectiveRatio * 100.0:0.#}%）替身免死救场，一次性契约已精准核销！";
        return new CriticalRescueTriggerResult(true, true, activeContract.ContractInstanceId, activeContract.HeroTemplateId, activeContract.HeroNameZh, effectiveRatio, triggerConsume, triggerPermanent, resolvedRemaining, msg);
    }

    /// <summary>
    /// PvE 团灭惩罚评估：剧情必败战或低于新手保护等级时免罚；
    /// 否则按配置比例扣除经验与银两（不超过实存），并对穿戴装备追加耐久折损与耐久上限折损，装备本体保留。
    /// </summary>
    public static PvEWipePenaltyDetailResult EvaluatePvEWipePenalty(
        int playerLevel,
        bool isStoryScriptedLoss,
        long currentSilver,
        long currentExp,
        IReadOnlyList<EquippedItemDurabilityInput>? equippedItems = null,
        ChamberWipePenaltyConfig? config = null)
    {
        var cfg = config ?? new ChamberWipePenaltyConfig();
        // The exemption line is never below 30, whatever the config says.
        int exemptThreshold = Math.Max(30, cfg.EnableWipePenaltyAboveLv);
        var items = equippedItems ?? Array.Empty<EquippedItemDurabilityInput>();

        // A scripted loss or an under-threshold level costs nothing, and each equipped item is
        // echoed back with unchanged durability.
        if (isStoryScriptedLoss || playerLevel < exemptThreshold)
        {
            string reason = isStoryScriptedLoss
                ? "剧情必败演出战享受免罚保护。"
                : $"角色当前 {playerLevel} 级（低于 {exemptThreshold} 级新手保护线），享受新手期 PvE 团灭绝对豁免。";
            var noPenaltyOutcomes = items.Select(it => new EquippedItemDurabilityPenaltyOutcome(
                it.ItemInstanceId, it.SlotName, it.CurrentDurability, it.CurrentDurability,
                0.0, it.DurabilityMax, it.DurabilityMax, 0, false)).ToList();
            return new PvEWipePenaltyDetailResult(true, reason, playerLevel, exemptThreshold, 0L, 0L, 0.0, noPenaltyOutcomes, false, reason);
        }

        // Durability loss is bounded to 2–5%, cap loss to 0–5%, silver loss to 1–50% and
        // experience loss to 1–30%.
        double clampMinRatio = Math.Clamp(cfg.MinDurabilityLossRatio, 0.02, 0.05);
        double clampMaxRatio = Math.Clamp(cfg.MaxDurabilityLossRatio, clampMinRatio, 0.05);
        double durabilityLossRatio = Math.Clamp(cfg.EquippedDurabilityLossRatio, clampMinRatio, clampMaxRatio);
        double maxCapLossRatio = Math.Clamp(cfg.EquippedDurabilityMaxCapLossRatio, 0.0, 0.05);
        double silverPenaltyRatio = Math.Clamp(cfg.SilverPenaltyRatio, 0.01, 0.5);
        double expPenaltyRatio = Math.Clamp(cfg.ExpPenaltyRatio, 0.01, 0.3);

        long sanitizedSilver = Math.Max(0L, currentSilver);
        long sanitizedExp = Math.Max(0L, currentExp);
        // A positive balance loses at least 1 and never more than it holds. For example, 1,000
        // silver at 0.1 loses 100.
        long resolvedSilverLoss = sanitizedSilver > 0L ? Math.Clamp((long)Math.Round(sanitizedSilver * silverPenaltyRatio), 1L, sanitizedSilver) : 0L;
        long resolvedExpLoss = sanitizedExp > 0L ? Math.Clamp((long)Math.Round(sanitizedExp * expPenaltyRatio), 1L, sanitizedExp) : 0L;

        var outcomes = new List<EquippedItemDurabilityPenaltyOutcome>(items.Count);
        foreach (var item in items)
        {
            // A maximum below 10 is raised to 10 before any loss is computed.
            int sanitizedBaseMax = Math.Max(10, item.DurabilityMax);
            // For example, a maximum of 200 at a 0.02 cap ratio loses 4, giving a new maximum of
            // 196.
            int maxCapLoss = maxCapLossRatio > 0.0 ? Math.Max(1, (int)Math.Round(sanitizedBaseMax * maxCapLossRatio)) : 0;
            int prospectiveMax = Math.Max(10, sanitizedBaseMax - maxCapLoss);
            // The applied cap loss reflects the floor of 10, so a base maximum of 10 loses
            // nothing.
            int appliedMaxCapLoss = sanitizedBaseMax - prospectiveMax;
            // Continuing the example, a 0.05 ratio takes 10 from a current 150, leaving 140. The
            // loss amount is at least 1.
            double durabilityLossAmount = Math.Max(1.0, Math.Round(sanitizedBaseMax * durabilityLossRatio, 2));
            // The result stays between 1 and the new maximum, so durability above the lowered cap
            // is pulled down to it, and that drop counts as lost.
            double prospectiveAfter = Math.Clamp(item.CurrentDurability - durabilityLossAmount, 1.0, prospectiveMax);
            double prospectiveLost = Math.Max(0.0, item.CurrentDurability - prospectiveAfter);
            outcomes.Add(new EquippedItemDurabilityPenaltyOutcome(
                item.ItemInstanceId,
                item.SlotName,
                item.CurrentDurability,
                prospectiveAfter,
                prospectiveLost,
                sanitizedBaseMax,
                prospectiveMax,
                appliedMaxCapLoss,
                false));
        }

        return new PvEWipePenaltyDetailResult(
            false,
            null,
            playerLevel,
            exemptThreshold,
            resolvedExpLoss,
            resolvedSilverLoss,
            durabilityLossRatio,
            outcomes,
            false,
            $"角色 {playerLevel} 级（≥{exemptThreshold} 级）无援护契约 PvE 团灭重罚：扣除经验 {resolvedExpLoss:N0}、银两 {resolvedSilverLoss:N0} 两、全队穿戴装备耐久折损 {durabilityLossRatio * 100.0:0.#}%（共 {outcomes.Count} 件穿戴装备受损，100% 保留装备本体零销毁）。");
    }
}
