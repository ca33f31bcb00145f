/*
 * Immutable records that map an encounter definition from JSON. A lineup template holds its
 * ordered slots and a party-size scaling rule, and the battle rules record optionally nests a
 * continuous-wave config. Each property binds to a snake_case key through JsonPropertyName, and
 * the property initializers supply the value when a key is absent during System.Text.Json
 * deserialization. The records hold data only; what each value means is decided by the code that
 * reads them.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>遇敌阵容槽位定义。</summary>
public sealed record EncounterLineupSlotV2
{
    /// <summary>
    /// Defaults to 1 when the key is missing, so a slot written without an index still carries a
    /// value rather than zero.
    /// </summary>
    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; init; } = 1;

    [JsonPropertyName("role")]
    public SlotRole Role { get; init; } = SlotRole.Normal;

    [JsonPropertyName("unit_template_id")]
    public string UnitTemplateId { get; init; } = string.Empty;

    [JsonPropertyName("display_name_override")]
    public string DisplayNameOverride { get; init; } = string.Empty;

    [JsonPropertyName("candidate_pool")]
    public List<EncounterCandidateWeight> CandidatePool { get; init; } = new();

    /// <summary>
    /// Falls back to the Identity value instead of null, so readers can use the multipliers without
    /// a null check when the key is omitted.
    /// </summary>
    [JsonPropertyName("slot_multipliers")]
    public StatMultiplierVector SlotMultipliers { get; init; } = StatMultiplierVector.Identity;

    [JsonPropertyName("min_party_size")]
    public int MinPartySize { get; init; } = 1;
}

/// <summary>遇敌阵容模板（替代 EncounterTemplate）。</summary>
public sealed record EncounterLineupTemplateV2
{
    [JsonPropertyName("lineup_id")]
    public string LineupId { get; init; } = string.Empty;

    [JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;

    [JsonPropertyName("formation_name")]
    public string FormationName { get; init; } = "普通";

    /// <summary>
    /// Initialized with new(), so a template without this key still has a rule object with that
    /// type's own defaults.
    /// </summary>
    [JsonPropertyName("party_size_scaling")]
    public PartySizeScalingRule PartySizeScaling { get; init; } = new();

    /// <summary>
    /// Empty when the key is missing; nothing here rejects a lineup with no slots.
    /// </summary>
    [JsonPropertyName("slots")]
    public List<EncounterLineupSlotV2> Slots { get; init; } = new();
}

/// <summary>遇敌战斗规则。</summary>
public sealed record EncounterBattleRulesV2
{
    [JsonPropertyName("allow_flee")]
    public bool AllowFlee { get; init; } = true;

    [JsonPropertyName("allow_catch")]
    public bool AllowCatch { get; init; } = false;

    /// <summary>
    /// Defaults to 150 turns when the key is absent.
    /// </summary>
    [JsonPropertyName("max_turns")]
    public int MaxTurns { get; init; } = 150;

    [JsonPropertyName("is_story_scripted_battle")]
    public bool IsStoryScriptedBattle { get; init; } = false;

    /// <summary>
    /// 历史章节战是否允许「主角附近突然传来声响」救援第四人。
    /// 用于 video_archive_* 等路线专属战：默认 false（保持随机野战/训练室等严格三人限制）。
    /// </summary>
    [JsonPropertyName("allow_chamber_rescue")]
    public bool AllowChamberRescue { get; init; } = false;

    /// <summary>救援加入者的怪物 template_id（指向 monster_catalog.csv）。空字符串视为不注入。</summary>
    [JsonPropertyName("rescue_npc_template_id")]
    public string RescueNpcTemplateId { get; init; } = string.Empty;

    /// <summary>救援声响在第几回合（默认 3）后才允许触发。</summary>
    [JsonPropertyName("rescue_trigger_round")]
    public int RescueTriggerRound { get; init; } = 3;

    /// <summary>
    /// 是否赋予野生掉落（与 AllowCatch 独立）。
    /// 历史章节战为 true；其它战斗保持 false。
    /// </summary>
    [JsonPropertyName("grant_wild_drops")]
    public bool GrantWildDrops { get; init; } = false;

    [JsonPropertyName("affix_tags")]
    public List<string> AffixTags { get; init; } = new();

    [JsonPropertyName("mechanism_affixes")]
    public List<MechanismAffixConfig> MechanismAffixes { get; init; } = new();

    /// <summary>
    /// Unlike the other nested members this has no default instance, so an omitted key leaves it
    /// null and consumers must check before use.
    /// </summary>
    [JsonPropertyName("wave_rush")]
    public ContinuousWaveConfigV2? WaveRush { get; init; }
}

/// <summary>连续波战配置（替代 flag.boss_wave_chambered 过渡态）。</summary>
public sealed record ContinuousWaveConfigV2
{
    [JsonPropertyName("max_waves")]
    public int MaxWaves { get; init; } = 5;

    [JsonPropertyName("max_total_rounds")]
    public int MaxTotalRounds { get; init; } = 30;

    /// <summary>
    /// Stored as a fraction and defaults to 0.1 when absent.
    /// </summary>
    [JsonPropertyName("wave_heal_ratio")]
    public double WaveHealRatio { get; init; } = 0.1;

    [JsonPropertyName("safe_wipe_settle")]
    public bool SafeWipeSettle { get; init; } = true;

    [JsonPropertyName("escalation_per_wave")]
    public double EscalationPerWave { get; init; } = 0.15;

    /// <summary>
    /// Empty when the key is missing; the list is kept as given, with no check for length or
    /// duplicate ids.
    /// </summary>
    [JsonPropertyName("wave_encounter_ids")]
    public List<string> WaveEncounterIds { get; init; } = new();
}
