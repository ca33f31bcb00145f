/*
 * Holds the active benchmark profile bundle (tiers, lineups, party slots and level gem caps) for a
 * versioned config domain and answers queries about it. Reads of the active bundle take _sync, and
 * the party snapshot methods copy the bundle through CloneBundle under the lock, then compute
 * outside it. Tier and lineup keys first pass through the static normalizers, which map short
 * aliases such as "80" or "L2" to canonical keys before a case-insensitive lookup. GetKnobs
 * exposes tunable per-tier values, falling back to literal defaults when a tier is absent.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark;

// =========================================================
// BenchmarkProfilesConfigDomain — 基准档位 / 阵容配置域（IVersionedConfigDomain）
// =========================================================
public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
{
    public const string DomainKeyConst = "benchmark_profiles";
    public const string DefaultLineupKey = "L01_balanced_5sect";

    public const double GemCoefSun = 8d;
    public const double GemCoefMoon = 12d;
    public const double GemCoefRay = 40d;
    public const double GemCoefMystery = 20d;
    public const double GemCoefBlack = 8d;
    public const double GemCoefAgate = 25d;
    public const double GemCoefSheli = 6d;
    public const double GemCoefJade = 12d;

    /// <summary>
    /// Guards every read of _activeBundle and the write of _history in the constructor.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// Keyed by bundle version and compared case-insensitively, so versions that differ only in
    /// letter case share one entry.
    /// </summary>
    private readonly Dictionary<string, BenchmarkProfilesBundle> _history = new(StringComparer.OrdinalIgnoreCase);
    private readonly string? _customDataRoot;
    /// <summary>
    /// Static, so the pet skill catalog cache is shared by all instances rather than held per
    /// domain.
    /// </summary>
    private static PetSkillCatalogCache? _petCatalogCache;
    private BenchmarkProfilesBundle _activeBundle;

    public BenchmarkProfilesConfigDomain(string? customDataRoot = null, BenchmarkProfilesBundle? initialBundle = null)
    {
        _customDataRoot = customDataRoot;
        EnsurePetCatalogLoaded(customDataRoot);
        // An explicit initialBundle wins. Otherwise LoadInitialBundle receives the same
        // customDataRoot, which may be null.
        _activeBundle = initialBundle ?? LoadInitialBundle(customDataRoot);
        // A blank or whitespace version is replaced with "4.1.0" through a with-expression, so the
        // history entry below never gets an empty key.
        if (string.IsNullOrWhiteSpace(_activeBundle.Version))
            _activeBundle = _activeBundle with { Version = "4.1.0" };
        // The history stores the result of CloneBundle, not the active bundle reference itself.
        _history[_activeBundle.Version] = CloneBundle(_activeBundle);
    }

    public static BenchmarkProfilesConfigDomain Default => LazyDefault.Value;
    public string DomainKey => DomainKeyConst;
    public string CurrentVersion { get { lock (_sync) return _activeBundle.Version; } }

    public BenchmarkProfilesBundle GetActiveBundleSnapshot()
    {
        lock (_sync) return CloneBundle(_activeBundle);
    }

    public IReadOnlyList<int> GetSupportedLevels()
    {
        // A new sorted array is built on each call, so the bundle's own list order is never
        // changed.
        lock (_sync) return _activeBundle.SupportedLevels.OrderBy(x => x).ToArray();
    }

    public IReadOnlyList<BenchmarkTierSpec> GetAllTierSpecs()
    {
        // Sorted by ascending Score, the same order that ComputeAllTiersForLevel walks.
        lock (_sync) return _activeBundle.Tiers.OrderBy(t => t.Score).ToArray();
    }

    public BenchmarkTierSpec? GetTierSpec(string tierKey)
    {
        // Normalized before taking the lock. For example, "Master" becomes "90_master" and then
        // matches the tier key case-insensitively.
        var normalized = NormalizeTierKey(tierKey);
        lock (_sync) return _activeBundle.Tiers.FirstOrDefault(t => string.Equals(t.TierKey, normalized, StringComparison.OrdinalIgnoreCase));
    }

    public IReadOnlyList<BenchmarkLineupSpec> GetAllLineupSpecs()
    {
        lock (_sync)
        {
            // When the bundle defines no lineups, the result is a single spec built from
            // PartySlots instead of an empty array.
            if (_activeBundle.Lineups.Count > 0)
                return _activeBundle.Lineups.ToArray();
            return new[] { BuildFallbackL01FromSlots(_activeBundle.PartySlots) };
        }
    }

    public BenchmarkLineupSpec? GetLineupSpec(string lineupKey)
    {
        var normalized = NormalizeLineupKey(lineupKey);
        lock (_sync)
        {
            var spec = _activeBundle.Lineups.FirstOrDefault(l => string.Equals(l.LineupKey, normalized, StringComparison.OrdinalIgnoreCase));
            if (spec != null)
                return spec;
            // NormalizeLineupKey turns unrecognized input into DefaultLineupKey, so a key such as
            // "zz" resolves to the L01 spec, either configured or built from slots. Null comes
            // back only when a recognized non-default key is not in the bundle.
            if (normalized == DefaultLineupKey)
                return BuildFallbackL01FromSlots(_activeBundle.PartySlots);
            return null;
        }
    }

    public static string NormalizeTierKey(string? rawTierKey)
    {
        // Null, empty or whitespace input defaults to the 80 tier.
        if (string.IsNullOrWhiteSpace(rawTierKey)) return "80_graduated";
        // Matching uses the trimmed lowercase text, so " Skilled " becomes "60_skilled". Unmatched
        // input comes back trimmed but in its original casing, which is why GetTierSpec compares
        // case-insensitively.
        return rawTierKey.Trim().ToLowerInvariant() switch
        {
            "15" or "15_unqualified" or "unqualified" => "15_unqualified",
            "30" or "30_novice" or "novice" => "30_novice",
            "50" or "50_starter" or "starter" => "50_starter",
            "60" or "60_skilled" or "skilled" => "60_skilled",
            "70" or "70_advanced" or "advanced" => "70_advanced",
            "80" or "80_graduated" or "graduated" => "80_graduated",
            "86" or "86_cherished" or "cherished" => "86_cherished",
            "90" or "90_master" or "master" => "90_master",
            "95" or "95_endgame" or "endgame" => "95_endgame",
            "99" or "99_ceiling" or "ceiling" => "99_ceiling",
            _ => rawTierKey.Trim()
        };
    }

    public static string NormalizeLineupKey(string? rawLineupKey)
    {
        // Missing input falls back to the L01 lineup rather than failing.
        if (string.IsNullOrWhiteSpace(rawLineupKey))
            return DefaultLineupKey;
        // Canonical results keep the capital L. Unmatched input is checked case-insensitively
        // against AllLineupKeys and otherwise becomes DefaultLineupKey, so arbitrary text is never
        // returned.
        return rawLineupKey.Trim().ToLowerInvariant() switch
        {
            "l01" or "l1" or "1" or "l01_balanced_5sect" => DefaultLineupKey,
            "l02" or "l2" or "2" or "l02_speed_aoe_farm" => "L02_speed_aoe_farm",
            "l03" or "l3" or "3" or "l03_point_kill_boss" => "L03_point_kill_boss",
            "l04" or "l4" or "4" or "l04_triple_phys_blitz" => "L04_triple_phys_blitz",
            "l05" or "l5" or "5" or "l05_triple_mage_surge" => "L05_triple_mage_surge",
            "l06" or "l6" or "6" or "l06_dual_seal_control" => "L06_dual_seal_control",
            "l07" or "l7" or "7" or "l07_fortress_sustain" => "L07_fortress_sustain",
            "l08" or "l8" or "8" or "l08_blood_drain_percent" => "L08_blood_drain_percent",
            "l09" or "l9" or "9" or "l09_counter_turtle" => "L09_counter_turtle",
            "l10" or "10" or "l10_thunder_stunt_relay" => "L10_thunder_stunt_relay",
            _ => AllLineupKeys.FirstOrDefault(x => string.Equals(x, rawLineupKey.Trim(), StringComparison.OrdinalIgnoreCase)) ?? DefaultLineupKey,
        };
    }

    /// <summary>
    /// 按等级取当前配置包中的基础宝石锻数上限。
    /// </summary>
    public int GetGemCapForLevel(int level)
    {
        // The level is passed through unclamped, unlike GetEffectiveGemCapForLevel, which clamps
        // it to 1..200 first.
        lock (_sync) return ResolveGemCapLocked(_activeBundle, level);
    }

    /// <summary>
    /// 基础上限 cap 与档位带来的锻数取较大值：
    /// 「无等级限制」档取输出宝石目标锻数（未设置时为 18）；其他档取装备档位/10，精致特效且档位 ≥40 时再 +1。
    /// </summary>
    public int GetEffectiveGemCapForLevel(int level, string tierKey)
    {
        var normalized = NormalizeTierKey(tierKey);
        lock (_sync)
        {
            // Out-of-range levels are clamped: 0 becomes 1 and 250 becomes 200, both for the base
            // cap and for the bracket lookup.
            var lv = Math.Clamp(level, 1, 200);
            var baseCap = ResolveGemCapLocked(_activeBundle, lv);
            var tier = FindTier(_activeBundle, normalized);
            // An unknown tier key falls back to the plain level cap.
            if (tier == null) return baseCap;
            if (tier.HasNoLevelLimitEffect)
                return Math.Max(baseCap, tier.OutputGemTargetGrade > 0 ? tier.OutputGemTargetGrade : 18);
            var bracket = ResolveEquipBracketForTier(lv, tier);
            // Integer division drops the remainder. Bracket 60 with the effect gives 6 + 1 = 7,
            // while bracket 35 gives 3 with no bonus because 35 < 40.
            var jingzhibonus = tier.HasJingZhiEffect && bracket >= 40 ? 1 : 0;
            return Math.Max(baseCap, (bracket / 10) + jingzhibonus);
        }
    }

    public BenchmarkPartySnapshot ComputeBenchmarkPartySnapshot(int level, string tierKey, string? lineupKey = null)
    {
        BenchmarkProfilesBundle bundle;
        // Only the copy is taken under the lock, so the computation does not hold _sync.
        lock (_sync) bundle = CloneBundle(_activeBundle);
        return ComputePartySnapshotCore(bundle, level, tierKey, lineupKey);
    }

    public IReadOnlyList<BenchmarkPartySnapshot> ComputeAllTiersForLevel(int level, string? lineupKey = null)
    {
        BenchmarkProfilesBundle bundle;
        lock (_sync) bundle = CloneBundle(_activeBundle);
        // One copy serves every tier, so all snapshots in the list see the same bundle even if it
        // changes meanwhile. Results come back in ascending Score order.
        var tiers = bundle.Tiers.OrderBy(t => t.Score).ToList();
        var list = new List<BenchmarkPartySnapshot>(tiers.Count);
        foreach (var tier in tiers)
            list.Add(ComputePartySnapshotCore(bundle, level, tier.TierKey, lineupKey));
        return list;
    }

    public IReadOnlyList<KnobDescriptor> GetKnobs()
    {
        BenchmarkProfilesBundle bundle;
        // Only the reference is read under the lock. No copy is made, and the tier lookups below
        // run outside _sync.
        lock (_sync) bundle = _activeBundle;
        var tier50 = FindTier(bundle, "50_starter");
        var tier70 = FindTier(bundle, "70_advanced");
        var tier80 = FindTier(bundle, "80_graduated");
        var tier95 = FindTier(bundle, "95_endgame");
        // Each descriptor's current value comes from the tier when it exists, otherwise from the
        // literal after ??. Tiers 50, 70 and 80 each get five knobs; tier 95 gets four and has no
        // gem knob. tier_95_cultivation_ratio is the only entry with true in its boolean argument
        // and an extra trailing note.
        return new KnobDescriptor[]
        {
            new("tier_50_equip_quality_mult", "50分档·装备品质倍率", "单机入门档普通打造国标下限白字调整倍率（默认 1.00 = 同级国标下限）。", KnobValueType.Float, tier50?.EquipQualityMult ?? 1.00, 0.70, 1.14, false, "50分·单机入门档", "倍"),
            new("tier_50_gem_ratio", "50分档·输出宝石比例", "单机入门档输出宝石锻数占基础上限的比例（默认 67%，69级=4锻输出/2锻防具）。", KnobValueType.Percent, tier50?.GemRatio ?? 0.67, 0.20, 0.85, false, "50分·单机入门档", "比例"),
            new("tier_50_cultivation_ratio", "50分档·双抗攻法修炼达标率", "单机入门档人物与宠物修炼占当前等级修炼上限的比例（默认 45%，69级=4修）。", KnobValueType.Percent, tier50?.CultivationRatio ?? 0.45, 0.0, 0.75, false, "50分·单机入门档", "比例"),
            new("tier_50_skill_level_delta", "50分档·师门技能等级偏移", "单机入门档师门主/被动技能相对人物等级的加减偏移（默认 0）。", KnobValueType.Int, tier50?.SkillLevelDelta ?? 0, -10.0, 3.0, false, "50分·单机入门档", "级"),
            new("tier_50_pet_equip_mult", "50分档·召唤兽装备倍率", "单机入门档 6 红高资常规宠三件套装备属性倍率（默认 0.90）。", KnobValueType.Float, tier50?.PetEquipMult ?? 0.90, 0.40, 1.05, false, "50分·单机入门档", "倍"),

            new("tier_70_equip_quality_mult", "70分档·装备品质倍率", "单机进阶档强化打造满伤白字+微绿字相对基准的调整倍率（默认 1.15）。", KnobValueType.Float, tier70?.EquipQualityMult ?? 1.15, 1.02, 1.26, false, "70分·单机进阶档", "倍"),
            new("tier_70_gem_offset_from_cap", "70分档·宝石距满锻差值", "单机进阶档全身宝石锻数 = 基础满锻 - 该差值（默认 1 锻，69级=5锻）。", KnobValueType.Int, tier70?.GemOffsetFromCap ?? 1, 1.0, 4.0, false, "70分·单机进阶档", "锻"),
            new("tier_70_cultivation_ratio", "70分档·修炼达标率", "单机进阶档人物与宠物修炼占满修上限的比例（默认 78%，69级=7修）。", KnobValueType.Percent, tier70?.CultivationRatio ?? 0.78, 0.50, 0.95, false, "70分·单机进阶档", "比例"),
            new("tier_70_skill_level_delta", "70分档·师门技能等级偏移", "单机进阶档师门技能相对人物等级的加成（默认 +3 级）。", KnobValueType.Int, tier70?.SkillLevelDelta ?? 3, 0.0, 6.0, false, "70分·单机进阶档", "级"),
            new("tier_70_pet_equip_mult", "70分档·召唤兽装备倍率", "单机进阶档 8 红进阶宠三件套装备属性倍率（默认 1.08）。", KnobValueType.Float, tier70?.PetEquipMult ?? 1.08, 0.85, 1.22, false, "70分·单机进阶档", "倍"),

            new("tier_80_equip_quality_mult", "80分档·装备品质倍率", "单机准毕业档强化满伤+小双加相对基准的调整倍率（默认 1.26）。", KnobValueType.Float, tier80?.EquipQualityMult ?? 1.26, 1.17, 1.34, false, "80分·单机准毕业档", "倍"),
            new("tier_80_gem_offset_from_cap", "80分档·宝石距满锻差值", "单机准毕业档宝石锻数 = 基础满锻 - 该差值（默认 0 即全身满锻，69级=6锻）。", KnobValueType.Int, tier80?.GemOffsetFromCap ?? 0, 0.0, 4.0, false, "80分·单机准毕业档", "锻"),
            new("tier_80_cultivation_ratio", "80分档·修炼达标率", "单机准毕业档修炼占比参考（实算按 max(cap-1, 70%线)，69级=8修）。", KnobValueType.Percent, tier80?.CultivationRatio ?? 0.90, 0.70, 1.0, false, "80分·单机准毕业档", "比例"),
            new("tier_80_skill_level_delta", "80分档·师门技能等级偏移", "单机准毕业档师门技能相对人物等级的加成（默认 +5 级）。", KnobValueType.Int, tier80?.SkillLevelDelta ?? 5, 2.0, 10.0, false, "80分·单机准毕业档", "级"),
            new("tier_80_pet_equip_mult", "80分档·召唤兽装备倍率", "单机准毕业档 12 红普通神兽三件套装备倍率（默认 1.25）。", KnobValueType.Float, tier80?.PetEquipMult ?? 1.25, 1.05, 1.45, false, "80分·单机准毕业档", "倍"),

            new("tier_95_equip_quality_mult", "95分档·装备品质倍率", "单机极限大成档越阶简易精致+极限双加+5%特效倍率（默认 1.45）。", KnobValueType.Float, tier95?.EquipQualityMult ?? 1.45, 1.30, 1.85, false, "95分·单机极限大成档", "倍"),
            new("tier_95_cultivation_ratio", "95分档·修炼达标率", "单机极限大成档人物与宠物修炼占满修上限的比例（固定 1.00 满修满底子）。", KnobValueType.Percent, tier95?.CultivationRatio ?? 1.00, 0.90, 1.00, true, "95分·单机极限大成档", "比例", "极限大成基准线必须满修（SPEC-GP-001 v2.4 §7.1）。"),
            new("tier_95_skill_level_delta", "95分档·师门技能等级偏移", "单机极限大成档师门技能相对人物等级的加成（默认 +10 级）。", KnobValueType.Int, tier95?.SkillLevelDelta ?? 10, 6.0, 15.0, false, "95分·单机极限大成档", "级"),
            new("tier_95_pet_equip_mult", "95分档·召唤兽装备倍率", "单机极限大成档 16 红限定神兽三件套装备倍率（默认 1.48）。", KnobValueType.Float, tier95?.PetEquipMult ?? 1.48, 1.25, 1.90, false, "95分·单机极限大成档", "倍")
        };
    }
}
