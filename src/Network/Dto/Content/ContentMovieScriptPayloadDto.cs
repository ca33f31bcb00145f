/*
 * Describes a movie script sent for playback: the script body as a JSON string, playback flags, a
 * hero name, a battle handoff time, and lists of party snapshots, model aliases, map manifests,
 * map music and magic assets. The two nested classes define the party and magic-asset list items.
 * The other list item types come from the Game DTO namespace.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Network.Dto.Content;

public sealed class ContentMovieScriptPayloadDto
{
    [JsonPropertyName("script_id")]
    public string ScriptId { get; set; } = "";
    [JsonPropertyName("script_type")]
    public int ScriptType { get; set; }
    [JsonPropertyName("document_json")]
    public string DocumentJson { get; set; } = "";
    /// <summary>
    /// Skipping and waiting for the dialog to close both default to true, so a payload that omits
    /// these fields turns them on.
    /// </summary>
    [JsonPropertyName("can_skip")]
    public bool CanSkip { get; set; } = true;
    [JsonPropertyName("wait_dialog_close")]
    public bool WaitDialogClose { get; set; } = true;
    [JsonPropertyName("use_scene_music")]
    public bool UseSceneMusic { get; set; }
    [JsonPropertyName("hero_name")]
    public string HeroName { get; set; } = "";
    [JsonPropertyName("battle_handoff_at_ms")]
    public int BattleHandoffAtMs { get; set; }
    /// <summary>
    /// Every list starts empty, so a payload that omits a list still gives an empty collection
    /// rather than null.
    /// </summary>
    [JsonPropertyName("party")]
    public List<MovieScriptPartyMemberSnapshotDto> Party { get; set; } = new();
    [JsonPropertyName("aliases")]
    public List<MovieScriptModelAliasDto> Aliases { get; set; } = new();
    [JsonPropertyName("map_manifests")]
    public List<MapTileManifestDto> MapManifests { get; set; } = new();
    [JsonPropertyName("map_bgms")]
    public List<MapBgmHandleDto> MapBgms { get; set; } = new();
    [JsonPropertyName("magic_assets")]
    public List<MovieScriptMagicAssetDto> MagicAssets { get; set; } = new();
}

public sealed class MovieScriptMagicAssetDto
{
    [JsonPropertyName("magic_id")]
    public string MagicId { get; set; } = "";
    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";
    /// <summary>
    /// The sound event is nullable, while the other string fields here default to empty.
    /// </summary>
    [JsonPropertyName("sound_event")]
    public string? SoundEvent { get; set; }
    [JsonPropertyName("fps")]
    public int Fps { get; set; }
    [JsonPropertyName("offset_x")]
    public int OffsetX { get; set; }
    [JsonPropertyName("offset_y")]
    public int OffsetY { get; set; }
}

public sealed class MovieScriptPartyMemberSnapshotDto
{
    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }
    [JsonPropertyName("role_id")]
    public string RoleId { get; set; } = "";
    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";
    [JsonPropertyName("shape_id")]
    public int ShapeId { get; set; }
    [JsonPropertyName("weapon_id")]
    public int WeaponId { get; set; }
    [JsonPropertyName("ride_shape")]
    public int RideShape { get; set; }
    [JsonPropertyName("cloth_dye")]
    public string ClothDye { get; set; } = "";
    /// <summary>
    /// Wardrobe data travels as raw JSON text inside a string, like the script document above, and
    /// is not parsed by this class.
    /// </summary>
    [JsonPropertyName("wardrobe_json")]
    public string WardrobeJson { get; set; } = "";
    [JsonPropertyName("actor_view_key")]
    public string ActorViewKey { get; set; } = "";
}
