/*
 * Defines the JSON shape of a perform effect layer: image data referenced by a SHA-256 string and
 * a format tag, a frame count, timing in ticks, and optional TPG slices and metadata.
 * PerformEffectLayerDto embeds the slice and meta types. The meta type holds whole-image size,
 * grid and key-point values alongside four int lists. All properties use explicit snake_case JSON
 * names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class PerformEffectTpgSliceDto
{
    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";

    /// <summary>
    /// Format defaults to "SP" here and in the layer DTO when the payload omits it.
    /// </summary>
    [JsonPropertyName("format")]
    public string Format { get; set; } = "SP";
}

public sealed class PerformEffectTpgMetaDto
{
    [JsonPropertyName("width")]
    public int Width { get; set; }

    [JsonPropertyName("height")]
    public int Height { get; set; }

    [JsonPropertyName("grid_x")]
    public int GridX { get; set; }

    [JsonPropertyName("grid_y")]
    public int GridY { get; set; }

    [JsonPropertyName("key_x")]
    public int KeyX { get; set; }

    [JsonPropertyName("key_y")]
    public int KeyY { get; set; }

    [JsonPropertyName("frame_count")]
    public int FrameCount { get; set; }

    /// <summary>
    /// The four lists are independent, and nothing here checks that their lengths match each other
    /// or FrameCount.
    /// </summary>
    [JsonPropertyName("frame_width")]
    public List<int> FrameWidth { get; set; } = new();

    [JsonPropertyName("frame_height")]
    public List<int> FrameHeight { get; set; } = new();

    [JsonPropertyName("frame_kx")]
    public List<int> FrameKx { get; set; } = new();

    [JsonPropertyName("frame_ky")]
    public List<int> FrameKy { get; set; } = new();
}

public sealed class PerformEffectLayerDto
{
    [JsonPropertyName("in_bottom")]
    public bool InBottom { get; set; }

    /// <summary>
    /// Nullable, so an absent value stays distinct from zero.
    /// </summary>
    [JsonPropertyName("allied")]
    public int? Allied { get; set; }

    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";

    [JsonPropertyName("format")]
    public string Format { get; set; } = "SP";

    [JsonPropertyName("frame_count")]
    public int FrameCount { get; set; }

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; set; }

    /// <summary>
    /// Defaults to 6 when img_tick is missing, while DurationTicks has no initializer and stays 0.
    /// </summary>
    [JsonPropertyName("img_tick")]
    public int ImgTick { get; set; } = 6;

    /// <summary>
    /// Both TPG members are nullable, so a layer may carry neither.
    /// </summary>
    [JsonPropertyName("tpg_slices")]
    public List<PerformEffectTpgSliceDto>? TpgSlices { get; set; }

    [JsonPropertyName("tpg_meta")]
    public PerformEffectTpgMetaDto? TpgMeta { get; set; }
}
