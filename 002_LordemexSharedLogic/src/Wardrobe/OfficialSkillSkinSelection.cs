/*
 * Reads and writes a comma-separated list of Sid:ImjIdx pairs, stored as one string under the
 * skill_skins key of a flat string-to-string JSON object. Parse turns the list into a dictionary
 * and FormatValue turns it back in a stable order. The JSON helpers deserialize the whole object,
 * change only that key and serialize it again. Text that does not deserialize as a
 * string-to-string object, for example one holding a numeric value, is treated as empty.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.Wardrobe;

/// <summary>
/// 技能皮肤选择：值格式 "Sid:ImjIdx,Sid:ImjIdx"（多个顶层条目），
/// 写入补丁器 wardrobe.chars[i].skill_skins。
/// </summary>
public static class OfficialSkillSkinSelection
{
    public const string JsonKey = "skill_skins";

    public static Dictionary<string, string> Parse(string? csv)
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(csv)) return result;
        foreach (var part in csv.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colonIdx = part.IndexOf(':');
            // Skips entries with no colon, a leading colon or a trailing colon, such as "5", ":5"
            // or "12:".
            if (colonIdx <= 0 || colonIdx >= part.Length - 1) continue;
            // Entries are already trimmed as a whole, but spaces beside the colon are not, so "12
            // : 3" still yields key "12" and value "3".
            var key = part[..colonIdx].Trim();
            var val = part[(colonIdx + 1)..].Trim();
            // A repeated key keeps the last value: "1:a,1:b" gives {"1":"b"}.
            if (key.Length > 0 && val.Length > 0)
                result[key] = val;
        }
        return result;
    }

    public static Dictionary<string, string> ParseFromWardrobeJson(string wardrobeJson)
    {
        var dict = DeserializeDictionary(wardrobeJson);
        // A missing key yields an empty map rather than null.
        return dict.TryGetValue(JsonKey, out var val) ? Parse(val) : new(StringComparer.Ordinal);
    }

    public static string FormatValue(IReadOnlyDictionary<string, string>? equipped)
    {
        if (equipped is null || equipped.Count == 0) return string.Empty;
        // Blank keys or values are dropped. Numeric keys sort by value, and non-numeric keys sort
        // after them in ordinal order: keys "10", "2" and "x" give "2:…,10:…,x:…".
        return string.Join(",", equipped
            .Where(kv => !string.IsNullOrWhiteSpace(kv.Key) && !string.IsNullOrWhiteSpace(kv.Value))
            .OrderBy(kv => int.TryParse(kv.Key, out var k) ? k : int.MaxValue)
            .ThenBy(kv => kv.Key, StringComparer.Ordinal)
            .Select(kv => $"{kv.Key.Trim()}:{kv.Value.Trim()}"));
    }

    public static string WriteIntoWardrobeJson(string wardrobeJson, IReadOnlyDictionary<string, string>? equipped)
    {
        var dict = DeserializeDictionary(wardrobeJson);
        var val = FormatValue(equipped);
        // An empty selection removes the key instead of storing an empty string.
        if (string.IsNullOrEmpty(val))
            dict.Remove(JsonKey);
        else
            dict[JsonKey] = val;
        // When no keys remain the result is the literal "{}".
        return dict.Count == 0 ? "{}" : JsonSerializer.Serialize(dict);
    }

    public static string StripFromWardrobeJson(string wardrobeJson)
    {
        if (string.IsNullOrWhiteSpace(wardrobeJson) || wardrobeJson == "{}") return "{}";
        var dict = DeserializeDictionary(wardrobeJson);
        dict.Remove(JsonKey);
        return dict.Count == 0 ? "{}" : JsonSerializer.Serialize(dict);
    }

    /// <summary>
    /// Returns true only when the key was present and removed.
    /// </summary>
    public static bool StripFromDictionary(IDictionary<string, string>? selection)
        => selection is not null && selection.Remove(JsonKey);

    /// <summary>
    /// If the source has no skill_skins entry, the target's entry is removed rather than kept.
    /// </summary>
    public static string PreserveSkillSkinsFrom(string targetWardrobeJson, string sourceWardrobeJson)
    {
        var equipped = ParseFromWardrobeJson(sourceWardrobeJson);
        return WriteIntoWardrobeJson(targetWardrobeJson, equipped);
    }

    private static Dictionary<string, string> DeserializeDictionary(string json)
    {
        // JSON "null" deserializes to null, and that also falls back to an empty map.
        if (string.IsNullOrWhiteSpace(json)) return new(StringComparer.Ordinal);
        try
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(json)
                   ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }
        catch (JsonException)
        {
            return new(StringComparer.Ordinal);
        }
    }
}
