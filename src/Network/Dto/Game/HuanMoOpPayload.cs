/*
 * Describes one unit-appearance operation as an immutable record that System.Text.Json maps to
 * snake_case keys; a key absent from incoming JSON leaves its property at the initializer, so
 * action stays "morph", stage stays 1 and the numbers stay zero.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

using System.Text.Json.Serialization;

/// <summary>
/// unit-appearance-editor wm1 单位外观编辑工具：换模、资源图片替换与恢复。
/// </summary>
public sealed record HuanMoOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("action")]
    public string Action { get; init; } = "morph";

    [JsonPropertyName("form_key")]
    public string FormKey { get; init; } = string.Empty;

    [JsonPropertyName("source_unit")]
    public int SourceUnit { get; init; }

    /// <summary>
    /// Omitted from written JSON when null rather than sent as a null value.
    /// </summary>
    [JsonPropertyName("asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AssetId { get; init; }

    [JsonPropertyName("stage")]
    public int Stage { get; init; } = 1;

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}
