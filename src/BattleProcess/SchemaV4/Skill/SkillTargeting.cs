/*
 * Holds how a skill picks its targets, read from JSON. When keys are missing, the defaults give
 * one living primary target, "speed_desc" selection and a hit rate of "100".
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public class SkillTargeting
{
    [JsonPropertyName("scope")]
    public string Scope { get; set; } = "primary_target";

    [JsonPropertyName("count_formula")]
    public string? CountFormula { get; set; }

    [JsonPropertyName("buff_status_name")]
    public string? BuffStatusName { get; set; }

    /// <summary>
    /// Computed from Scope and excluded from JSON. It is true only for "all_enemies" and
    /// "all_allies" under a case-sensitive comparison, so the default "primary_target" gives false.
    /// </summary>
    [JsonIgnore]
    public bool IsFullTarget => Scope == "all_enemies" || Scope == "all_allies";

    [JsonPropertyName("max_targets")]
    public int MaxTargets { get; set; } = 1;

    [JsonPropertyName("repeat_primary")]
    public bool RepeatPrimary { get; set; } = false;

    [JsonPropertyName("repeat_fill")]
    public bool RepeatFill { get; set; } = false;

    [JsonPropertyName("selection")]
    public string Selection { get; set; } = "speed_desc";

    [JsonPropertyName("filter")]
    public string Filter { get; set; } = "alive";

    /// <summary>
    /// A string, not a number, defaulting to "100".
    /// </summary>
    [JsonPropertyName("hit_rate")]
    public string HitRate { get; set; } = "100";

    [JsonPropertyName("append_caster_not_counted")]
    public bool AppendCasterNotCounted { get; set; } = false;

    [JsonPropertyName("side")]
    public string Side { get; set; } = string.Empty;
}
