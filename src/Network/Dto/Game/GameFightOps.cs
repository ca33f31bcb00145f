/*
 * Records holding the JSON payloads of fight operations, each property mapped to a snake_case key
 * through JsonPropertyName. Properties are init-only, so a payload is fixed once it is built or
 * deserialized. Nullable members marked WhenWritingNull are left out of the JSON when null, not
 * written as null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record CameraCueOpPayload
{
    /// <summary>
    /// If the JSON has no cue_type key, System.Text.Json keeps this initializer, so the cue reads
    /// as "reset". The same holds for a payload built in code without setting this property.
    /// </summary>
    [JsonPropertyName("cue_type")] public string CueType { get; init; } = "reset";
    [JsonPropertyName("focus_unit")] public int FocusUnit { get; init; }
    [JsonPropertyName("offset_x")] public float OffsetX { get; init; }
    [JsonPropertyName("offset_y")] public float OffsetY { get; init; }
    /// <summary>
    /// Defaults to 1, not 0, when the zoom key is absent.
    /// </summary>
    [JsonPropertyName("zoom")] public float Zoom { get; init; } = 1f;
    [JsonPropertyName("shake_amplitude")] public float ShakeAmplitude { get; init; }
    [JsonPropertyName("duration_ticks")] public int DurationTicks { get; init; }
}

public sealed record LingBaoStageOpPayload
{
    [JsonPropertyName("unit")] public int Unit { get; init; }
    /// <summary>
    /// Falls back to "pre" when the stage key is missing.
    /// </summary>
    [JsonPropertyName("stage")] public string Stage { get; init; } = "pre";
    [JsonPropertyName("duration_ticks")] public int DurationTicks { get; init; }
    [JsonPropertyName("outcome")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? Outcome { get; init; }
    [JsonPropertyName("asset_id")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? AssetId { get; init; }
    [JsonPropertyName("lingyuan_delta")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public int? LingYuanDelta { get; init; }
}

public sealed record JumpAttackOpPayload
{
    [JsonPropertyName("unit")] public int Unit { get; init; }
    /// <summary>
    /// ToX and ToY are separate nullables, so either coordinate can be dropped from the output on
    /// its own.
    /// </summary>
    [JsonPropertyName("to_x")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public double? ToX { get; init; }
    [JsonPropertyName("to_y")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public double? ToY { get; init; }
    [JsonPropertyName("out_ticks")] public int OutTicks { get; init; }
    [JsonPropertyName("hold_ticks")] public int HoldTicks { get; init; }
    [JsonPropertyName("back_ticks")] public int BackTicks { get; init; }
    [JsonPropertyName("curve_height")] public double CurveHeight { get; init; }
    /// <summary>
    /// Left out of the output only when null; an empty array is still written.
    /// </summary>
    [JsonPropertyName("alphas")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public float[]? Alphas { get; init; }
}

public sealed record FlashMoveOpPayload
{
    [JsonPropertyName("unit")] public int Unit { get; init; }
    /// <summary>
    /// As in the jump payload, each target coordinate can be absent on its own.
    /// </summary>
    [JsonPropertyName("to_x")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public double? ToX { get; init; }
    [JsonPropertyName("to_y")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public double? ToY { get; init; }
    [JsonPropertyName("hide_ticks")] public int HideTicks { get; init; }
    [JsonPropertyName("strike_ticks")] public int StrikeTicks { get; init; }
    [JsonPropertyName("back_hide_ticks")] public int BackHideTicks { get; init; }
    [JsonPropertyName("afterimage_asset_id")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? AfterimageAssetId { get; init; }
}
