/*
 * Describes one action-speed operation as an immutable record mapped by System.Text.Json to
 * snake_case keys; absent keys keep their initializers, so rate stays 1.0 and scope stays "both".
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

using System.Text.Json.Serialization;

/// <summary>
/// action-editor 动作加速工具：调整单位当前战斗动作的播放速率或帧数。
/// </summary>
public sealed record WarAnimSpeedupOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("rate")]
    public float Rate { get; init; } = 1.0f;

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("scope")]
    public string Scope { get; init; } = "both";

    /// <summary>
    /// Dropped from written JSON when null.
    /// </summary>
    [JsonPropertyName("source_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SourceId { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}
