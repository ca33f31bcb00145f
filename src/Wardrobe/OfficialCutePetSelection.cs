using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Wardrobe;

/// <summary>
/// Cute pet slot stored in wardrobe_data["cute_pet"]. A stored value is read in two shapes:
///   - bare integer (e.g. {"cute_pet": 5}) — the shape is equipped with no name,
///     visible, default level and stamina.
///   - storage object (e.g. {"cute_pet": "{\"shape_id\":5,\"name\":\"小喵\",
///     \"visible\":true,\"level\":3,\"stamina\":80}"}).
///
/// ShapeId == 0 means "no cute pet selected".
/// </summary>
public static class OfficialCutePetSelection
{
    public const string JsonKey = "cute_pet";

    /// <summary>Default level when a stored entry omits the field.</summary>
    public const int DefaultLevel = 1;

    /// <summary>Default stamina when a stored entry omits the field; also the stamina upper bound.</summary>
    public const int DefaultStamina = 100;

    /// <summary>
    /// Name may be null here; Normalize turns it into a trimmed empty or non-empty string.
    /// </summary>
    public readonly record struct State(int ShapeId, string? Name, bool Visible, int Level = DefaultLevel, int Stamina = DefaultStamina)
    {
        public bool IsEquipped => ShapeId > 0;
    }

    public static State Empty => new(0, string.Empty, false, DefaultLevel, DefaultStamina);

    /// <summary>
    /// Normalises level/stamina with official clamps, but never changes visual attributes.
    /// </summary>
    public static State Normalize(State state)
    {
        // Any non-positive shape collapses to Empty, dropping name, visibility and level.
        if (state.ShapeId <= 0)
        {
            return Empty;
        }

        // Level has no upper bound; zero or negative falls back to 1. Stamina is clamped to
        // 0..100, so 150 becomes 100 and -5 becomes 0.
        int level = state.Level > 0 ? state.Level : DefaultLevel;
        int stamina = Math.Clamp(state.Stamina, 0, DefaultStamina);
        string name = (state.Name ?? string.Empty).Trim();
        return new State(state.ShapeId, name, state.Visible, level, stamina);
    }

    public static bool TryParseValue(string? raw, out State state)
    {
        state = Empty;
        if (string.IsNullOrWhiteSpace(raw))
        {
            return false;
        }

        string trimmed = raw.Trim();
        // Only the exact text "0" is the sentinel; "00" or "-1" reach the integer branch and fail
        // its positive check.
        if (trimmed == "0")
        {
            // canonical "not equipped" sentinel — same answer as not-having-the-key.
            return false;
        }

        // A string starting with '{' is always treated as the object shape; if its JSON is
        // malformed the value is rejected, with no fallback to the integer shape.
        if (trimmed.StartsWith('{'))
        {
            try
            {
                // Missing level or stamina deserialise as null and take the defaults; a missing
                // visible field becomes false.
                var parsed = JsonSerializer.Deserialize<StoragePayload>(trimmed);
                if (parsed is null || parsed.ShapeId <= 0)
                {
                    return false;
                }

                state = Normalize(new State(
                    parsed.ShapeId,
                    parsed.Name ?? string.Empty,
                    parsed.Visible,
                    parsed.Level ?? DefaultLevel,
                    parsed.Stamina ?? DefaultStamina));
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        // A bare positive integer equips that shape, visible, without a name and with default level/stamina.
        if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out int bareShapeId) && bareShapeId > 0)
        {
            state = new State(bareShapeId, string.Empty, true, DefaultLevel, DefaultStamina);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Formats the cute_pet value: an empty value unequips the slot, while an equipped state is
    /// always serialised as a JSON object with shape_id/name/visible/level/
    /// stamina so name/visibility/level survive the round trip. The decoder
    /// (TryParseValue) accepts the same shape.
    /// </summary>
    public static string FormatValue(State state)
    {
        var normalized = Normalize(state);
        if (!normalized.IsEquipped)
        {
            return string.Empty;
        }

        var payload = new StoragePayload
        {
            ShapeId = normalized.ShapeId,
            Name = normalized.Name,
            Visible = normalized.Visible,
            Level = normalized.Level,
            Stamina = normalized.Stamina,
        };
        // The output is a JSON string that WriteIntoWardrobeJson stores as a string value, so it
        // ends up double-encoded inside the record.
        return JsonSerializer.Serialize(payload);
    }

    public static State ParseFromWardrobeJson(string? wardrobeJson)
    {
        var root = ParseJsonObject(wardrobeJson);
        if (root is null || !root.TryGetPropertyValue(JsonKey, out JsonNode? node) || node is null)
        {
            return Empty;
        }

        string raw;
        if (node is JsonValue value)
        {
            // The object shape is stored as a JSON string, so the string check comes before the
            // integer check.
            if (value.TryGetValue<string>(out string? str) && str is not null)
            {
                raw = str;
            }
            else if (value.TryGetValue<int>(out int parsedId))
            {
                raw = parsedId.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                raw = node.ToString();
            }
        }
        else if (node is JsonObject objectNode)
        {
            // An embedded object (not string-encoded) is also accepted by serialising it back to
            // text.
            raw = objectNode.ToJsonString();
        }
        else
        {
            raw = node.ToString();
        }

        return TryParseValue(raw, out var state) ? state : Empty;
    }

    /// <summary>
    /// Writes the cute_pet slot into an existing wardrobe-shaped JSON object.
    /// Mirrors OfficialBubbleFrameSelection.WriteIntoWardrobeJson: a non-equipped
    /// state (ShapeId &lt;= 0) writes the empty sentinel when writeEmptySentinel is set,
    /// otherwise the key is removed.
    /// </summary>
    public static string WriteIntoWardrobeJson(string? wardrobeJson, State state, bool writeEmptySentinel = false)
    {
        var root = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        string value = FormatValue(state);
        if (string.IsNullOrEmpty(value))
        {
            if (writeEmptySentinel)
            {
                root[JsonKey] = string.Empty;
            }
            else
            {
                _ = root.Remove(JsonKey);
            }
        }
        else
        {
            root[JsonKey] = value;
        }

        // An empty object always comes back as the literal "{}".
        return root.Count == 0 ? "{}" : root.ToJsonString();
    }

    public static string StripFromWardrobeJson(string? wardrobeJson)
    {
        var root = ParseJsonObject(wardrobeJson);
        if (root is null)
        {
            // Input that is not a JSON object is returned trimmed and unchanged.
            return string.IsNullOrWhiteSpace(wardrobeJson) ? "{}" : wardrobeJson.Trim();
        }

        if (!root.Remove(JsonKey))
        {
            return root.Count == 0 ? "{}" : root.ToJsonString();
        }

        return root.Count == 0 ? "{}" : root.ToJsonString();
    }

    public static bool StripFromDictionary(IDictionary<string, string> selection)
        => selection is not null && selection.Remove(JsonKey);

    public static string PreserveCutePetFrom(string? targetWardrobeJson, string? sourceWardrobeJson)
    {
        var source = ParseFromWardrobeJson(sourceWardrobeJson);
        // A missing or unequipped source pet removes the pet from the target.
        if (!source.IsEquipped)
        {
            return StripFromWardrobeJson(targetWardrobeJson);
        }

        return WriteIntoWardrobeJson(targetWardrobeJson, source, writeEmptySentinel: false);
    }

    private static JsonObject? ParseJsonObject(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        try
        {
            return JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private sealed class StoragePayload
    {
        [JsonPropertyName("shape_id")]
        public int ShapeId { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("visible")]
        public bool Visible { get; set; }

        [JsonPropertyName("level")]
        public int? Level { get; set; }

        [JsonPropertyName("stamina")]
        public int? Stamina { get; set; }
    }
}
