/*
 * Models one applied status as a serializable record. It holds a numeric status id, a per-instance
 * id, a kind, the remaining duration and its duration mode, the source skill and the applier, a
 * layer count, a free-form field bag and an exclusivity class. A shield status can also split its
 * value into parts, each tagged with the skill that contributed it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Status;

public class StatusEffect
{
    [JsonPropertyName("status_id")]
    public int StatusId { get; set; }

    [JsonPropertyName("instance_id")]
    public string InstanceId { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("kind")]
    public StatusEffectKind Kind { get; set; }

    [JsonPropertyName("remaining_duration")]
    public int RemainingDuration { get; set; }

    [JsonPropertyName("duration_mode")]
    public DurationMode DurationMode { get; set; }

    [JsonPropertyName("source_skill_id")]
    public int SourceSkillId { get; set; }

    [JsonPropertyName("applier_instance_id")]
    public string ApplierInstanceId { get; set; } = string.Empty;

    /// <summary>
    /// Starts at one, so a newly created status counts as a single layer.
    /// </summary>
    [JsonPropertyName("layer")]
    public int Layer { get; set; } = 1;

    /// <summary>
    /// With System.Text.Json the values come back from JSON as JsonElement instances, because the
    /// declared value type is object.
    /// </summary>
    [JsonPropertyName("fields")]
    public Dictionary<string, object> Fields { get; set; } = new();

    [JsonPropertyName("exclusive_class")]
    public StatusExclusiveClass ExclusiveClass { get; set; } = StatusExclusiveClass.None;

    /// <summary>護盾狀態的分批元素列表。
    /// 每個元素 = 一條來源 skill 貢獻的盾部分，帶 source skill ID。</summary>
    [JsonPropertyName("shield_parts")]
    public List<ShieldPart>? ShieldParts { get; set; }
}

/// <summary>護盾分批元素。
/// 一條護盾記錄 = 一次效果來源 → 帶來源 skill ID 與盾值。</summary>
public sealed class ShieldPart
{
    [JsonPropertyName("source_skill_id")]
    public int SourceSkillId { get; set; }

    [JsonPropertyName("value")]
    public long Value { get; set; }
}
