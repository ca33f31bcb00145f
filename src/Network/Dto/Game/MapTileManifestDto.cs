/*
 * Describes what a client needs to draw a map and play its music. The tile manifest gives map and
 * tile source sizes, tile entry ids and optional overrides, extra tiles, mask layers and scene NPC
 * visuals. Beside it sit background-music candidates, a sound-catalog request, a test teleport
 * request and response, and a transition target. Every manifest field has a snake_case key, and
 * its optional dictionaries and lists are skipped when null, so an absent one leaves no key on the
 * wire. WithSceneNpcVisuals is the only method: it returns a new manifest that reuses every field
 * and swaps in the NPC views and bindings.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class MapBgmCandidateDto
{
    [System.Text.Json.Serialization.JsonPropertyName("entry_uid")]
    public uint EntryUid { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("pack_name")]
    public string PackName { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("sample_index")]
    public int SampleIndex { get; set; }
}

public sealed class MapBgmHandleDto
{
    [System.Text.Json.Serialization.JsonPropertyName("map_id")]
    public int MapId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("candidates")]
    public List<MapBgmCandidateDto> Candidates { get; set; } = new();
}

public sealed class MapTileManifestDto
{
    [System.Text.Json.Serialization.JsonPropertyName("map_id")]
    public int MapId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("width")]
    public uint Width { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("height")]
    public uint Height { get; set; }

    /// <summary>
    /// Defaults to 1, so a missing source_pixel_scale key yields 1 rather than 0.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("source_pixel_scale")]
    public float SourcePixelScale { get; set; } = 1f;

    [System.Text.Json.Serialization.JsonPropertyName("source_map_uid")]
    public uint SourceMapUid { get; set; }

    /// <summary>
    /// Defaults to a fixed pack name, so a missing key does not leave the pack empty.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("tile_resource_pack")]
    public string TileResourcePack { get; set; } = "官服地图高清图块";

    [System.Text.Json.Serialization.JsonPropertyName("tile_entry_uids")]
    public uint[] TileEntryUids { get; set; } = Array.Empty<uint>();

    [System.Text.Json.Serialization.JsonPropertyName("tile_source_width")]
    public int TileSourceWidth { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("tile_source_height")]
    public int TileSourceHeight { get; set; }

    /// <summary>
    /// System.Text.Json writes these int dictionary keys as string property names and parses them
    /// back to ints on read.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("tile_size_overrides")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<int, int[]>? TileSizeOverrides { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("extra_tiles")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<int, Dictionary<int, uint>>? ExtraTiles { get; set; }

    /// <summary>
    /// WhenWritingDefault drops these keys when the value is 0, so a zero width or height is simply
    /// omitted and reads back as 0.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("extra_source_width")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    public int ExtraSourceWidth { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("extra_source_height")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    public int ExtraSourceHeight { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("mask_layers")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<int, int>? MaskLayers { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("scene_npc_views")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelEntityViewDto>? SceneNpcViews { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("scene_model_bindings")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? SceneModelBindings { get; set; }

    /// <summary>
    /// Builds a new manifest copying every field, but reference-typed fields such as TileEntryUids,
    /// ExtraTiles and MaskLayers are shared with the original, not cloned, so mutating one affects
    /// both. A null or empty list is stored as null so WhenWritingNull drops its key: passing an
    /// empty views list yields a manifest with no scene_npc_views key.
    /// </summary>
    public MapTileManifestDto WithSceneNpcVisuals(
        List<ModelEntityViewDto>? views,
        List<ModelBindingDto>? bindings) => new()
    {
        MapId = MapId,
        Width = Width,
        Height = Height,
        SourcePixelScale = SourcePixelScale,
        SourceMapUid = SourceMapUid,
        TileResourcePack = TileResourcePack,
        TileEntryUids = TileEntryUids,
        TileSourceWidth = TileSourceWidth,
        TileSourceHeight = TileSourceHeight,
        TileSizeOverrides = TileSizeOverrides,
        ExtraTiles = ExtraTiles,
        ExtraSourceWidth = ExtraSourceWidth,
        ExtraSourceHeight = ExtraSourceHeight,
        MaskLayers = MaskLayers,
        SceneNpcViews = views is { Count: > 0 } ? views : null,
        SceneModelBindings = bindings is { Count: > 0 } ? bindings : null
    };
}

public sealed class MapSoundCatalogRequestDto
{
    /// <summary>
    /// Nullable and not marked to skip when null, so a missing hash is still written as a null
    /// value.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("client_hash")]
    public string? ClientHash { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("current_map_only")]
    public bool CurrentMapOnly { get; set; }
}

public sealed class MapTestTeleportRequestDto
{
    public int MapId { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
}

public sealed class MapTestTeleportResponseDto
{
    public bool Success { get; set; }
    public string Reason { get; set; } = "";
    /// <summary>
    /// Teleport stays null unless set, while Reason defaults to an empty string.
    /// </summary>
    public Network.Dto.Dialogue.TeleportEventDto? Teleport { get; set; }
}

public sealed class MapTransitionDto
{
    public int X { get; set; }
    public int Y { get; set; }
    /// <summary>
    /// Carries integer X and Y alongside an optional WorldPoseDto, so readers must allow WorldPose
    /// to be null.
    /// </summary>
    public WorldPoseDto? WorldPose { get; set; }
    public int NavLayer { get; set; }
    public int FromScene { get; set; }
    public int SceneId { get; set; }
}
