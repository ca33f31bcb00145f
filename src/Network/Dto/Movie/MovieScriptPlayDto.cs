/*
 * Server-to-client payload for playing a movie script. It carries run and script ids, skip and
 * dialog-wait flags, the script type, an optional MovieScriptDocument, and appearance snapshots
 * for the player, team members and dynamic NPCs. Each snapshot is a
 * MovieActorAppearanceSnapshotDto.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.MovieScript;

namespace Lordemex.SharedLogic.Network.Dto.Movie;

/// <summary>
/// 角色裝備外觀快照；player 為本方主角。
/// </summary>
public sealed class MovieActorAppearanceSnapshotDto
{
    /// <summary>
    /// A snapshot without actor_slot deserializes with "player".
    /// </summary>
    [JsonPropertyName("actor_slot")]
    public string ActorSlot { get; set; } = "player";

    [JsonPropertyName("shape_id")]
    public int ShapeId { get; set; }

    [JsonPropertyName("weapon_id")]
    public int WeaponId { get; set; }

    [JsonPropertyName("ride_shape_id")]
    public int RideShapeId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("model_key")]
    public string ModelKey { get; set; } = "";

    /// <summary>
    /// Nested JSON kept as a string. It defaults to "{}", an empty JSON object, rather than an
    /// empty string.
    /// </summary>
    [JsonPropertyName("wardrobe_selection_json")]
    public string WardrobeSelectionJson { get; set; } = "{}";

    [JsonPropertyName("dye_color_str")]
    public string DyeColorStr { get; set; } = "";
}

/// <summary>伺服器派發給客戶端執行的播片 payload。</summary>
public sealed class MovieScriptPlayDto
{
    [JsonPropertyName("run_id")]
    public string RunId { get; set; } = "";

    [JsonPropertyName("script_id")]
    public string ScriptId { get; set; } = "";

    /// <summary>
    /// Both this and WaitDialogClose read as true when the payload omits them.
    /// </summary>
    [JsonPropertyName("can_skip")]
    public bool CanSkip { get; set; } = true;

    [JsonPropertyName("wait_dialog_close")]
    public bool WaitDialogClose { get; set; } = true;

    /// <summary>1=系統劇情 :script | 2=GM 劇本 :sc（影響客戶端播放中徽章文案）</summary>
    [JsonPropertyName("script_type")]
    public int ScriptType { get; set; }

    /// <summary>
    /// Null when absent, so consumers must check before using it.
    /// </summary>
    [JsonPropertyName("document")]
    public MovieScriptDocument? Document { get; set; }

    [JsonPropertyName("player_snapshot")]
    public MovieActorAppearanceSnapshotDto? PlayerSnapshot { get; set; }

    /// <summary>隊友 / 模板 NPC。</summary>
    [JsonPropertyName("team_snapshots")]
    public List<MovieActorAppearanceSnapshotDto> TeamSnapshots { get; set; } = [];

    /// <summary>trigger 同名群體動態樣板。</summary>
    [JsonPropertyName("dynamic_npcs")]
    public List<MovieActorAppearanceSnapshotDto> DynamicNpcs { get; set; } = [];
}
