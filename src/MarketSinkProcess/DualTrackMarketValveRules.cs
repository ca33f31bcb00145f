/*
 * Checks for an in-game player market, written as static methods that hold no state of their own:
 * whether an item may be listed, how a completed sale is settled, guards on recycling items and
 * pets, a one-way currency exchange, and draws from bound prize pools. Listing and settlement
 * share the same helpers. The locked currency comes from a catalog rule or the pool tier, the
 * reference seven-day price comes from an override, a catalog default or a fallback, and the price
 * corridor is derived from that price. Config parameters are optional and a default instance is
 * built when null is passed. Rejections come back as result records carrying an error code rather
 * than as exceptions.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 池化双轨经济物理最终闸门生产化规则引擎。
/// 用于在论坛/民间 3 付费思路的对抗生产环境中，彻底关死倒资产、双币洗钱、高倍回炉放大洗钱等系统漏洞。
/// </summary>
public static class DualTrackMarketValveRules
{
    /// <summary>
    /// 评估拍卖行/摆摊寄售上架物品的合规性（交易行柜台双闸：阀门1 + 阀门2）。
    /// 对应权威指令：MK_VALVE1_LISTING_FORBIDDEN_POOLS, MK_VALVE2_PRICE_OUT_OF_7D_CORRIDOR
    /// </summary>
    public static MarketListingAdmissionResult EvaluateListingAdmission(
        MarketListingCandidateInput input,
        Valve1FourPoolAndNoRecycleConfig? valve1Config = null,
        Valve2TrackCorridorAndQuotaConfig? valve2Config = null)
    {
        // A null input throws here, before any config is built. Every later rejection is returned
        // as a result instead.
        ArgumentNullException.ThrowIfNull(input);
        Valve1FourPoolAndNoRecycleConfig v1 = valve1Config ?? new Valve1FourPoolAndNoRecycleConfig();
        Valve2TrackCorridorAndQuotaConfig v2 = valve2Config ?? new Valve2TrackCorridorAndQuotaConfig();

        // 服务端权威锁定币种、7 日均价基准与指导价走廊
        string serverLockedCurrency = ResolveServerLockedCurrency(input.PoolTier, input.CatalogKey, v2);
        // The currency, reference price and corridor are resolved before any check runs, so every
        // rejection below still reports them to the caller. The checks then run in a fixed order,
        // and the first one that fails decides the error code.
        long resolvedSevenDayAvgPrice = ResolveReferenceSevenDayAvgPrice(input.CatalogKey, input.PoolTier, input.CurrentSevenDayAvgPrice, v2);
        ValueTuple<long, long> corridor = ComputeSevenDayPriceCorridor(
            sevenDayAvgPrice: resolvedSevenDayAvgPrice,
            downPct: v2.SilverCorridorDownPct,
            upPct: v2.SilverCorridorUpPct);

        // 0. 数量与单价基础校验
        if (input.Quantity <= 0 || input.UnitPrice <= 0L)
        {
            // Zero or negative quantity or price is rejected first, so the pool and quota checks
            // below can assume positive values.
            return new MarketListingAdmissionResult(
                IsAllowed: false,
                PoolTier: input.PoolTier,
                ServerLockedCurrency: serverLockedCurrency,
                UnitPrice: input.UnitPrice,
                Quantity: input.Quantity,
                ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                CorridorMinUnitPrice: corridor.Item1,
                CorridorMaxUnitPrice: corridor.Item2,
                SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                ErrorCode: "MK_VALVE_INVALID_QUANTITY_OR_PRICE",
                ErrorMessage: "上架商品数量与单价必须大于 0。");
        }

        // 1. 池1/池2 绑定拦截（阀门1）
        // 所属资源池1（基础成长绑定）与资源池2（毕业神装/多技能宠/神兽绑定）出炉强制绑定保证，绝对不准上架
        if (v1.ForbidPool1AndPool2ListingLock &&
            (input.PoolTier == EconomyPoolTier.Pool1_CoreGrowthBound ||
             input.PoolTier == EconomyPoolTier.Pool2_EndgameBreakthroughBound))
        {
            // Pool1 and Pool2 items are blocked only while ForbidPool1AndPool2ListingLock is on.
            // The bound and no-recycle flags below are checked either way.
            return new MarketListingAdmissionResult(
                IsAllowed: false,
                PoolTier: input.PoolTier,
                ServerLockedCurrency: serverLockedCurrency,
                UnitPrice: input.UnitPrice,
                Quantity: input.Quantity,
                ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                CorridorMinUnitPrice: corridor.Item1,
                CorridorMaxUnitPrice: corridor.Item2,
                SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                ErrorCode: "MK_VALVE1_POOL1_OR_POOL2_FORBIDDEN",
                ErrorMessage: $"阀门1拦截：所属资源池【{input.PoolTier}】（基础成长或毕业神装/多技能宠/神兽）出炉强制绑定，严禁上架交易行！");
        }

        // 阀门1禁令：任何带绑定(Bound=true) 或带无法回炉(NoRecycle=true)的物品/召唤兽/宝石，
        // 服务器端均绝对禁止被挂上交易行出售
        if (input.IsBound || input.IsNoRecycle)
        {
            // This runs for every pool tier, so a Pool3 or Pool4 item that carries either flag is
            // still refused.
            return new MarketListingAdmissionResult(
                IsAllowed: false,
                PoolTier: input.PoolTier,
                ServerLockedCurrency: serverLockedCurrency,
                UnitPrice: input.UnitPrice,
                Quantity: input.Quantity,
                ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                CorridorMinUnitPrice: corridor.Item1,
                CorridorMaxUnitPrice: corridor.Item2,
                SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                ErrorCode: "MK_VALVE1_ALREADY_BOUND_OR_NORECYCLE",
                ErrorMessage: "阀门1拦截：已绑定 (Bound=true) 或带有购入禁回炉标记 (NoRecycle=true) 的物品/召唤兽严禁再次上架交易！");
        }

        // 2. 第三池半成品上架上限拦截（召唤兽技能数、装备等级、词条数与毕业特效）
        if (input.PoolTier == EconomyPoolTier.Pool3_CatchupSemiTradable)
        {
            // A. 基础召唤兽/终局神兽拦截
            if (input.IsPet)
            {
                // ShenShou and advanced pets are blocked only while the config switch is on. The
                // skill-count ceiling below applies in both cases.
                if (v1.ForbidShenShouAndAdvancedPet && (input.IsShenShou || input.IsAdvancedPet))
                {
                    return new MarketListingAdmissionResult(
                        IsAllowed: false,
                        PoolTier: input.PoolTier,
                        ServerLockedCurrency: serverLockedCurrency,
                        UnitPrice: input.UnitPrice,
                        Quantity: input.Quantity,
                        ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                        CorridorMinUnitPrice: corridor.Item1,
                        CorridorMaxUnitPrice: corridor.Item2,
                        SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                        SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                        WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                        ErrorCode: "MK_VALVE1_SHENSHOU_OR_ADVANCED_PET_FORBIDDEN",
                        ErrorMessage: "阀门1拦截：神兽或已进阶召唤兽属于终局池2资产，严禁作为半成品上架！");
                }

                // The comparison is strictly greater than, so a pet with exactly
                // Pool3MaxPetSkillCount skills passes.
                if (input.PetSkillCount > v1.Pool3MaxPetSkillCount)
                {
                    return new MarketListingAdmissionResult(
                        IsAllowed: false,
                        PoolTier: input.PoolTier,
                        ServerLockedCurrency: serverLockedCurrency,
                        UnitPrice: input.UnitPrice,
                        Quantity: input.Quantity,
                        ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                        CorridorMinUnitPrice: corridor.Item1,
                        CorridorMaxUnitPrice: corridor.Item2,
                        SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                        SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                        WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                        ErrorCode: "MK_VALVE1_POOL3_PET_SKILL_EXCEEDS_CEILING",
                        ErrorMessage: $"阀门1拦截：半成品召唤兽最多允许 {v1.Pool3MaxPetSkillCount} 个技能（当前 {input.PetSkillCount} 技能已达毕业宠线，强制禁售）！");
                }
            }
            // B. 基础装备拦截
            else
            {
                // Any Pool3 listing that is not a pet goes through the equipment checks. A level
                // equal to Pool3MaxEquipLevel is still allowed.
                if (input.EquipLevel > v1.Pool3MaxEquipLevel)
                {
                    return new MarketListingAdmissionResult(
                        IsAllowed: false,
                        PoolTier: input.PoolTier,
                        ServerLockedCurrency: serverLockedCurrency,
                        UnitPrice: input.UnitPrice,
                        Quantity: input.Quantity,
                        ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                        CorridorMinUnitPrice: corridor.Item1,
                        CorridorMaxUnitPrice: corridor.Item2,
                        SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                        SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                        WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                        ErrorCode: "MK_VALVE1_POOL3_EQUIP_LEVEL_EXCEEDS_CEILING",
                        ErrorMessage: $"阀门1拦截：半成品装备最高允许 {v1.Pool3MaxEquipLevel} 级流通（当前 {input.EquipLevel} 级属终局神装池，强制禁售）！");
                }

                // As with the level check, an affix count equal to the ceiling passes.
                if (input.AffixCount > v1.Pool3MaxAffixCount)
                {
                    return new MarketListingAdmissionResult(
                        IsAllowed: false,
                        PoolTier: input.PoolTier,
                        ServerLockedCurrency: serverLockedCurrency,
                        UnitPrice: input.UnitPrice,
                        Quantity: input.Quantity,
                        ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                        CorridorMinUnitPrice: corridor.Item1,
                        CorridorMaxUnitPrice: corridor.Item2,
                        SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                        SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                        WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                        ErrorCode: "MK_VALVE1_POOL3_AFFIX_EXCEEDS_CEILING",
                        ErrorMessage: $"阀门1拦截：半成品装备最多允许 {v1.Pool3MaxAffixCount} 条附加词条（当前 {input.AffixCount} 条已超毕业门槛，强制禁售）！");
                }

                // 无级别限制等毕业逆天特效硬禁售拦截
                if (input.InstanceEffects is { Count: > 0 })
                {
                    // Effects are matched ignoring case against ForbiddenEndgameEffects. A single
                    // match rejects the listing. A null or empty effect list skips this check.
                    bool hasForbiddenEndgameEffect = input.InstanceEffects.Any(fx =>
                        v1.ForbiddenEndgameEffects.Contains(fx, StringComparer.OrdinalIgnoreCase));
                    if (hasForbiddenEndgameEffect)
                    {
                        return new MarketListingAdmissionResult(
                            IsAllowed: false,
                            PoolTier: input.PoolTier,
                            ServerLockedCurrency: serverLockedCurrency,
                            UnitPrice: input.UnitPrice,
                            Quantity: input.Quantity,
                            ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                            CorridorMinUnitPrice: corridor.Item1,
                            CorridorMaxUnitPrice: corridor.Item2,
                            SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                            SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                            WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                            ErrorCode: "MK_VALVE1_POOL3_FORBIDDEN_ENDGAME_EFFECT",
                            ErrorMessage: "阀门1拦截：携带【无级别限制】等逆天毕业特效的装备属于池2终局神装，严禁上架交易行！");
                    }
                }
            }
        }

        // 3. 核心闸门阀门2：客户端币种严禁篡改（强制锁定币种服务器端权威） + 价格走廊越界洗钱拦截 + 坊市周配额（阀门2）

        // 币种强制锁定拦截（阀门2彻底杜绝客户端篡改币种的物理纵深防御）
        if (v2.EnforceServerLockedCurrency && !string.IsNullOrWhiteSpace(input.ClientRequestedCurrency))
        {
            // A blank requested currency skips the comparison, so the client only gets rejected
            // when it names a currency that differs from the locked one. The comparison ignores
            // case and surrounding spaces.
            string requestedCurrency = input.ClientRequestedCurrency.Trim();
            if (!string.Equals(requestedCurrency, serverLockedCurrency, StringComparison.OrdinalIgnoreCase))
            {
                return new MarketListingAdmissionResult(
                    IsAllowed: false,
                    PoolTier: input.PoolTier,
                    ServerLockedCurrency: serverLockedCurrency,
                    UnitPrice: input.UnitPrice,
                    Quantity: input.Quantity,
                    ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                    CorridorMinUnitPrice: corridor.Item1,
                    CorridorMaxUnitPrice: corridor.Item2,
                    SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                    SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                    WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                    ErrorCode: "MK_VALVE2_CLIENT_CURRENCY_TAMPERED",
                    ErrorMessage: $"阀门2拦截：该商品目录由服务端强制锁定为【{serverLockedCurrency}】轨，严禁客户端篡改币种为【{input.ClientRequestedCurrency}】！");
            }
        }

        // The corridor only limits listings whose locked currency is silver. Listings on other
        // currencies skip the price check, although the corridor is still reported on the result.
        if (string.Equals(serverLockedCurrency, "silver", StringComparison.OrdinalIgnoreCase))
        {
            // Both bounds are inclusive. With a reference price of 1000 and 20% each way, prices
            // from 800 to 1200 pass, while 799 or 1201 is rejected.
            if (input.UnitPrice < corridor.Item1 || input.UnitPrice > corridor.Item2)
            {
                return new MarketListingAdmissionResult(
                    IsAllowed: false,
                    PoolTier: input.PoolTier,
                    ServerLockedCurrency: serverLockedCurrency,
                    UnitPrice: input.UnitPrice,
                    Quantity: input.Quantity,
                    ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                    CorridorMinUnitPrice: corridor.Item1,
                    CorridorMaxUnitPrice: corridor.Item2,
                    SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                    SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                    WeeklyQuotaCap: v2.WeeklyConsumableListingQuota,
                    ErrorCode: "MK_VALVE2_PRICE_OUT_OF_7D_CORRIDOR",
                    ErrorMessage: $"阀门2拦截：银两柜台单价 ({input.UnitPrice:N0}) 越出近 7 日均价 ({resolvedSevenDayAvgPrice:N0}) 的指导价走廊 [{corridor.Item1:N0}, {corridor.Item2:N0}]，封死异常倒金！");
            }
        }

        // 周配额守卫
        int usedBefore = input.SellerUsedWeeklyQuota;
        if (input.PoolTier == EconomyPoolTier.Pool4_ConsumableAndCosmetic)
        {
            // The limit is raised to at least 1, so a zero or negative configured quota still lets
            // a single unit through. Example: 18 units already used, 3 requested and a limit of 20
            // gives 21 > 20, so the listing is rejected.
            int weeklyLimit = Math.Max(1, v2.WeeklyConsumableListingQuota);
            if (input.SellerUsedWeeklyQuota + input.Quantity > weeklyLimit)
            {
                return new MarketListingAdmissionResult(
                    IsAllowed: false,
                    PoolTier: input.PoolTier,
                    ServerLockedCurrency: serverLockedCurrency,
                    UnitPrice: input.UnitPrice,
                    Quantity: input.Quantity,
                    ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
                    CorridorMinUnitPrice: corridor.Item1,
                    CorridorMaxUnitPrice: corridor.Item2,
                    SellerWeeklyQuotaBefore: input.SellerUsedWeeklyQuota,
                    SellerWeeklyQuotaAfter: input.SellerUsedWeeklyQuota,
                    WeeklyQuotaCap: weeklyLimit,
                    ErrorCode: "MK_VALVE2_WEEKLY_QUOTA_EXCEEDED",
                    ErrorMessage: $"阀门2拦截：卖家本周池4耗材上架配额不足（已用 {input.SellerUsedWeeklyQuota}/{weeklyLimit}，本次请求上架 {input.Quantity} 件）！");
            }
        }

        // Only Pool4 listings use up quota. For any other tier the count before and after is the
        // same.
        int usedAfter = input.PoolTier == EconomyPoolTier.Pool4_ConsumableAndCosmetic
            ? input.SellerUsedWeeklyQuota + input.Quantity
            : input.SellerUsedWeeklyQuota;

        return new MarketListingAdmissionResult(
            IsAllowed: true,
            PoolTier: input.PoolTier,
            ServerLockedCurrency: serverLockedCurrency,
            UnitPrice: input.UnitPrice,
            Quantity: input.Quantity,
            ReferenceSevenDayAvgPrice: resolvedSevenDayAvgPrice,
            CorridorMinUnitPrice: corridor.Item1,
            CorridorMaxUnitPrice: corridor.Item2,
            SellerWeeklyQuotaBefore: usedBefore,
            SellerWeeklyQuotaAfter: usedAfter,
            WeeklyQuotaCap: v2.WeeklyConsumableListingQuota);
    }

    /// <summary>
    /// 强制解析阀门2货币锁定轨道（彻底阻断客户端篡改扩散）。
    /// </summary>
    public static string ResolveServerLockedCurrency(
        EconomyPoolTier poolTier,
        string? catalogKey = null,
        Valve2TrackCorridorAndQuotaConfig? config = null)
    {
        // When a catalog key matches a rule with a non-blank currency, that rule overrides the
        // pool tier. The catalog lookup ignores case and surrounding spaces and returns the first
        // match.
        Valve2TrackCorridorAndQuotaConfig c = config ?? new Valve2TrackCorridorAndQuotaConfig();

        // 1. 稀有特殊物品/宝石/礼包等优先触发 CorridorAndQuotaCatalog 精准商品强制锁定覆盖
        if (!string.IsNullOrWhiteSpace(catalogKey))
        {
            MarketCatalogTrackRule? matchedRule = c.CatalogRules.FirstOrDefault(r =>
                string.Equals(r.CatalogKey, catalogKey.Trim(), StringComparison.OrdinalIgnoreCase));
            if (matchedRule is not null && !string.IsNullOrWhiteSpace(matchedRule.LockedCurrency))
            {
                // The catalog currency is trimmed and lowercased. The pool fallbacks below are
                // returned exactly as configured.
                return matchedRule.LockedCurrency.Trim().ToLowerInvariant();
            }
        }

        // 2. 互斥时空轨道：池3 与池4 分别取各自配置的锁定结算轨
        return poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable
            ? c.Pool3LockedCurrency
            : c.Pool4LockedCurrency;
    }

    /// <summary>
    /// 解析 7 日均价基准。
    /// </summary>
    public static long ResolveReferenceSevenDayAvgPrice(
        string? catalogKey,
        EconomyPoolTier poolTier,
        long? currentRollingAvgOverride,
        Valve2TrackCorridorAndQuotaConfig? config = null)
    {
        // A positive override always wins. Zero, a negative value or null falls through to the
        // catalog default and then the pool fallback.
        if (currentRollingAvgOverride.HasValue && currentRollingAvgOverride.Value > 0)
        {
            return currentRollingAvgOverride.Value;
        }

        Valve2TrackCorridorAndQuotaConfig c = config ?? new Valve2TrackCorridorAndQuotaConfig();

        // A matching catalog rule is used only when its default price is positive. Otherwise the
        // pool fallback applies.
        if (!string.IsNullOrWhiteSpace(catalogKey))
        {
            MarketCatalogTrackRule? matchedRule = c.CatalogRules.FirstOrDefault(r =>
                string.Equals(r.CatalogKey, catalogKey.Trim(), StringComparison.OrdinalIgnoreCase));
            if (matchedRule is not null && matchedRule.DefaultSevenDayAvgPrice > 0L)
            {
                return matchedRule.DefaultSevenDayAvgPrice;
            }
        }

        // 池3 稀缺碎片基线设为 500；池4 取配置默认银两均价（不低于 1000）
        return poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable
            ? 500L
            : Math.Max(1000L, c.DefaultSevenDayAvgSilver);
    }

    /// <summary>
    /// 计算系统指导价格走廊边界。
    /// </summary>
    public static ValueTuple<long, long> ComputeSevenDayPriceCorridor(long sevenDayAvgPrice, double downPct = 0.20, double upPct = 0.20)
    {
        // The average is raised to at least 1. The downward ratio is clamped to [0.01, 0.80] and
        // the upward ratio to [0.01, 2.00], so out-of-range config cannot produce a zero or
        // negative lower bound.
        long avg = Math.Max(1L, sevenDayAvgPrice);
        double downRatio = Math.Clamp(downPct, 0.01, 0.80);
        double upRatio = Math.Clamp(upPct, 0.01, 2.00);

        // Both bounds are rounded half away from zero. The max is never below the min: with an
        // average of 1 and 20% each way, round(0.8) and round(1.2) both give 1, so the corridor is
        // [1, 1].
        long min = Math.Max(1L, (long)Math.Round(avg * (1.0 - downRatio), MidpointRounding.AwayFromZero));
        long max = Math.Max(min, (long)Math.Round(avg * (1.0 + upRatio), MidpointRounding.AwayFromZero));
        return new ValueTuple<long, long>(min, max);
    }

    /// <summary>
    /// 评估拍卖行/摆摊寄售成交交易的实收资产与服务费（阀门2 锁定币种底轨服务费 + 财务知识优惠 + 战友低税）。
    /// </summary>
    public static MarketTradeSettlementEvaluation EvaluateTradeSettlement(
        EconomyPoolTier poolTier,
        string? catalogKey,
        long unitPrice,
        int quantity,
        bool hasFinancialLiteracyBuff,
        int availableComradeLowTaxSlots,
        bool useComradeLowTaxSlot = true,
        long? currentSevenDayAvgPrice = null,
        int currentRollingSampleCount = 7,
        Valve1FourPoolAndNoRecycleConfig? valve1Config = null,
        Valve2TrackCorridorAndQuotaConfig? valve2Config = null)
    {
        Valve1FourPoolAndNoRecycleConfig v1 = valve1Config ?? new Valve1FourPoolAndNoRecycleConfig();
        Valve2TrackCorridorAndQuotaConfig v2 = valve2Config ?? new Valve2TrackCorridorAndQuotaConfig();

        // Settlement works out the currency itself from the tier and catalog key, using the same
        // rules as listing. The caller's view of the currency plays no part.
        string serverLockedCurrency = ResolveServerLockedCurrency(poolTier, catalogKey, v2);
        bool isXianyuTrack = string.Equals(serverLockedCurrency, "xianyu", StringComparison.OrdinalIgnoreCase);

        // Quantity is raised to at least 1 and unit price to at least 1 for the gross amount. The
        // result still reports the raw unit price.
        int safeQuantity = Math.Max(1, quantity);
        long buyerTotalGross = Math.Max(1L, unitPrice) * safeQuantity;

        // 1. 计算基础服务费（仙玉轨与银两轨分别取配置税率）
        double baseTaxRate = isXianyuTrack
            ? Math.Clamp(v2.XianyuBaseTaxRate, 0.01, 0.50)
            : Math.Clamp(v2.SilverBaseTaxRate, 0.01, 0.50);

        // The tax rate is clamped to [0.01, 0.50] and the base fee is at least 1. Example: 5 units
        // at 100 is a gross of 500, and at a 0.05 rate the base fee is 25.
        long baseFee = Math.Max(1L, (long)Math.Round(buyerTotalGross * baseTaxRate, MidpointRounding.AwayFromZero));

        // 2. 财务知识减免（若携带 financial_literacy 税减免 Buff）
        double literacyCutRatio = 0.0;
        double multiplier = 1.0;
        if (hasFinancialLiteracyBuff)
        {
            // The literacy cut is clamped between the configured minimum and maximum, then
            // multiplied into the fee multiplier.
            literacyCutRatio = Math.Clamp(
                v2.FinancialLiteracyTaxCutRatio,
                v2.MinFinancialLiteracyTaxCutRatio,
                v2.MaxFinancialLiteracyTaxCutRatio);
            multiplier *= (1.0 - literacyCutRatio);
        }

        // 3. 战友低税池（仅在池3 半成品寄售时生效，触发额外打折减免）
        bool comradeLowTaxApplied = false;
        double comradeLowTaxCutRatio = 0.0;
        int remainingSlots = Math.Max(0, availableComradeLowTaxSlots);

        // A slot is used only on Pool3 trades, only when the caller allows it and only when at
        // least one slot is available. Continuing the example, a 0.2 literacy cut and a 0.5
        // comrade cut give a multiplier of 0.4, so the fee is round(25 × 0.4) = 10.
        if (poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable & useComradeLowTaxSlot && availableComradeLowTaxSlots > 0)
        {
            comradeLowTaxApplied = true;
            remainingSlots = availableComradeLowTaxSlots - 1;
            comradeLowTaxCutRatio = Math.Clamp(v2.ComradeLowTaxDiscountRatio, 0.10, 0.80);
            multiplier *= (1.0 - comradeLowTaxCutRatio);
        }

        // The final fee is at least 1 and the seller payout is never negative. In the example the
        // seller receives 500 − 10 = 490.
        long sellerServiceFee = Math.Max(1L, (long)Math.Round(baseFee * multiplier, MidpointRounding.AwayFromZero));
        long sellerNetAmount = Math.Max(0L, buyerTotalGross - sellerServiceFee);

        // The buyer's copy is forced bound and no-recycle only for Pool3 trades while
        // Pool3BuyerBoundAndNoRecycleLock is on. These are the flags that make the listing checks
        // refuse a resale.
        bool resolvedBound = poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable && v1.Pool3BuyerBoundAndNoRecycleLock;
        bool resolvedNoRecycle = poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable && v1.Pool3BuyerBoundAndNoRecycleLock;

        // 解析基线 7D 均价并计算最新滚动均价
        long resolvedSevenDayAvgPrice = ResolveReferenceSevenDayAvgPrice(catalogKey, poolTier, currentSevenDayAvgPrice, v2);
        // The new rolling average uses the raw unit price and the quantity after raising it to at
        // least 1. The averaging method then caps that quantity at 10.
        long updatedRollingAvg = ComputeUpdatedRolling7DayAverage(
            resolvedSevenDayAvgPrice,
            currentRollingSampleCount,
            unitPrice,
            safeQuantity);

        // These ids tag the fee, the buyer's payment and the seller's payout, with one set for the
        // xianyu track and one for silver.
        string feeSinkId = isXianyuTrack ? "sink.market_valves.fee_xianyu" : "sink.market_valves.fee_silver";
        string buyerPaySinkId = isXianyuTrack ? "sink.market_valves.buyer_pay_xianyu" : "sink.market_valves.buyer_pay_silver";
        string payoutSourceId = isXianyuTrack ? "market_valves.seller_payout_xianyu" : "market_valves.seller_payout_silver";

        return new MarketTradeSettlementEvaluation(
            IsAllowed: true,
            PoolTier: poolTier,
            ServerLockedCurrency: serverLockedCurrency,
            UnitPrice: unitPrice,
            Quantity: safeQuantity,
            GrossAmount: buyerTotalGross,
            BaseTaxRate: baseTaxRate,
            BaseFeeAmount: baseFee,
            HasFinancialLiteracyBuff: hasFinancialLiteracyBuff,
            AppliedFinancialLiteracyCutRatio: literacyCutRatio,
            ConsumedComradeLowTaxSlot: comradeLowTaxApplied,
            AppliedComradeSlotDiscountRatio: comradeLowTaxCutRatio,
            ComradeLowTaxSlotsAfter: remainingSlots,
            FinalFeeAmount: sellerServiceFee,
            SellerNetPayout: sellerNetAmount,
            BuyerOutputForceBound: resolvedBound,
            BuyerOutputForceNoRecycle: resolvedNoRecycle,
            PreviousSevenDayAvgPrice: resolvedSevenDayAvgPrice,
            UpdatedSevenDayAvgPrice: updatedRollingAvg,
            FeeSinkId: feeSinkId,
            BuyerPaySinkId: buyerPaySinkId,
            SellerPayoutSourceId: payoutSourceId);
    }

    /// <summary>
    /// 利用统一账本 Facts 接口解析财务知识（FinancialLiteracy）Buff。
    /// </summary>
    public static bool ResolveFinancialLiteracyFromFacts(
        long accountId,
        IPlayerFactProvider? factProvider,
        string factKey = "buff.financial_literacy")
    {
        if (factProvider is null)
        {
            return false;
        }

        // The literacy fact is checked first. If it is missing or false, the chamber tax cut fact
        // also turns the buff on. Without a provider the answer is false.
        if (factProvider.TryGetBool(accountId, factKey, out bool hasLiteracyBuff) && hasLiteracyBuff)
        {
            return true;
        }

        // 兼容当前已落地的 ChamberTaxCutRate 财务减免 Facts
        if (factProvider.TryGetBool(accountId, "buff.chamber_tax_cut", out bool hasChamberCut) && hasChamberCut)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 计算滚动 7 日均价（按样本数加权的滚动平均值）。
    /// </summary>
    public static long ComputeUpdatedRolling7DayAverage(long currentAvgPrice, int currentSampleCount, long tradeUnitPrice, int tradeQuantity)
    {
        long safeAvg = Math.Max(1L, currentAvgPrice);
        // The sample count is clamped to [1, 100] and the trade quantity to [1, 10], so one large
        // trade cannot outweigh the history by more than 10 samples.
        int safeSamples = Math.Clamp(currentSampleCount, 1, 100);
        int safeQuantity = Math.Clamp(tradeQuantity, 1, 10);

        // 滚动平均替换公式： newAvg = ((oldAvg * N) + (unitPrice * quantity)) / (N + quantity)
        double updated = (((double)safeAvg * safeSamples) + ((double)tradeUnitPrice * safeQuantity)) / (safeSamples + safeQuantity);
        // Example: an average of 1000 over 7 samples plus 3 units at 1200 gives (7000 + 3600) / 10
        // = 1060. The result is rounded half away from zero and is at least 1.
        return Math.Max(1L, (long)Math.Round(updated, MidpointRounding.AwayFromZero));
    }

    // ────────── 阀门1 双轨化改造：装备/召唤兽/流通资产分解与炼妖回炉 ──────────

    /// <summary>
    /// 评估装备分解（熔炉/传送炉散碎材料产出）的终极安全回炉拦截闸门（阀门1 双轨化改造）。
    /// </summary>
    /// <param name="itemTemplateId">目标装备物品模板ID。</param>
    /// <param name="equipLevel">目标装备等级。</param>
    /// <param name="isNoRecycleLocked">目标装备实例的永久锁定标记 (NoRecycle=true)。</param>
    /// <param name="isLingShi">目标物品是否为灵石。</param>
    /// <param name="decomposeConfig">分解配置。</param>
    public static EquipmentDecomposeResult EvaluateDecomposeRecycleGuard(
        int itemTemplateId,
        int equipLevel,
        bool isNoRecycleLocked,
        bool isLingShi = false,
        DualChannelDecomposeConfig? decomposeConfig = null)
    {
        // 直接将拦截职责委派给 ForgeFiveRingAndPetBookRules 权威闸门守卫
        return ForgeFiveRingAndPetBookRules.EvaluateScrapDecompose(
            itemTemplateId: itemTemplateId,
            equipLevel: equipLevel,
            isLingShi: isLingShi,
            isNoRecycleLocked: isNoRecycleLocked,
            config: decomposeConfig);
    }

    /// <summary>
    /// 评估炼妖炉（PetSynthesis）熔炉二次回炉拦截闸门。
    /// </summary>
    public static PetSynthesisRecycleGuardResult EvaluatePetSynthesisRecycleGuard(
        long mainPetId,
        bool mainPetNoRecycle,
        long subPetId,
        bool subPetNoRecycle)
    {
        // A no-recycle flag on either pet blocks the synthesis.
        if (mainPetNoRecycle || subPetNoRecycle)
        {
            return new PetSynthesisRecycleGuardResult(
                IsAllowed: false,
                MainPetId: mainPetId,
                SubPetId: subPetId,
                BlockedByNoRecycle: true,
                ErrorCode: "MK_PET_SYNTHESIS_NORECYCLE_LOCKED",
                ErrorMessage: "炼妖炉权威拦截：含有交易行购入的半成品召唤兽 (NoRecycle=true)，严禁二次炼妖回炉！");
        }

        return new PetSynthesisRecycleGuardResult(
            IsAllowed: true,
            MainPetId: mainPetId,
            SubPetId: subPetId,
            BlockedByNoRecycle: false);
    }

    // ────────── 阀门3 单向铁闸生产化：仙玉 -> 银两 专属单向委托升华逻辑 ──────────

    /// <summary>
    /// 评估钱庄单向（仙玉 -> 银两 单向铁闸专属）钱庄代领委托发放。
    /// 仅允许【仙玉 -> 银两】单向兑换通道，铲除一切【银两 -> 仙玉】兑换可能。
    /// 服务端权威下发银两豆！
    /// </summary>
    public static OneWayBankExchangeEvaluation EvaluateOneWayBankExchange(
        string? fromCurrency,
        string? toCurrency,
        long inputAmount,
        Valve3OneWayBankConfig? config = null)
    {
        Valve3OneWayBankConfig c = config ?? new Valve3OneWayBankConfig();

        // Null currencies become empty strings before being compared, so null input is simply
        // rejected. The error message shows the raw values the caller passed in.
        string normalizedFrom = (fromCurrency ?? string.Empty).Trim().ToLowerInvariant();
        string normalizedTo = (toCurrency ?? string.Empty).Trim().ToLowerInvariant();

        // 1. 币种严格方向铁闸守卫：仅放行 仙玉 -> 银两
        if (!string.Equals(normalizedFrom, "xianyu", StringComparison.OrdinalIgnoreCase) ||
            !string.Equals(normalizedTo, "silver", StringComparison.OrdinalIgnoreCase))
        {
            return new OneWayBankExchangeEvaluation(
                IsAllowed: false,
                FromCurrency: normalizedFrom,
                ToCurrency: normalizedTo,
                InputXianyuAmount: inputAmount,
                ExchangeRate: c.XianyuToSilverRate,
                GrantedSilverAmount: 0L,
                SinkId: "sink.bank.one_way_xianyu_to_silver",
                SourceId: "bank.one_way.xianyu_to_silver_grant",
                ErrorCode: "MK_VALVE3_REVERSE_EXCHANGE_FORBIDDEN",
                ErrorMessage: $"钱庄单向铁闸拦截：仅允许【仙玉 -> 银两】单向兑换，永久封死【{fromCurrency} -> {toCurrency}】逆向兑换通道！");
        }

        // 2. 兑换数额范围归一化校验
        if (inputAmount < c.MinExchangeXianyu || inputAmount > c.MaxSingleExchangeXianyu)
        {
            return new OneWayBankExchangeEvaluation(
                IsAllowed: false,
                FromCurrency: "xianyu",
                ToCurrency: "silver",
                InputXianyuAmount: inputAmount,
                ExchangeRate: c.XianyuToSilverRate,
                GrantedSilverAmount: 0L,
                SinkId: "sink.bank.one_way_xianyu_to_silver",
                SourceId: "bank.one_way.xianyu_to_silver_grant",
                ErrorCode: "MK_VALVE3_EXCHANGE_AMOUNT_OUT_OF_RANGE",
                ErrorMessage: $"单次兑换仙玉数量须在 [{c.MinExchangeXianyu}, {c.MaxSingleExchangeXianyu:N0}] 范围内（当前请求：{inputAmount}）。");
        }

        // 3. 按配置汇率计算服务端权威下发银两
        long rate = Math.Max(1L, c.XianyuToSilverRate);
        // The rate is raised to at least 1. Because the multiplication is checked, an overflowing
        // product throws OverflowException instead of wrapping around. For example, 100 xianyu at
        // a rate of 100 grants 10000 silver.
        long outputSilver = checked(inputAmount * rate);

        return new OneWayBankExchangeEvaluation(
            IsAllowed: true,
            FromCurrency: "xianyu",
            ToCurrency: "silver",
            InputXianyuAmount: inputAmount,
            ExchangeRate: rate,
            GrantedSilverAmount: outputSilver,
            SinkId: "sink.bank.one_way_xianyu_to_silver",
            SourceId: "bank.one_way.xianyu_to_silver_grant");
    }

    // ────────── 阀门4 热点四池化改造：仙玉绑定夺宝池 -> 零回炉池软闸引擎 ──────────

    /// <summary>
    /// 绝对安全地执行仙玉绑定夺宝池（NPC 仙玉祈愿转盘池 / 混沌异变池）抽奖。
    /// </summary>
    public static XianyuPoolDrawEvaluationResult EvaluateXianyuPoolDraw(
        string poolId,
        int drawCount,
        int currentPityCounter = 0,
        XianyuTreasurePoolsConfig? config = null,
        Random? rng = null,
        double? fixedRollZeroToOne = null)
    {
        XianyuTreasurePoolsConfig c = config ?? new XianyuTreasurePoolsConfig();
        // Pool ids match ignoring case, and a null id matches no pool. A missing pool and a pool
        // with no items are both rejected.
        var pool = c.Pools.FirstOrDefault(p => string.Equals(p.PoolId, poolId, StringComparison.OrdinalIgnoreCase));
        if (pool is null || pool.Items.Count == 0)
        {
            return new XianyuPoolDrawEvaluationResult(
                IsAllowed: false,
                PoolId: poolId ?? string.Empty,
                PoolNameZh: string.Empty,
                DrawCount: drawCount,
                XianyuCost: 0L,
                PityCounterBefore: currentPityCounter,
                PityCounterAfter: currentPityCounter,
                AllOutputsBound: true,
                SinkId: "sink.xianyu_pool.xianyuan_wheel",
                Outcomes: Array.Empty<XianyuPoolDrawnItemOutcome>(),
                ErrorCode: "MK_XIANYU_POOL_NOT_FOUND",
                ErrorMessage: $"未找到仙玉绑定夺宝池 '{poolId}'。");
        }

        // Only single draws and ten draws are accepted. A ten draw is charged TenDrawCostXianyu
        // instead of ten single costs.
        if (drawCount != 1 && drawCount != 10)
        {
            return new XianyuPoolDrawEvaluationResult(
                IsAllowed: false,
                PoolId: pool.PoolId,
                PoolNameZh: pool.PoolNameZh,
                DrawCount: drawCount,
                XianyuCost: 0L,
                PityCounterBefore: currentPityCounter,
                PityCounterAfter: currentPityCounter,
                AllOutputsBound: true,
                SinkId: ResolvePoolSinkId(pool.PoolId),
                Outcomes: Array.Empty<XianyuPoolDrawnItemOutcome>(),
                ErrorCode: "MK_XIANYU_POOL_INVALID_DRAW_COUNT",
                ErrorMessage: "仙玉祈愿夺宝池仅支持单抽 (drawCount=1) 或十连抽 (drawCount=10)。");
        }

        long cost = drawCount == 10 ? Math.Max(1L, pool.TenDrawCostXianyu) : Math.Max(1L, pool.SingleCostXianyu);
        // Passing an rng or a fixed roll makes draws repeatable. Note that a fixed roll is reused
        // for every non-pity draw in the batch.
        Random random = rng ?? Random.Shared;

        int pityCounter = Math.Max(0, currentPityCounter);
        int hardPityThreshold = Math.Max(1, pool.HardPityDraws);

        var outcomes = new List<XianyuPoolDrawnItemOutcome>(drawCount);
        var rarePityTargetItems = pool.Items.Where(i => i.IsRarePityTarget).ToList();
        // When no item is flagged as a pity target, the last item in the pool serves as the only
        // pity target.
        if (rarePityTargetItems.Count == 0)
        {
            rarePityTargetItems.Add(pool.Items[pool.Items.Count - 1]);
        }

        for (int i = 1; i <= drawCount; i++)
        {
            // 硬保底判定
            bool isPityTrigger = (pityCounter + 1) >= hardPityThreshold;
            XianyuTreasurePoolItemEntry selectedEntry;

            if (isPityTrigger)
            {
                // 触发硬保底：强制在定制稀有项中随机出货
                selectedEntry = rarePityTargetItems[random.Next(rarePityTargetItems.Count)];
                pityCounter = 0;
            }
            else
            {
                // 正常概率出货
                double rollValue = Math.Clamp(
                    fixedRollZeroToOne.HasValue ? fixedRollZeroToOne.Value : random.NextDouble(),
                    0.0,
                    0.999999);

                selectedEntry = PickByProbability(pool.Items, rollValue);

                // Landing a rare target by normal odds also resets the counter. Any other item
                // adds 1 to it.
                if (selectedEntry.IsRarePityTarget)
                {
                    pityCounter = 0;
                }
                else
                {
                    pityCounter++;
                }
            }

            // Every outcome is stamped as a Pool2 item and bound, so AllOutputsBound is always
            // true on success. The listing checks will refuse any of these items.
            outcomes.Add(new XianyuPoolDrawnItemOutcome(
                DrawIndex: i,
                EntryId: selectedEntry.EntryId,
                ItemTemplateId: selectedEntry.ItemTemplateId,
                NameZh: selectedEntry.NameZh,
                Count: Math.Max(1, selectedEntry.Count),
                PoolTier: EconomyPoolTier.Pool2_EndgameBreakthroughBound,
                IsBound: true,
                TriggeredHardPity: isPityTrigger,
                IsRareTarget: selectedEntry.IsRarePityTarget,
                GemLevel: selectedEntry.GemLevel,
                EquipSlot: selectedEntry.EquipSlot,
                EquipLevel: selectedEntry.EquipLevel,
                UnidentifiedLuckTier: selectedEntry.UnidentifiedLuckTier));
        }

        // PityCounterBefore echoes the caller's raw value, while the counter after starts from
        // that value raised to at least 0.
        return new XianyuPoolDrawEvaluationResult(
            IsAllowed: true,
            PoolId: pool.PoolId,
            PoolNameZh: pool.PoolNameZh,
            DrawCount: drawCount,
            XianyuCost: cost,
            PityCounterBefore: currentPityCounter,
            PityCounterAfter: pityCounter,
            AllOutputsBound: outcomes.All(o => o.IsBound), // 绝对锁定闸门：产出全部 Bound=true
            SinkId: ResolvePoolSinkId(pool.PoolId),
            Outcomes: outcomes);
    }

    /// <summary>
    /// 解析夺宝池消耗监控来源ID。
    /// </summary>
    public static string ResolvePoolSinkId(string poolId)
    {
        // The id has to match exactly, case included, unlike the pool lookup above. Any id not
        // listed maps to the wheel sink.
        return poolId switch
        {
            "pool_nichang_cosmetic" => "sink.xianyu_pool.nichang_cosmetic",
            "pool_hundun_relic" => "sink.xianyu_pool.hundun_relic",
            _ => "sink.xianyu_pool.xianyuan_wheel",
        };
    }

    private static XianyuTreasurePoolItemEntry PickByProbability(
        IReadOnlyList<XianyuTreasurePoolItemEntry> items,
        double rollZeroToOne)
    {
        double cumulative = 0.0;
        // Each item's probability, with negatives treated as 0, adds to a running total, and the
        // first item whose total exceeds the roll is returned. Example: probabilities of 0.5, 0.3
        // and 0.2 with a roll of 0.6 return the second item.
        for (int j = 0; j < items.Count; j++)
        {
            cumulative += Math.Max(0.0, items[j].Probability);
            if (rollZeroToOne < cumulative)
            {
                return items[j];
            }
        }

        // If the probabilities add up to no more than the roll, the last item is returned.
        return items[items.Count - 1];
    }
}
