/*
 * Defines the JSON shape of a movie script document and its per-event records, plus the option and
 * result types used when parsing one. Property names come from JsonPropertyName attributes, so the
 * snake_case names are the wire format. Several optional fields are left out of the output when
 * null or at their default. ToJson and FromJson round-trip through System.Text.Json using two
 * cached option sets that differ only in indentation.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 统一 JSON 脚本文档。
/// </summary>
public sealed class MovieScriptDocument
{
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "1.0";

    [JsonPropertyName("script_id")]
    public string ScriptId { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [JsonPropertyName("source_format")]
    public string SourceFormat { get; set; } = "official_v2";

    [JsonPropertyName("coordinate_space")]
    public string CoordinateSpace { get; set; } = "official_tile";

    [JsonPropertyName("target_fps")]
    public int TargetFps { get; set; } = 60;

    [JsonPropertyName("initial_x")]
    public int InitialX { get; set; } = 400;

    [JsonPropertyName("initial_y")]
    public int InitialY { get; set; } = 300;

    /// <summary>
    /// Written only when set, so a document without an official ID has no official_id key at all.
    /// </summary>
    [JsonPropertyName("official_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? OfficialId { get; set; }

    [JsonPropertyName("initial_scene_id")]
    public int InitialSceneId { get; set; }

    /// <summary>
    /// Omitted when zero, and a missing key reads back as zero, so zero and absent mean the same
    /// thing.
    /// </summary>
    [JsonPropertyName("script_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int ScriptType { get; set; }

    /// <summary>
    /// 为 true 时跳过初始 jump_scene。
    /// </summary>
    [JsonPropertyName("skip_initial_scene_jump")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool SkipInitialSceneJump { get; set; }

    [JsonPropertyName("hide_map_animation")]
    public bool HideMapAnimation { get; set; }

    [JsonPropertyName("use_scene_music")]
    public bool UseSceneMusic { get; set; }

    [JsonPropertyName("total_duration_ms")]
    public int TotalDurationMs { get; set; }

    [JsonPropertyName("events")]
    public List<MovieScriptEvent> Events { get; set; } = [];

    /// <summary>
    /// 战斗 index → WarScript 描述。
    /// </summary>
    [JsonPropertyName("war_scripts")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<string, WarScriptDocument>? WarScripts { get; set; }

    [JsonPropertyName("warnings")]
    public List<string> Warnings { get; set; } = [];

    /// <summary>
    /// The options are created once and reused, because System.Text.Json keeps per-options metadata
    /// caches that would otherwise be rebuilt for each new instance.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions CompactJsonOptions = new()
    {
        WriteIndented = false,
    };

    private static readonly System.Text.Json.JsonSerializerOptions IndentedJsonOptions = new()
    {
        WriteIndented = true,
    };

    public string ToJson(bool indented = false) =>
        System.Text.Json.JsonSerializer.Serialize(this, indented ? IndentedJsonOptions : CompactJsonOptions);

    /// <summary>
    /// Null, empty or whitespace input returns null without parsing, and the JSON literal null also
    /// yields null. Malformed JSON throws JsonException. Keys absent from the text keep their
    /// initializer defaults, such as 60 for target_fps. The default options match property names
    /// case-sensitively.
    /// </summary>
    public static MovieScriptDocument? FromJson(string json) =>
        string.IsNullOrWhiteSpace(json)
            ? null
            : System.Text.Json.JsonSerializer.Deserialize<MovieScriptDocument>(json);
}

/// <summary>
/// 落盘/传输用 scene 事件。
/// </summary>
public sealed class MovieScriptEvent
{
    [JsonPropertyName("at_ms")]
    public int AtMs { get; set; }

    [JsonPropertyName("command")]
    public string Command { get; set; } = "";

    [JsonPropertyName("oper")]
    public string Oper { get; set; } = "";

    [JsonPropertyName("source_frame")]
    public int SourceFrame { get; set; }

    [JsonPropertyName("order")]
    public int Order { get; set; }

    [JsonPropertyName("kind")]
    public MovieScriptCommandKind Kind { get; set; }

    [JsonPropertyName("args")]
    public Dictionary<string, string> Args { get; set; } = new(StringComparer.Ordinal);

    /// <summary>
    /// Null and zero differ here: null leaves duration_ms out of the JSON, while 0 is written.
    /// </summary>
    [JsonPropertyName("duration_ms")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? DurationMs { get; set; }

    /// <summary>
    /// Written only when true.
    /// </summary>
    [JsonPropertyName("wait_arrival")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool WaitArrival { get; set; }

    [JsonPropertyName("hook")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Hook { get; set; }
}

/// <summary>
/// Init-only settings handed to parsing; MapHeightsPx and OfficialId may stay null.
/// </summary>
public sealed class MovieScriptParseOptions
{
    public string ScriptId { get; init; } = "";
    public string Name { get; init; } = "";
    public string Description { get; init; } = "";
    public string SourceTypeHint { get; init; } = "";

    /// <summary>
    /// 可选：地图 ID → 地图像素高度。
    /// </summary>
    public IReadOnlyDictionary<int, int>? MapHeightsPx { get; init; }

    /// <summary>
    /// MovieConfig 的 imageId / officialId。
    /// </summary>
    public int? OfficialId { get; init; }
}

public sealed class MovieScriptParseResult
{
    /// <summary>
    /// True only when there are no errors and a document exists; warnings never affect it.
    /// </summary>
    public bool Ok => Errors.Count == 0 && Document is not null;
    public MovieScriptDocument? Document { get; init; }
    public List<string> Errors { get; init; } = [];
    public List<string> Warnings { get; init; } = [];
}
