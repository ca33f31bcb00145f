/*
 * Describes one ride-binding operation as an immutable record mapped by System.Text.Json to
 * snake_case keys; absent keys keep their initializers, so action is "mount", reversible is true
 * and the numeric fields are zero.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

using System.Text.Json.Serialization;

/// <summary>
/// action-editor 动作编辑工具：骑乘绑定（attach/detach）。
/// </summary>
public sealed record WarRideOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("action")]
    public string Action { get; init; } = "mount";

    [JsonPropertyName("mount_key")]
    public string MountKey { get; init; } = string.Empty;

    [JsonPropertyName("ride_id")]
    public int RideId { get; init; }

    [JsonPropertyName("ride_desc")]
    public int RideDesc { get; init; }

    [JsonPropertyName("offset_y")]
    public float OffsetY { get; init; }

    /// <summary>
    /// Omitted from written JSON when null, the only field in this record treated that way.
    /// </summary>
    [JsonPropertyName("asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AssetId { get; init; }

    [JsonPropertyName("reversible")]
    public bool Reversible { get; init; } = true;

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}
