/*
 * Defines the battle protocol's wire types and ChainQueue, which collects extra actions chained
 * during a turn. ChainQueue stores contexts on a stack, so Dequeue and Peek return the most
 * recently added one. According to its QueueMode, Enqueue may merge an incoming context into a
 * matching entry or replace that entry. The other classes are JSON payloads: step sections and
 * visual entries keep unmapped keys through extension data, and ChainQueueModeJsonConverter maps
 * the mode enum to snake_case strings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Protocol;

public class ChainQueue
{
    private readonly Stack<ActionContext> _stack = new();
    /// <summary>
    /// Enqueue drops any context once this many are held, without error and before any merge check,
    /// so even a context that would merge into an existing entry is discarded.
    /// </summary>
    public const int MAX_QUEUE_SIZE = 50;

    public int Count => _stack.Count;
    public bool IsEmpty => _stack.Count == 0;

    public void Enqueue(ActionContext ctx)
    {
        if (_stack.Count >= MAX_QUEUE_SIZE) return;
        // Every accepted context is marked extra, including one that is then merged away and never
        // stored.
        ctx.IsExtraAction = true;

        // The merge and replace modes match on the same source and target unit ids; with no match,
        // each mode simply pushes.
        switch (ctx.QueueMode)
        {
            case ChainQueueMode.MergeSameTarget:
                MergeSameTarget(ctx);
                break;
            case ChainQueueMode.MergeSameTargetRecursive:
                MergeRecursive(ctx);
                break;
            case ChainQueueMode.ReplaceExisting:
                ReplaceExisting(ctx);
                break;
            default:
                _stack.Push(ctx);
                break;
        }
    }

    /// <summary>
    /// Both follow stack order (last pushed comes out first) and throw InvalidOperationException on
    /// an empty queue, so check IsEmpty first.
    /// </summary>
    public ActionContext Dequeue() => _stack.Pop();
    public ActionContext Peek() => _stack.Peek();
    /// <summary>
    /// The array lists entries top first, the order in which Dequeue would return them.
    /// </summary>
    public IReadOnlyCollection<ActionContext> Snapshot() => _stack.ToArray();

    private void MergeSameTarget(ActionContext incoming)
    {
        // Stack enumeration runs from the top, so the most recently pushed match receives the
        // added damage; the incoming context itself is not stored.
        var existing = FindSameActorTarget(incoming);
        if (existing != null)
            existing.Damage += incoming.Damage;
        else
            _stack.Push(incoming);
    }

    /// <summary>
    /// Like MergeSameTarget, but adds 1.5 times the incoming damage, truncated to long: incoming
    /// 100 adds 150 and incoming 5 adds 7.
    /// </summary>
    private void MergeRecursive(ActionContext incoming)
    {
        var existing = FindSameActorTarget(incoming);
        if (existing != null)
            existing.Damage += (long)(incoming.Damage * 1.5);
        else
            _stack.Push(incoming);
    }

    private void ReplaceExisting(ActionContext incoming)
    {
        var old = _stack.FirstOrDefault(c =>
            c.SourceUnitId == incoming.SourceUnitId && c.TargetUnitId == incoming.TargetUnitId);
        if (old != null)
        {
            // Rebuild stack in the same order, swapping matching entries for the new one
            var list = _stack.ToList();
            _stack.Clear();
            // ToList yields entries top first, so walking the list backwards pushes the bottom
            // entry first and restores the original order. Every matching entry is replaced by the
            // same incoming instance, so two matches leave it in the stack twice.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var c = list[i];
                if (c.SourceUnitId == incoming.SourceUnitId && c.TargetUnitId == incoming.TargetUnitId)
                {
                    _stack.Push(incoming);
                }
                else
                {
                    _stack.Push(c);
                }
            }
        }
        else
        {
            _stack.Push(incoming);
        }
    }

    private ActionContext? FindSameActorTarget(ActionContext incoming)
    {
        return _stack.FirstOrDefault(c =>
            c.SourceUnitId == incoming.SourceUnitId && c.TargetUnitId == incoming.TargetUnitId);
    }
}

/// <summary>
/// BusinessSection — step payload segment.
/// Unknown keys land in Fields via JsonExtensionData.
/// </summary>
public class BusinessSection
{
    /// <summary>
    /// Keys not matched by the named properties below are collected here on deserialization and
    /// written back out on serialization.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }

    [JsonPropertyName("攻击方")] public int? AttackerNumber { get; set; }
    [JsonPropertyName("挨打方")] public int? TargetNumber { get; set; }
    [JsonPropertyName("伤害值")] public long? DamageValue { get; set; }
    [JsonPropertyName("治疗值")] public long? HealValue { get; set; }
    [JsonPropertyName("是否暴击")] public bool? IsCritical { get; set; }

    // Animation chain — target hit feedback timing data.
    [JsonPropertyName("目标被打动作")] public string? TargetHitAction { get; set; }
    [JsonPropertyName("攻击帧秒数")] public double? AttackFrameSeconds { get; set; }
    [JsonPropertyName("武器音hash")] public uint? WeaponSoundHash { get; set; }
    [JsonPropertyName("挨打音hash")] public uint? HitSoundHash { get; set; }
}

public class StatusChangeEntry
{
    [JsonPropertyName("target_number")] public int TargetNumber { get; set; }
    [JsonPropertyName("status_id")] public string StatusId { get; set; } = string.Empty;
    [JsonPropertyName("change_type")] public string ChangeType { get; set; } = string.Empty;
    [JsonPropertyName("remaining_duration")] public int RemainingDuration { get; set; }

    [JsonPropertyName("tick_value")] public long? TickValue { get; set; }
    [JsonPropertyName("target_hp_after")] public long? TargetHpAfter { get; set; }
    [JsonPropertyName("target_mp_after")] public long? TargetMpAfter { get; set; }
    [JsonPropertyName("is_dying")] public bool IsDying { get; set; } = false;
    [JsonPropertyName("t_offset")] public double TOffset { get; set; } = 0.0;
}

/// <summary>
/// Wire-only JSON converter · maps ChainQueueMode ⇄ snake_case wire strings.
/// A JSON null reads as None.
/// </summary>
internal sealed class ChainQueueModeJsonConverter : JsonConverter<ChainQueueMode>
{
    public override ChainQueueMode Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetString returns null for a JSON null token, which maps to None below; a number or any
        // other non-string token makes GetString throw.
        var raw = reader.GetString();
        return raw switch
        {
            null => ChainQueueMode.None,
            "none" => ChainQueueMode.None,
            "merge_same_target" => ChainQueueMode.MergeSameTarget,
            "merge_same_target_recursive" => ChainQueueMode.MergeSameTargetRecursive,
            "replace_existing" => ChainQueueMode.ReplaceExisting,
            _ => throw new JsonException($"未知 ChainQueueMode JSON value: '{raw}'"),
        };
    }

    public override void Write(Utf8JsonWriter writer, ChainQueueMode value, JsonSerializerOptions options)
    {
        // A value outside the four named members, such as an int cast to the enum, throws instead
        // of writing an unknown string.
        var text = value switch
        {
            ChainQueueMode.None => "none",
            ChainQueueMode.MergeSameTarget => "merge_same_target",
            ChainQueueMode.MergeSameTargetRecursive => "merge_same_target_recursive",
            ChainQueueMode.ReplaceExisting => "replace_existing",
            _ => throw new JsonException($"未知 ChainQueueMode enum: {value}"),
        };
        writer.WriteStringValue(text);
    }
}

/// <summary>
/// UIFlow · top-level sub_type determines which sub-scene opens.
/// </summary>
public class UIFlow
{
    [JsonPropertyName("sub_type")] public string SubType { get; set; } = string.Empty;
    [JsonPropertyName("流程号")] public int FlowCode { get; set; }
    [JsonPropertyName("timestamp")] public long Timestamp { get; set; }
    [JsonPropertyName("sequence_id")] public int SequenceId { get; set; }
    /// <summary>
    /// Values are typed object, so after System.Text.Json deserialization each one is a
    /// JsonElement, not a primitive.
    /// </summary>
    [JsonPropertyName("字段")] public Dictionary<string, object> Fields { get; set; } = new();
}

/// <summary>
/// VisualEntry · channel + type, all other keys land in Params.
/// </summary>
public class VisualEntry
{
    /// <summary>
    /// Collects every key except channel and type, in both directions of serialization.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Params { get; set; }

    [JsonPropertyName("channel")] public string Channel { get; set; } = string.Empty;
    [JsonPropertyName("type")] public string Type { get; set; } = string.Empty;
}
