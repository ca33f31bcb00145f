/*
 * Serializes one cause link of an action script: a node id, an optional strike index and a
 * required kind, under snake_case JSON keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>
/// 攻击规则树扫描结果 · 触发因果关联 (沿端游 action_script/1 JSON schema)
/// </summary>
public sealed record ActionCause
{
    [JsonPropertyName("node_id")]
    public int NodeId { get; init; }

    [JsonPropertyName("strike_index")]
    public int? StrikeIndex { get; init; }

    [JsonPropertyName("kind")]
    public required string Kind { get; init; }
}
