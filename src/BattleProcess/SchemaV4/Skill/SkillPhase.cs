/*
 * Describes one named phase of a skill as read from JSON: effect step lists for entering and
 * leaving, an optional guard, an optional exit condition, and a flag for recording splash results.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public class SkillPhase
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("on_enter")]
    public List<EffectStep> OnEnter { get; set; } = new();

    [JsonPropertyName("on_exit")]
    public List<EffectStep> OnExit { get; set; } = new();

    [JsonPropertyName("guard")]
    public string? Guard { get; set; }

    /// <summary>
    /// Left out of output while false.
    /// </summary>
    [JsonPropertyName("record_splash_result")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool RecordSplashResult { get; set; }

    [JsonPropertyName("exit_when")]
    public PhaseExitCondition? ExitWhen { get; set; }

    /// <summary>
    /// Mapping the "_comment" key keeps it on read and write, where it would otherwise be dropped
    /// as an unknown key.
    /// </summary>
    [JsonPropertyName("_comment")]
    public string? Comment { get; set; }
}
