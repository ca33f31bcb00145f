/*
 * Defines two wire payloads as immutable records: one links a source unit to a target unit, and
 * one attaches a child unit to a host. System.Text.Json maps their properties to snake_case keys
 * and builds each record through its parameterless constructor, so any key missing from the JSON
 * keeps the constructor's default.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleLinkOpPayload
{
    public BattleLinkOpPayload()
    {
        // Strings start non-null, so a payload without link_id or asset_id deserializes with empty
        // strings, and one without style falls back to chain.
        LinkId = string.Empty;
        Style = "chain";
        AssetId = string.Empty;
    }

    [JsonPropertyName("link_id")]
    public string LinkId { get; init; }

    [JsonPropertyName("source_unit")]
    public int SourceUnit { get; init; }

    [JsonPropertyName("target_unit")]
    public int TargetUnit { get; init; }

    [JsonPropertyName("style")]
    public string Style { get; init; }

    [JsonPropertyName("asset_id")]
    public string AssetId { get; init; }

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}

public sealed record UnitAttachOpPayload
{
    public UnitAttachOpPayload()
    {
        AttachId = string.Empty;
        // A missing anchor reads as guard, while missing offsets stay at zero.
        Anchor = "guard";
    }

    [JsonPropertyName("attach_id")]
    public string AttachId { get; init; }

    [JsonPropertyName("host_unit")]
    public int HostUnit { get; init; }

    [JsonPropertyName("child_unit")]
    public int ChildUnit { get; init; }

    [JsonPropertyName("anchor")]
    public string Anchor { get; init; }

    [JsonPropertyName("offset_x")]
    public float OffsetX { get; init; }

    [JsonPropertyName("offset_y")]
    public float OffsetY { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}
