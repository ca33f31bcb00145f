/*
 * Models a war script in JSON form: a document of commands, each with a line number, command
 * token, kind and string arguments, plus the result and exception types the DSL parser returns.
 * ToJson and FromJson use the property names set by the attributes. FromJson then fills in loaded
 * commands: null lists become empty, missing line numbers are set, and whichever of Cmd or Kind is
 * missing is derived from the other. Commands read arguments through TryGetArg.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 自定义战场剧本（WarScript）文档。
/// </summary>
public sealed class WarScriptDocument
{
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "1.0";

    [JsonPropertyName("war_script_id")]
    public int WarScriptId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Description { get; set; }

    [JsonPropertyName("commands")]
    public List<WarScriptCommand> Commands { get; set; } = new();

    [JsonPropertyName("warnings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<string>? Warnings { get; set; }

    /// <summary>
    /// Options instances are kept static because System.Text.Json caches type metadata per options
    /// instance.
    /// </summary>
    private static readonly JsonSerializerOptions CompactJsonOptions = new()
    {
        WriteIndented = false
    };

    private static readonly JsonSerializerOptions IndentedJsonOptions = new()
    {
        WriteIndented = true
    };

    public string ToJson(bool indented = false)
        => JsonSerializer.Serialize(this, indented ? IndentedJsonOptions : CompactJsonOptions);

    public static WarScriptDocument? FromJson(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return null;
        var doc = JsonSerializer.Deserialize<WarScriptDocument>(json);
        if (doc == null) return null;

        // "commands": null in the JSON is replaced with an empty list.
        doc.Commands ??= new List<WarScriptCommand>();
        for (var i = 0; i < doc.Commands.Count; i++)
        {
            var cmd = doc.Commands[i];
            if (cmd == null) continue;
            cmd.Args ??= new Dictionary<string, string>(StringComparer.Ordinal);
            // A missing or non-positive line becomes the 1-based list position, e.g. the third
            // entry gets 3; null entries still take up a position.
            if (cmd.Line <= 0) cmd.Line = i + 1;

            // Only a missing side is filled: a known Kind is kept even if Cmd names another
            // command, and an unrecognized Cmd leaves Kind as Unknown.
            if (cmd.Kind == WarScriptCommandKind.Unknown && !string.IsNullOrWhiteSpace(cmd.Cmd))
            {
                if (WarScriptDslParser.TryResolveCommandKind(cmd.Cmd, out var resolved))
                {
                    cmd.Kind = resolved;
                }
            }
            else if (string.IsNullOrWhiteSpace(cmd.Cmd) && cmd.Kind != WarScriptCommandKind.Unknown)
            {
                cmd.Cmd = WarScriptDslParser.ToCommandToken(cmd.Kind);
            }
        }

        return doc;
    }
}

/// <summary>战中剧本单条指令。</summary>
public sealed class WarScriptCommand
{
    [JsonPropertyName("line")]
    public int Line { get; set; }

    [JsonPropertyName("cmd")]
    public string Cmd { get; set; } = "";

    /// <summary>
    /// Kind is left out of the JSON when it holds the enum's default value.
    /// </summary>
    [JsonPropertyName("kind")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public WarScriptCommandKind Kind { get; set; }

    /// <summary>
    /// Numbers and booleans in JSON args are read as strings, so writing back changes their JSON
    /// types.
    /// </summary>
    [JsonPropertyName("args")]
    [JsonConverter(typeof(WarScriptArgsJsonConverter))]
    public Dictionary<string, string> Args { get; set; } = new(StringComparer.Ordinal);

    /// <summary>
    /// An exact ordinal lookup runs first, then a linear case-insensitive scan. With "Id" and "ID"
    /// both present, an exact match wins; otherwise the first match in enumeration order is
    /// returned.
    /// </summary>
    public bool TryGetArg(string key, out string value)
    {
        if (Args != null)
        {
            if (Args.TryGetValue(key, out var exact))
            {
                value = exact;
                return true;
            }

            foreach (var kv in Args)
            {
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    value = kv.Value;
                    return true;
                }
            }
        }

        value = string.Empty;
        return false;
    }

    public string GetString(string key, string fallback = "")
        => TryGetArg(key, out var v) ? v : fallback;

    public int GetInt(string key, int fallback = 0)
    {
        if (!TryGetArg(key, out var v)) return fallback;
        // Non-integer or out-of-range text falls back, e.g. "1.5" with fallback 0 returns 0.
        // Negative values pass here, unlike the parser's non-negative check for some keys.
        return int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : fallback;
    }

    public double GetDouble(string key, double fallback = 0d)
    {
        if (!TryGetArg(key, out var v)) return fallback;
        // NaN and infinities fall back as well.
        return double.TryParse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && double.IsFinite(d)
            ? d
            : fallback;
    }
}

/// <summary>战中剧本解析结果，含文档、警告与错误。</summary>
public sealed class WarScriptParseResult
{
    /// <summary>
    /// Warnings do not affect success.
    /// </summary>
    public bool IsSuccess => Errors.Count == 0;

    public WarScriptDocument Document { get; init; } = new();

    public List<string> Warnings { get; init; } = new();

    public List<string> Errors { get; init; } = new();
}

public sealed class WarScriptParseException : FormatException
{
    public int LineNumber { get; }
    public string RawLine { get; }

    public WarScriptParseException(int lineNumber, string rawLine, string message)
        : base($"WarScript 解析失败（第 {lineNumber} 行 / line {lineNumber}）: {message}")
    {
        LineNumber = lineNumber;
        RawLine = rawLine;
    }
}
