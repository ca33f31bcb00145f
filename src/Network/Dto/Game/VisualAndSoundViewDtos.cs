/*
 * Declares the JSON data-transfer shapes for scene effects and sounds, status animation layers and
 * timing programs, mount layers, minimap assets and summon sound cues. Each class is a mutable
 * property bag with no logic, and JsonPropertyName gives every property a snake_case wire name.
 * During deserialization the initializer values are set first, so any key missing from the JSON
 * keeps its default. A few nullable or numeric members are left out on write when they are null or
 * zero. SceneVisualViewDto nests placements and sound clips, and ResolvedSoundClipDto nests layers
 * that in turn nest weighted samples.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

public sealed class SceneVisualViewDto
{
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    /// <summary>
    /// When there are no sound events, the key is left out of the output entirely rather than
    /// written as JSON null.
    /// </summary>
    [JsonPropertyName("sound_events")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<SceneSoundEventDto>? SoundEvents { get; set; }

    /// <summary>
    /// This dictionary goes through the named PreserveKeyDictionaryConverter, closed over
    /// ResolvedSoundClipDto, instead of the serializer's built-in dictionary handling. It is also
    /// omitted on write when null.
    /// </summary>
    [JsonPropertyName("sound_clips")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<ResolvedSoundClipDto>))]
    public Dictionary<string, ResolvedSoundClipDto>? SoundClips { get; set; }

    /// <summary>
    /// A payload without this key reads as 1.0.
    /// </summary>
    [JsonPropertyName("coordinate_scale")]
    public float CoordinateScale { get; set; } = 1.0f;

    /// <summary>
    /// Because of the initializer, a payload without "placements" still gives an empty list. An
    /// explicit JSON null still sets the property to null.
    /// </summary>
    [JsonPropertyName("placements")]
    public List<SceneEffectPlacementDto> Placements { get; set; } = new();
}

public sealed class SceneEffectPlacementDto
{
    [JsonPropertyName("x")]
    public float X { get; set; }

    [JsonPropertyName("y")]
    public float Y { get; set; }

    [JsonPropertyName("pack_entry_key")]
    public string PackEntryKey { get; set; } = string.Empty;

    [JsonPropertyName("compiled_key")]
    public string? CompiledKey { get; set; }

    [JsonPropertyName("compiled_alpha_ready")]
    public bool CompiledAlphaReady { get; set; }

    /// <summary>
    /// Defaults to 0.1 when the key is absent.
    /// </summary>
    [JsonPropertyName("frame_interval")]
    public float FrameInterval { get; set; } = 0.1f;

    [JsonPropertyName("top_layer")]
    public bool TopLayer { get; set; }

    [JsonPropertyName("instance_id")]
    public int InstanceId { get; set; }

    [JsonPropertyName("direction")]
    public int Direction { get; set; }

    [JsonPropertyName("source_kind")]
    public int SourceKind { get; set; }

    [JsonPropertyName("interval")]
    public int Interval { get; set; }

    /// <summary>
    /// Nullable, and no array length is enforced here.
    /// </summary>
    [JsonPropertyName("interval_range")]
    public int[]? IntervalRange { get; set; }

    [JsonPropertyName("additive")]
    public bool Additive { get; set; }

    [JsonPropertyName("mask")]
    public bool Mask { get; set; }

    /// <summary>
    /// Jagged array: inner arrays may have different lengths, and none is checked in this class.
    /// </summary>
    [JsonPropertyName("points")]
    public int[][]? Points { get; set; }

    [JsonPropertyName("walk_pack_entry_key")]
    public string? WalkPackEntryKey { get; set; }

    [JsonPropertyName("move_speed")]
    public int MoveSpeed { get; set; }
}

public sealed class StatusEncyclopediaLayerDto
{
    /// <summary>
    /// With WhenWritingDefault a zero uid is not written, and reading an absent key yields zero
    /// again, so zero round-trips.
    /// </summary>
    [JsonPropertyName("entry_uid")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public uint EntryUid { get; set; }

    [JsonPropertyName("bytes")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public long Bytes { get; set; }

    [JsonPropertyName("frames")]
    public int Frames { get; set; }

    [JsonPropertyName("attachment")]
    public int Attachment { get; set; }

    [JsonPropertyName("layer_bias")]
    public int LayerBias { get; set; }

    /// <summary>
    /// Defaults to the string "mix" when the key is absent.
    /// </summary>
    [JsonPropertyName("blend")]
    public string Blend { get; set; } = "mix";

    /// <summary>
    /// Starts as a fresh instance, so a missing "asset_ref" still gives a non-null object.
    /// </summary>
    [JsonPropertyName("asset_ref")]
    public OfficialAssetRefDto AssetRef { get; set; } = new();

    [JsonPropertyName("frame_tick")]
    public int FrameTick { get; set; } = 4;

    [JsonPropertyName("source_blit_type")]
    public int SourceBlitType { get; set; } = 1;

    [JsonPropertyName("paired_sp_rows")]
    public bool PairedSpRows { get; set; } = true;
}

/// <summary>
/// Every field has an initializer, so deserializing {} yields period 12, gold frame 12, reset frame
/// 6, add 96 and multiplier 3.
/// </summary>
public sealed class StatusPaletteProgramDto
{
    [JsonPropertyName("source_frame_ticks")]
    public int SourceFrameTicks { get; set; } = 2;

    [JsonPropertyName("period_frames")]
    public int PeriodFrames { get; set; } = 12;

    [JsonPropertyName("gold_frame")]
    public int GoldFrame { get; set; } = 12;

    [JsonPropertyName("reset_frame")]
    public int ResetFrame { get; set; } = 6;

    [JsonPropertyName("rg_add")]
    public int RgAdd { get; set; } = 96;

    [JsonPropertyName("rg_multiplier")]
    public int RgMultiplier { get; set; } = 3;
}

public sealed class StatusAlphaProgramDto
{
    [JsonPropertyName("include_shadow")]
    public bool IncludeShadow { get; set; }

    [JsonPropertyName("source_frame_ticks")]
    public int SourceFrameTicks { get; set; } = 2;

    /// <summary>
    /// With the defaults, the target 0.3125 equals five times the step of 0.0625.
    /// </summary>
    [JsonPropertyName("target_alpha")]
    public float TargetAlpha { get; set; } = 0.3125f;

    [JsonPropertyName("step_alpha")]
    public float StepAlpha { get; set; } = 0.0625f;

    [JsonPropertyName("fade_ticks")]
    public int FadeTicks { get; set; } = 22;
}

/// <summary>
/// The defaults give a range from -2 to 2 pixels, refreshed every 2 ticks.
/// </summary>
public sealed class StatusJitterProgramDto
{
    [JsonPropertyName("min_px")]
    public int MinPx { get; set; } = -2;

    [JsonPropertyName("max_px")]
    public int MaxPx { get; set; } = 2;

    [JsonPropertyName("interval_ticks")]
    public int IntervalTicks { get; set; } = 2;
}

public sealed class MountSourceLayersViewDto
{
    [JsonPropertyName("main_node")]
    public int MainNode { get; set; }

    [JsonPropertyName("layers")]
    public List<MountSourceLayerPartDto> Layers { get; set; } = new();

    /// <summary>
    /// Defaults to an empty array rather than null when the key is absent.
    /// </summary>
    [JsonPropertyName("missing")]
    public string[] Missing { get; set; } = Array.Empty<string>();
}

public sealed class OfficialMinimapAssetViewDto
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("source_map_id")]
    public int SourceMapId { get; set; }

    [JsonPropertyName("world_width")]
    public int WorldWidth { get; set; }

    [JsonPropertyName("world_height")]
    public int WorldHeight { get; set; }

    [JsonPropertyName("full_map_rect")]
    public float[] FullMapRect { get; set; }

    [JsonPropertyName("pack_entry_key")]
    public string PackEntryKey { get; set; } = string.Empty;

    [JsonPropertyName("pc_outer_insets")]
    public float[] PcOuterInsets { get; set; } = Array.Empty<float>();

    [JsonPropertyName("exit_markers")]
    public int[][] ExitMarkers { get; set; } = Array.Empty<int[]>();

    /// <summary>
    /// System.Text.Json writes the int keys as JSON property-name strings, such as "3", and parses
    /// them back to int on read.
    /// </summary>
    [JsonPropertyName("marker_colors")]
    public Dictionary<int, uint[]> MarkerColors { get; set; } = new();
}

public sealed class ResolvedSoundSampleDto
{
    [JsonPropertyName("sample_index")]
    public int SampleIndex { get; set; }

    [JsonPropertyName("bank_sha256")]
    public string BankSha256 { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to 1 when the key is absent, so samples that omit a weight all carry the same
    /// weight.
    /// </summary>
    [JsonPropertyName("weight")]
    public int Weight { get; set; } = 1;
}

public sealed class ResolvedSoundLayerDto
{
    [JsonPropertyName("volume")]
    public float Volume { get; set; } = 1f;

    /// <summary>
    /// Defaults to the string "random" when the key is absent.
    /// </summary>
    [JsonPropertyName("selection")]
    public string Selection { get; set; } = "random";

    [JsonPropertyName("samples")]
    public List<ResolvedSoundSampleDto> Samples { get; set; } = new();
}

public sealed class ResolvedSoundClipDto
{
    [JsonPropertyName("sound_key")]
    public string SoundKey { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to 1 when the key is absent.
    /// </summary>
    [JsonPropertyName("max_instances")]
    public int MaxInstances { get; set; } = 1;

    [JsonPropertyName("pitch_scale")]
    public float PitchScale { get; set; } = 1f;

    /// <summary>
    /// Omitted on write when null. Other members of this class are always written.
    /// </summary>
    [JsonPropertyName("wav_sha256")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WavSha256 { get; set; }

    [JsonPropertyName("layers")]
    public List<ResolvedSoundLayerDto> Layers { get; set; } = new();
}

public sealed class SummonActionSfxDto
{
    [JsonPropertyName("delay_frame")]
    public int DelayFrame { get; set; }

    [JsonPropertyName("action_key")]
    public string ActionKey { get; set; } = string.Empty;

    [JsonPropertyName("cue_id")]
    public string CueId { get; set; } = string.Empty;

    [JsonPropertyName("volume")]
    public float Volume { get; set; } = 1f;
}
