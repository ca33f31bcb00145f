/*
 * Configuration holders with defaults for forging, five-ring refinement costs, dual-channel
 * decomposition and the peak snapshot guard. A root document gathers them under a schema version
 * and the market_sinks domain key. Alongside them sits an immutable result record for forge
 * validation and cost. These types hold data only, and no rule is computed in them.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public sealed class ForgeRulesConfig
    {
        public int BookItemTemplateId { get; set; } = 14001;
        public int IronItemTemplateId { get; set; } = 14002;
        public int LingShiBookTemplateId { get; set; } = 14003;
        public int YuanLingStoneTemplateId { get; set; } = 14004;
        public int JingpoCatalystTemplateId { get; set; } = 14030;
        /// <summary>
        /// The two-in-one defaults span levels 50 to 90 with a step of 10. The enhanced catalyst
        /// range, 110 to 150, sits above that span without overlapping it.
        /// </summary>
        public int TwoInOneMinLevel { get; set; } = 50;
        public int TwoInOneMaxLevel { get; set; } = 90;
        public int TwoInOneStepLevel { get; set; } = 10;
        public int EnhancedCatalystMinLevel { get; set; } = 110;
        public int EnhancedCatalystMaxLevel { get; set; } = 150;

        public int SilverCostPerLevelCoeff { get; set; } = 500;

        public int StaminaCostPerTenLevels { get; set; } = 10;
    }

    public sealed class FiveRingRefinementConfig
    {
        public long WhiteReforgeSilverBase { get; set; } = 150_000L;
        public long SmeltSilverBase { get; set; } = 100_000L;
        public long SuitDianhuaSilverBase { get; set; } = 500_000L;
        public long LingShiSingleLockSilverBase { get; set; } = 250_000L;
        public int LingShiSingleLockDustCost { get; set; } = 5;
        /// <summary>
        /// Each instance gets its own mutable list of eighteen suit names, so editing one config's
        /// list does not change another's.
        /// </summary>
        public List<string> EighteenCoreSuits { get; set; } = new()
        {
            "变身术之狂豹", "变身术之猫灵", "变身术之修罗傀儡鬼", "变身术之噬天虎",
            "变身术之夜罗刹", "变身术之曼珠沙华", "变身术之混沌兽", "变身术之长眉灵猴",
            "变身术之炎魔神", "变身术之灵鹤", "变身术之葫芦宝贝", "变身术之幽灵",
            "附加状态·碎星诀", "附加状态·定心术", "附加状态·逆鳞", "附加状态·普渡众生",
            "附加状态·杀气诀", "追加法术·横扫千军"
        };
    }

    public sealed class DualChannelDecomposeConfig
    {
        public int SpiritCrystalTemplateId { get; set; } = 22001;
        public int StarDustTemplateId { get; set; } = 22002;
        public int ForgeEssenceTemplateId { get; set; } = 22003;
        public int LingShiScrollFragmentTemplateId { get; set; } = 22004;
        public int EssenceCombineThreshold { get; set; } = 10;

        public int BaseCrystalPerTwentyLevels { get; set; } = 2;
        public int GuaranteedEssencePerDecompose { get; set; } = 1;
    }

    public sealed class PeakSnapshotGuardConfig
    {
        public int DefaultIntervalX { get; set; } = 10;
        /// <summary>
        /// Six system keys are supported by default. Each instance owns its list.
        /// </summary>
        public List<string> SupportedSystems { get; set; } = new()
        {
            "WhiteStatReforge",
            "SmeltRefinement",
            "SpiritArtifactAwaken",
            "LingShiSingleLockQuench",
            "MeridianAcupointPulse",
            "MountTaming"
        };
    }

    public sealed class ForgeAndDecomposeDocument
    {
        public string SchemaVersion { get; set; } = "1.0.0";
        public string DomainKey { get; set; } = "market_sinks";
        public PeakSnapshotGuardConfig PeakSnapshotGuard { get; set; } = new();
        public ForgeRulesConfig ForgeRules { get; set; } = new();
        public FiveRingRefinementConfig FiveRingRefinement { get; set; } = new();
        public DualChannelDecomposeConfig DualChannelDecompose { get; set; } = new();
    }

    /// <summary>
    /// A positional record with value equality. ErrorCode and ErrorMessage default to null, so a
    /// successful result can leave them out, and IsValid tells callers which case they have.
    /// </summary>
    public sealed record ForgeValidationAndCostResult(
        bool IsValid,
        int EquipLevel,
        string SlotType,
        bool IsEnhancedForge,
        bool RequiresJingpoCatalyst,
        int RequiredJingpoCatalystCount,
        int JingpoCatalystTemplateId,
        long SilverCost,
        int StaminaCost,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
