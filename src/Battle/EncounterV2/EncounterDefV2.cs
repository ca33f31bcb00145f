using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// EncounterGraph v2 遇敌单元定义。
///
/// 行为参数直接内嵌为 battle_rules。
///
/// 字段命名沿用 graph v2（snake_case JSON 映射）。
/// </summary>
public sealed record EncounterDefV2
{
    /// <summary>encounter 稳定 id。</summary>
    [JsonPropertyName("encounter_id")]
    public string EncounterId { get; init; } = string.Empty;

    /// <summary>玩家可读展示名。</summary>
    [JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;

    /// <summary>
    /// 玩法大类，默认 "日常"。
    /// </summary>
    [JsonPropertyName("category")]
    public string Category { get; init; } = "日常";

    /// <summary>对应怪物池 lineup_id。</summary>
    [JsonPropertyName("lineup_id")]
    public string LineupId { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to TeamAvg when the JSON omits scaling_mode, so FixedLevel is ignored unless FixedMap
    /// is given explicitly.
    /// </summary>
    [JsonPropertyName("scaling_mode")]
    public EncounterLevelScalingMode ScalingMode { get; init; } =
        EncounterLevelScalingMode.TeamAvg;

    /// <summary>ScalingMode=FixedMap 时使用。</summary>
    [JsonPropertyName("fixed_level")]
    public int FixedLevel { get; init; } = 69;

    /// <summary>
    /// Lower bound of the level range, 1 by default; nothing here checks it against MaxLevel or
    /// FixedLevel.
    /// </summary>
    [JsonPropertyName("min_level")]
    public int MinLevel { get; init; } = 1;

    /// <summary>
    /// Upper bound of the level range, 175 by default, so the default FixedLevel of 69 falls inside
    /// the default range.
    /// </summary>
    [JsonPropertyName("max_level")]
    public int MaxLevel { get; init; } = 175;

    /// <summary>
    /// Stays 1.0 when the key is absent, so missing data leaves difficulty unscaled.
    /// </summary>
    [JsonPropertyName("difficulty_multiplier")]
    public double DifficultyMultiplier { get; init; } = 1.0;

    /// <summary>
    /// 在线 run 路径的搜题预算每步增量系数。
    /// </summary>
    [JsonPropertyName("ring_progress_bonus_per_step")]
    public double RingProgressBonusPerStep { get; init; } = 0.0;

    /// <summary>
    /// 战斗规则。
    /// </summary>
    [JsonPropertyName("battle_rules")]
    public EncounterBattleRulesV2 BattleRules { get; init; } = new();

    /// <summary>来源标记：如 "winter-training-custom"。</summary>
    [JsonPropertyName("source_tag")]
    public string SourceTag { get; init; } = string.Empty;
}
