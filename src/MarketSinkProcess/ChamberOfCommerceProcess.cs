/*
 * Default-valued configuration tree for a chamber-of-commerce silver sink, rooted in
 * ChamberOfCommerceDocument, plus two domain event records for teahouse buff draws and rescue
 * contract triggers. The types only carry data through settable properties with initializers, and
 * nothing here validates ranges or keeps the min/max pairs consistent. The document creates each
 * section with new(), so a fresh document has every section non-null and filled with defaults.
 * Default lists come from static factory methods, so each config instance gets its own list.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// Carries the outcome of one teahouse draw; RarityTier is a string here, while
/// ChamberTeahouseBuffEntry holds it as the ChamberBuffRarityTier enum.
/// </summary>
public sealed record ChamberBuffDrawnEvent(
    long AccountId,
    string BuffId,
    string BuffNameZh,
    string RarityTier,
    string StatKey,
    double StatDelta,
    long SilverSpent,
    DateTimeOffset ExpiresAtUtc) : IDomainEvent
{
    /// <summary>
    /// Stamped with the clock at construction; because it is init-only, a caller can set a
    /// different time in an object initializer.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>
/// Fields copy HeroTemplateId, HeroNameZh, StatScalingRatio and IsPermanentCollection from a
/// ChamberRescueContractDefinition and add per-run context: the remaining daily uses, GameplayId
/// and RunId.
/// </summary>
public sealed record RescueContractTriggeredEvent(
    long AccountId,
    string ContractInstanceId,
    string HeroTemplateId,
    string HeroNameZh,
    double StatScalingRatio,
    bool IsPermanentCollection,
    int RemainingUsesToday,
    string GameplayId,
    ulong RunId) : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed class ChamberMerchantNpcConfig
{
    public int SceneId { get; set; } = 1001;
    /// <summary>
    /// Holds its own default and does not change when SceneId changes, even though both defaults
    /// begin with 1001.
    /// </summary>
    public string NpcId { get; set; } = "1001_88";
    public string NpcNameZh { get; set; } = "长安商会大掌柜·沈万三";
}

public sealed class ChamberStartupLoanConfig
{
    /// <summary>
    /// By default the two tier principals add up exactly to TotalMaxPrincipalSilver: 80,000 +
    /// 120,000 = 200,000.
    /// </summary>
    public int Tier1UnlockLevel { get; set; } = 10;
    public long Tier1PrincipalSilver { get; set; } = 80_000L;

    public int Tier2UnlockLevel { get; set; } = 30;
    public long Tier2PrincipalSilver { get; set; } = 120_000L;

    public long TotalMaxPrincipalSilver { get; set; } = 200_000L;

    public double OfflineInterestRatePerMinute { get; set; } = 0.0;
    /// <summary>
    /// Worked numbers: 200,000 principal at 0.00005 per minute gives 10 silver per minute, so 300
    /// online minutes reach 3,000. Offline minutes accrue nothing at the default rate of 0.
    /// </summary>
    public double OnlineInterestRatePerMinute { get; set; } = 0.00005;

    /// <summary>
    /// Both daily caps agree by default, because 0.015 × 200,000 = 3,000. Over the life of the
    /// loan, MaxCumulativeInterestRatio 0.25 allows up to 50,000 on the full principal.
    /// </summary>
    public double DailyInterestCapRatio { get; set; } = 0.015;
    public long DailyInterestCapSilver { get; set; } = 3_000L;
    public double MaxCumulativeInterestRatio { get; set; } = 0.25;

    public int RepaymentUnlockLevel { get; set; } = 60;
    public string FinancialLiteracyFactKey { get; set; } = "buff.financial_literacy";
    public string ChamberTaxCutFactKey { get; set; } = "buff.chamber_tax_cut";
    /// <summary>
    /// The default 0.28 lies inside the MinTaxCutRatio to MaxTaxCutRatio band of 0.25 to 0.30.
    /// </summary>
    public double FinancialLiteracyTaxCutRatio { get; set; } = 0.28;
    public double MinTaxCutRatio { get; set; } = 0.25;
    public double MaxTaxCutRatio { get; set; } = 0.30;
}

public sealed class ChamberTeahouseBuffEntry
{
    /// <summary>
    /// Every default here matches the first entry of CreateDefaultBuffPool.
    /// </summary>
    public string BuffId { get; set; } = "tea_common_hp";
    public string NameZh { get; set; } = "龙井清心·气血充盈";
    public ChamberBuffRarityTier RarityTier { get; set; } = ChamberBuffRarityTier.Common;
    /// <summary>
    /// Duplicates ChamberTeahouseConfig.DurationHours; both default to 24 and nothing ties them
    /// together.
    /// </summary>
    public int DurationHours { get; set; } = 24;
    public string StatKey { get; set; } = "max_hp_pct";
    public double StatDelta { get; set; } = 0.03;
}

public sealed class ChamberTeahouseConfig
{
    public int MinLevel { get; set; } = 60;
    public long SilverCostPerCup { get; set; } = 15_000L;
    public int DurationHours { get; set; } = 24;

    /// <summary>
    /// The three tier weights add up to 1.0 by default (0.80 + 0.15 + 0.05), and nothing in this
    /// type normalises them if they are edited.
    /// </summary>
    public double CommonTierWeight { get; set; } = 0.80;
    public double RareTierWeight { get; set; } = 0.15;
    public double UltraRareTierWeight { get; set; } = 0.05;

    public List<ChamberTeahouseBuffEntry> BuffPool { get; set; } = CreateDefaultBuffPool();

    /// <summary>
    /// Each call returns a new list of six entries: three Common, two Rare and one UltraRare.
    /// </summary>
    public static List<ChamberTeahouseBuffEntry> CreateDefaultBuffPool() =>
    [
        new() { BuffId = "tea_common_hp", NameZh = "龙井清心·气血充盈", RarityTier = ChamberBuffRarityTier.Common, DurationHours = 24, StatKey = "max_hp_pct", StatDelta = 0.03 },
        new() { BuffId = "tea_common_spd", NameZh = "碧螺春风·身法轻捷", RarityTier = ChamberBuffRarityTier.Common, DurationHours = 24, StatKey = "speed_pct", StatDelta = 0.03 },
        new() { BuffId = "tea_common_def", NameZh = "普洱厚土·物防稳固", RarityTier = ChamberBuffRarityTier.Common, DurationHours = 24, StatKey = "phys_def_pct", StatDelta = 0.04 },
        new() { BuffId = "tea_rare_dmg", NameZh = "大红袍烈焰·物法双伤加成", RarityTier = ChamberBuffRarityTier.Rare, DurationHours = 24, StatKey = "all_damage_pct", StatDelta = 0.05 },
        new() { BuffId = "tea_rare_seal", NameZh = "铁观音凝神·暴击抗封精进", RarityTier = ChamberBuffRarityTier.Rare, DurationHours = 24, StatKey = "crit_and_resist_pct", StatDelta = 0.05 },
        new() { BuffId = "tea_ultra_dungeon_drop", NameZh = "极品仙毫·副本奇遇吉运加成", RarityTier = ChamberBuffRarityTier.UltraRare, DurationHours = 24, StatKey = "dungeon_drop_bonus_pct", StatDelta = 0.20 }
    ];
}

public sealed class ChamberRescueContractDefinition
{
    public string ContractDefId { get; set; } = "contract_silver_swordsman";
    public string HeroTemplateId { get; set; } = "hero_sixth_man_swordsman";
    public string HeroNameZh { get; set; } = "长安镇远剑侠（第6人豪杰）";
    public int MinLevel { get; set; } = 30;
    public string CurrencyKey { get; set; } = "silver";
    public long CostAmount { get; set; } = 180_000L;
    /// <summary>
    /// The default 0.92 lies inside the catalog's 0.90 to 0.95 band, as do all four default
    /// contracts (0.92, 0.93, 0.93 and 0.95).
    /// </summary>
    public double StatScalingRatio { get; set; } = 0.92;
    public bool IsPermanentCollection { get; set; } = false;
    public int DailyUsesCap { get; set; } = 1;
}

public sealed class ChamberRescueContractCatalogConfig
{
    public double DefaultStatScalingRatio { get; set; } = 0.92;
    public double MinStatScalingRatio { get; set; } = 0.90;
    public double MaxStatScalingRatio { get; set; } = 0.95;
    /// <summary>
    /// A ratio of current to maximum HP; at 0.200, a hero with 10,000 maximum HP is at the
    /// threshold when it has 2,000 HP.
    /// </summary>
    public double CriticalHpTriggerRatio { get; set; } = 0.200;

    /// <summary>
    /// Matches the MinLevel of 90 on the single permanent default contract.
    /// </summary>
    public int PermanentCollectionMinLevel { get; set; } = 90;
    public int PermanentCollectionDailyCooldownUses { get; set; } = 1;

    /// <summary>
    /// Three default contracts cost silver and are not permanent. The fourth costs 1,280 xianyu, is
    /// a permanent collection, and reuses the swordsman HeroTemplateId.
    /// </summary>
    public static List<ChamberRescueContractDefinition> CreateDefaultContracts() =>
    [
        new ChamberRescueContractDefinition { ContractDefId = "contract_silver_swordsman", HeroTemplateId = "hero_sixth_man_swordsman", HeroNameZh = "长安镇远剑侠（第6人豪杰）", MinLevel = 30, CurrencyKey = "silver", CostAmount = 180_000L, StatScalingRatio = 0.92, IsPermanentCollection = false, DailyUsesCap = 1 },
        new ChamberRescueContractDefinition { ContractDefId = "contract_silver_healer", HeroTemplateId = "hero_sixth_man_healer", HeroNameZh = "南海慈航神医（第6人豪杰）", MinLevel = 50, CurrencyKey = "silver", CostAmount = 200_000L, StatScalingRatio = 0.93, IsPermanentCollection = false, DailyUsesCap = 1 },
        new ChamberRescueContractDefinition { ContractDefId = "contract_silver_seal", HeroTemplateId = "hero_sixth_man_seal", HeroNameZh = "灵台乾坤道尊（第6人豪杰）", MinLevel = 65, CurrencyKey = "silver", CostAmount = 220_000L, StatScalingRatio = 0.93, IsPermanentCollection = false, DailyUsesCap = 1 },
        new ChamberRescueContractDefinition { ContractDefId = "contract_xianyu_perm_swordsman", HeroTemplateId = "hero_sixth_man_swordsman", HeroNameZh = "金契收藏·长安镇远剑侠", MinLevel = 90, CurrencyKey = "xianyu", CostAmount = 1280L, StatScalingRatio = 0.95, IsPermanentCollection = true, DailyUsesCap = 1 }
    ];

    public List<ChamberRescueContractDefinition> Contracts { get; set; } = CreateDefaultContracts();
}

public sealed class ChamberWipePenaltyConfig
{
    public int EnableWipePenaltyAboveLv { get; set; } = 30;
    public double ExpPenaltyRatio { get; set; } = 0.05;
    public double SilverPenaltyRatio { get; set; } = 0.10;

    /// <summary>
    /// The default 0.03 lies inside the MinDurabilityLossRatio to MaxDurabilityLossRatio band of
    /// 0.02 to 0.05.
    /// </summary>
    public double EquippedDurabilityLossRatio { get; set; } = 0.03;
    public double MinDurabilityLossRatio { get; set; } = 0.02;
    public double MaxDurabilityLossRatio { get; set; } = 0.05;
    public double EquippedDurabilityMaxCapLossRatio { get; set; } = 0.02;
    public bool NeverDestroyEquipmentOnWipe { get; set; } = true;
}

/// <summary>
/// Root object that groups the five chamber sections under a single DomainKey and SchemaVersion.
/// </summary>
public sealed class ChamberOfCommerceDocument
{
    public string SchemaVersion { get; set; } = "1.0.0";
    public string DomainKey { get; set; } = "chamber";

    public ChamberMerchantNpcConfig MerchantNpc { get; set; } = new();
    public ChamberStartupLoanConfig StartupLoan { get; set; } = new();
    public ChamberTeahouseConfig Teahouse { get; set; } = new();
    public ChamberRescueContractCatalogConfig RescueContracts { get; set; } = new();
    public ChamberWipePenaltyConfig WipePenalty { get; set; } = new();
}
