/*
 * Defines the JSON shape of the structured effect records that the battle script DSL produces.
 * EffectNode pairs a required kind string and a unit integer with many optional fields, each
 * dropped from output when null, so one record type can describe many different effect kinds.
 * Nested result records such as FxEffectResult and EscapeResult serialize under snake_case names
 * through System.Text.Json attributes.
 */
namespace Lordemex.SharedLogic.BattleProcess.Script;

using System.Text.Json.Serialization;

/// <summary>
/// 战斗脚本系统 · DSL 产出的结构化效果记录。
/// </summary>
public sealed record EffectNode
{
    /// <summary>
    /// Because Kind is required, object initializers must set it, and System.Text.Json also rejects
    /// input JSON that lacks "kind".
    /// </summary>
    [JsonPropertyName("kind")]
    public required string Kind { get; init; }

    /// <summary>
    /// Unit is a plain int with no ignore attribute, so an unset unit becomes 0 and is not skipped
    /// the way the nullable fields are.
    /// </summary>
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// Only null is skipped here: Amount = 0 still writes "amount":0, while an unset Amount leaves
    /// the key out entirely.
    /// </summary>
    [JsonPropertyName("amount")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? Amount { get; init; }

    [JsonPropertyName("resource_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ResourceId { get; init; }

    [JsonPropertyName("source_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SourceId { get; init; }

    /// <summary>
    /// Before and After are omitted independently, so a record may carry one without the other.
    /// </summary>
    [JsonPropertyName("before")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? Before { get; init; }

    [JsonPropertyName("after")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? After { get; init; }

    [JsonPropertyName("status_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? StatusId { get; init; }

    [JsonPropertyName("op")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Op { get; init; }

    [JsonPropertyName("reason")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Reason { get; init; }

    [JsonPropertyName("rounds")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Rounds { get; init; }

    [JsonPropertyName("stacks")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Stacks { get; init; }

    /// <summary>
    /// A null list omits the key, but an empty list is written as [].
    /// </summary>
    [JsonPropertyName("shield_parts")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<ShieldResultPart>? ShieldParts { get; init; }

    [JsonPropertyName("official_addon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public OfficialAddonPacket? OfficialAddon { get; init; }

    [JsonPropertyName("summon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public SummonResult? Summon { get; init; }

    [JsonPropertyName("shape_change")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ShapeChangeResult? ShapeChange { get; init; }

    /// <summary>
    /// EscapeResult.Companion has no WhenWritingNull attribute, so under default options a null
    /// companion is written as "companion":null inside this object.
    /// </summary>
    [JsonPropertyName("escape")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public EscapeResult? Escape { get; init; }

    [JsonPropertyName("capture")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public CaptureResult? Capture { get; init; }

    /// <summary>
    /// Inside this object, effect_key is always written, while asset_path and fps are left out when
    /// null.
    /// </summary>
    [JsonPropertyName("fx")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public FxEffectResult? Fx { get; init; }
}

/// <summary>
/// 特效结果：<c>{ effect_key, asset_path?, fps? }</c>。
/// </summary>
public sealed record FxEffectResult(
    [property: JsonPropertyName("effect_key")] string EffectKey,
    [property: JsonPropertyName("asset_path"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? AssetPath = null,
    [property: JsonPropertyName("fps"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] float? Fps = null);

/// <summary>
/// 逃跑结果：<c>{ success, companion }</c>。
/// </summary>
public sealed record EscapeResult(
    [property: JsonPropertyName("success")] bool Success,
    [property: JsonPropertyName("companion")] int? Companion);
