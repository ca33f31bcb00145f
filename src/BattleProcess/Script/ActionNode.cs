/*
 * Describes one battle action as a JSON-serializable tree node: an actor's action with its
 * targets, the effects before and after it, its strikes, and nested child actions, so a whole
 * sequence serializes as one nested document. Null optional fields are left out of the output.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

public sealed record ActionNode
{
    [JsonPropertyName("id")]
    public int Id { get; init; }

    [JsonPropertyName("actor")]
    public int Actor { get; init; }

    [JsonPropertyName("kind")]
    public required string Kind { get; set; }

    [JsonPropertyName("rule_skill_id")]
    public required string RuleSkillId { get; set; }

    [JsonPropertyName("presentation_id")]
    public string? PresentationId { get; set; } // 用于渲染的 ID

    [JsonPropertyName("wtl_is_last_hit")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? WtlIsLastHit { get; init; } // 用于特殊斩杀标识

    [JsonPropertyName("cause")]
    public ActionCause Cause { get; init; }

    [JsonPropertyName("reaction_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ReactionType { get; init; }

    [JsonPropertyName("targets")]
    public List<int> Targets { get; init; } = [];

    [JsonPropertyName("attackers")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<int>? Attackers { get; set; } = null;

    [JsonPropertyName("pre")]
    public List<EffectNode> Pre { get; init; } = [];

    [JsonPropertyName("strikes")]
    public List<StrikeNode> Strikes { get; init; } = [];

    [JsonPropertyName("post")]
    public List<EffectNode> Post { get; init; } = [];

    /// <summary>
    /// Recursive: each child is a full action node with its own strikes and children.
    /// </summary>
    [JsonPropertyName("children")]
    public List<ActionNode> Children { get; init; } = [];
}
