/*
 * Describes one effect operation as an immutable record mapped by System.Text.Json to snake_case
 * keys; absent keys keep their initializers, so slot is "avatar" and the string ids are empty
 * rather than null.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

using System.Text.Json.Serialization;

/// <summary>
/// action-editor 动作编辑工具：单位/技能特效叠加与清除。
/// </summary>
public sealed record WarAvatarEffectOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("effect_id")]
    public string EffectId { get; init; } = string.Empty;

    [JsonPropertyName("effect_key")]
    public string EffectKey { get; init; } = string.Empty;

    /// <summary>
    /// Unlike the other ids, this one may be null, and it is then omitted from written JSON.
    /// </summary>
    [JsonPropertyName("asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AssetId { get; init; }

    [JsonPropertyName("slot")]
    public string Slot { get; init; } = "avatar";

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("loop")]
    public bool Loop { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}
