/*
 * Converts the skill_skins slot between its comma-separated "eid:imgid" text and a dictionary
 * keyed by eid, and writes or removes that slot in a wardrobe JSON object. Parse and FormatValue
 * are the text codec; the JSON methods load the record through ParseJsonObject, call the codec and
 * re-serialise it with the other keys kept. PreserveSkillSkinsFrom copies the source's selection
 * onto the target and removes the key there when the source has none.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.Wardrobe;

/// <summary>
/// wardrobe_data["skill_skins"] 中技能皮肤选择的读写。
/// 值格式为 "eid:imgid" 经 ',' 相连，例如 "2103:1,2610:2"。
/// </summary>
public static class OfficialSkillSkinSelection
{
    public const string JsonKey = "skill_skins";

    public static Dictionary<string, string> Parse(string? csv)
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(csv))
        {
            return result;
        }

        string[] parts = csv.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (string part in parts)
        {
            int colon = part.IndexOf(':');
            // Skips entries with no colon, an empty eid or an empty imgid: "2103:1,:5,2610,2610:2"
            // yields {2103:1, 2610:2}.
            if (colon <= 0 || colon >= part.Length - 1)
            {
                continue;
            }

            string eid = part[..colon].Trim();
            string imgid = part[(colon + 1)..].Trim();
            if (eid.Length > 0 && imgid.Length > 0)
            {
                // A repeated eid keeps its last value: "1:a,1:b" maps "1" to "b".
                result[eid] = imgid;
            }
        }

        return result;
    }

    public static Dictionary<string, string> ParseFromWardrobeJson(string? wardrobeJson)
    {
        var selection = ParseJsonObject(wardrobeJson);
        // Only a JSON string value is parsed; a number or object in the slot yields an empty
        // dictionary.
        return selection is not null && selection.TryGetPropertyValue(JsonKey, out JsonNode? node) && node is JsonValue value && value.TryGetValue(out string? raw)
            ? Parse(raw)
            : new Dictionary<string, string>(StringComparer.Ordinal);
    }

    public static string FormatValue(IReadOnlyDictionary<string, string>? equipped)
    {
        if (equipped is null || equipped.Count == 0)
        {
            return string.Empty;
        }

        // Blank keys or values are dropped, numeric eids sort ascending and others follow
        // ordinally: {"2610":"2","x":"9","2103":"1"} becomes "2103:1,2610:2,x:9".
        return string.Join(",", equipped
            .Where(kv => !string.IsNullOrWhiteSpace(kv.Key) && !string.IsNullOrWhiteSpace(kv.Value))
            .OrderBy(kv => int.TryParse(kv.Key, out int n) ? n : int.MaxValue)
            .ThenBy(kv => kv.Key, StringComparer.Ordinal)
            .Select(kv => kv.Key.Trim() + ":" + kv.Value.Trim()));
    }

    public static string WriteIntoWardrobeJson(string? wardrobeJson, IReadOnlyDictionary<string, string> equipped)
    {
        var selection = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        string value = FormatValue(equipped);
        if (string.IsNullOrEmpty(value))
        {
            // An empty selection removes the key; no empty-string sentinel is written.
            _ = selection.Remove(JsonKey);
        }
        else
        {
            selection[JsonKey] = value;
        }

        return selection.ToJsonString();
    }

    public static string StripFromWardrobeJson(string? wardrobeJson)
    {
        // Blank input or exactly "{}" returns "{}" without parsing.
        if (string.IsNullOrWhiteSpace(wardrobeJson) || wardrobeJson == "{}")
        {
            return "{}";
        }

        // Malformed or non-object input is replaced by an empty object, so the result is "{}".
        var selection = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        _ = selection.Remove(JsonKey);
        return selection.ToJsonString();
    }

    public static bool StripFromDictionary(IDictionary<string, string> selection)
        => selection is not null && selection.Remove(JsonKey);

    public static string PreserveSkillSkinsFrom(string? targetWardrobeJson, string? sourceWardrobeJson)
    {
        // An empty or unreadable source slot produces an empty dictionary, which removes the key
        // from the target.
        var equipped = ParseFromWardrobeJson(sourceWardrobeJson);
        return WriteIntoWardrobeJson(targetWardrobeJson, equipped);
    }

    private static JsonObject? ParseJsonObject(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        try
        {
            // The record is read as a JSON object, so the other wardrobe slots (numbers or strings)
            // are kept when the skill_skins key is written or stripped.
            return JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
