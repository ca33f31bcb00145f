using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Protocol;

/// <summary>
/// One chained extra action held by ChainQueue: who acts on whom, how it merges with queued
/// actions of the same (source, target) pair, and the damage it carries.
/// </summary>
public sealed class ActionContext
{
    [JsonPropertyName("source_unit_id")] public string SourceUnitId { get; set; } = string.Empty;
    [JsonPropertyName("target_unit_id")] public string TargetUnitId { get; set; } = string.Empty;
    [JsonPropertyName("is_extra_action")] public bool IsExtraAction { get; set; }
    [JsonPropertyName("queue_mode")] public ChainQueueMode QueueMode { get; set; }
    [JsonPropertyName("damage")] public long Damage { get; set; }
}
