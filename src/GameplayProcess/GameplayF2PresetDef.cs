/*
 * Describes one named preset read from JSON: a team level, optional scene, NPC, teleport and merit
 * values, and free-form overrides. Two alias properties feed Label and TeamLevel during
 * deserialization. GetNormalizedStringOverrides flattens the typed jump and count fields, together
 * with the overrides map, into one case-insensitive string dictionary.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.GameplayProcess;

public sealed class GameplayF2PresetDef
{
    [JsonPropertyName("preset_id")]
    public string PresetId { get; set; } = string.Empty;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    /// <summary>
    /// Write-only alias that fills Label only while Label is blank, so a non-blank "label" read
    /// earlier is kept.
    /// </summary>
    [JsonPropertyName("label_zh")]
    public string? LabelZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value) &&
                string.IsNullOrWhiteSpace(Label))
            {
                Label = value!;
            }
        }
    }

    /// <summary>
    /// Keeps its default unless "team_level" or a positive "target_level" is present.
    /// </summary>
    [JsonPropertyName("team_level")]
    public int TeamLevel { get; set; } = 69;

    /// <summary>
    /// Any positive value replaces TeamLevel unconditionally, so between this and "team_level" the
    /// one read later wins. Zero, negative and null values are ignored.
    /// </summary>
    [JsonPropertyName("target_level")]
    public int? TargetLevelAlias
    {
        get => null;
        set
        {
            if (value.HasValue && value.Value > 0)
            {
                TeamLevel = value.Value;
            }
        }
    }

    [JsonPropertyName("scene_id")]
    public int? SceneId { get; set; }

    [JsonPropertyName("npc_id")]
    public int? NpcId { get; set; }

    [JsonPropertyName("teleport_x")]
    public int? TeleportX { get; set; }

    [JsonPropertyName("teleport_y")]
    public int? TeleportY { get; set; }

    [JsonPropertyName("grant_merit")]
    public int? GrantMerit { get; set; }

    [JsonPropertyName("jump_to_ring")]
    public int? JumpToRing { get; set; }

    [JsonPropertyName("jump_to_floor")]
    public int? JumpToFloor { get; set; }

    [JsonPropertyName("set_today_count")]
    public int? SetTodayCount { get; set; }

    [JsonPropertyName("overrides")]
    public Dictionary<string, JsonElement> Overrides { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? UnknownFields { get; set; }

    public Dictionary<string, string> GetNormalizedStringOverrides()
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (JumpToRing.HasValue)
        {
            map["jump_to_ring"] = JumpToRing.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        if (JumpToFloor.HasValue)
        {
            map["jump_to_floor"] = JumpToFloor.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        if (SetTodayCount.HasValue)
        {
            map["set_today_count"] = SetTodayCount.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Overrides are written after the typed fields, so a key such as "JUMP_TO_RING" replaces
        // the typed value but keeps the first-inserted key spelling. For example, JumpToRing 3
        // with an override of 5 yields "jump_to_ring" = "5".
        foreach (var (k, v) in Overrides)
        {
            if (string.IsNullOrWhiteSpace(k))
            {
                continue;
            }

            // Keys are trimmed and blank ones skipped. Null, arrays and objects are stored as raw
            // JSON text, so null becomes "null".
            map[k.Trim()] = v.ValueKind switch
            {
                JsonValueKind.String => v.GetString() ?? string.Empty,
                JsonValueKind.True => "true",
                JsonValueKind.False => "false",
                JsonValueKind.Number => v.GetRawText(),
                _ => v.GetRawText()
            };
        }

        return map;
    }
}
