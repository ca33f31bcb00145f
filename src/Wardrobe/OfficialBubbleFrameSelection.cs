/*
 * Reads and writes the bubble-frame slot of a wardrobe JSON object, holding a frame id and an
 * optional hue. TryParseValue and FormatValue form the codec for the slot text, and both consult
 * OfficialBubbleFrameCatalog, so only catalogued ids survive and a hue is kept only where the
 * entry allows colour. The JSON-level methods load the record through ParseJsonObject, call the
 * codec and re-serialise it with other keys kept. PreserveBubbleFrameFrom copies the source
 * record's choice onto the target, or removes the target's key when the source has no valid
 * choice.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Lordemex.SharedLogic.Visual;

namespace Lordemex.SharedLogic.Wardrobe;

/// <summary>
/// Official web client's chat bubble selector.
/// In the official frontend this lives inside LordeMex's own wardrobe_data JSON object
/// under the key "chat_bubble",
/// the value being either an integer (plain bubble frame imgid) or a string "eid:hue_degree".
/// </summary>
public static class OfficialBubbleFrameSelection
{
    public const string JsonKey = "chat_bubble";

    public readonly record struct Choice(int Eid, int HueDegrees)
    {
        public bool IsDefault => Eid <= 0;
    }

    public static Choice Empty => new(0, 0);

    /// <summary>
    /// C# remainder keeps the sign: -30 gives -30, then +360 gives 330; 725 gives 5.
    /// </summary>
    public static int NormalizeHue(int hueDegrees)
    {
        int normalized = hueDegrees % 360;
        return normalized < 0 ? normalized + 360 : normalized;
    }

    /// <summary>
    /// Accepts the bare Eid / Eid:Hue value shape used by the official chat_bubble slot.
    /// </summary>
    public static bool TryParseValue(string? raw, out Choice choice)
    {
        choice = Empty;
        if (string.IsNullOrWhiteSpace(raw))
        {
            return false;
        }

        string value = raw.Trim();
        int separator = value.IndexOf(':');
        // "12:90" yields eid "12"; without a colon the whole value is the id. A hue part that
        // fails to parse leaves hue 0 and still succeeds.
        string eidPart = separator >= 0 ? value[..separator] : value;
        if (!int.TryParse(eidPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out int eid) || eid <= 0)
        {
            return false;
        }

        // Only ids known to the frame catalog are accepted.
        if (!OfficialBubbleFrameCatalog.TryGet(eid, out var entry))
        {
            return false;
        }

        int hue = 0;
        if (separator >= 0 && int.TryParse(value[(separator + 1)..], NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedHue))
        {
            // A hue is discarded when the catalog entry disallows colour.
            hue = entry.AllowColor ? NormalizeHue(parsedHue) : 0;
        }

        choice = new Choice(eid, hue);
        return true;
    }

    public static string FormatValue(int eid, int hueDegrees = 0)
    {
        if (eid <= 0 || !OfficialBubbleFrameCatalog.TryGet(eid, out var entry))
        {
            return string.Empty;
        }

        int hue = entry.AllowColor ? NormalizeHue(hueDegrees) : 0;
        // Hue 0 is written as the bare id, so "12" and "12:0" store identically; (12, -30) with
        // colour allowed becomes "12:330".
        return hue == 0
            ? eid.ToString(CultureInfo.InvariantCulture)
            : eid.ToString(CultureInfo.InvariantCulture) + ":" + hue.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True whenever the key exists, even holding the empty sentinel or an invalid value that
    /// ParseFromWardrobeJson turns into Empty.
    /// </summary>
    public static bool HasExplicitEntry(string? wardrobeJson)
    {
        var root = ParseJsonObject(wardrobeJson);
        return root is not null && root.ContainsKey(JsonKey);
    }

    public static Choice ParseFromWardrobeJson(string? wardrobeJson)
    {
        var root = ParseJsonObject(wardrobeJson);
        if (root is null || !root.TryGetPropertyValue(JsonKey, out JsonNode? node) || node is null)
        {
            return Empty;
        }

        string raw;
        // A JSON integer such as 12 becomes "12"; any other node goes through ToString and then
        // the same parser.
        if (node is JsonValue value && value.TryGetValue<int>(out int parsedEid))
        {
            raw = parsedEid.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            raw = node.ToString();
        }

        return TryParseValue(raw, out var choice) ? choice : Empty;
    }

    /// <summary>
    /// Writes the chat_bubble slot into an existing wardrobe-shaped JSON object.
    /// </summary>
    public static string WriteIntoWardrobeJson(string? wardrobeJson, int eid, int hueDegrees = 0, bool writeEmptySentinel = false)
    {
        // Blank, malformed or non-object input starts a fresh object, so its previous content is
        // not carried over.
        var root = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        string value = FormatValue(eid, hueDegrees);
        if (string.IsNullOrEmpty(value))
        {
            // The sentinel keeps the key with an empty string, which HasExplicitEntry still
            // reports as present.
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

        return root.ToJsonString();
    }

    public static string StripFromWardrobeJson(string? wardrobeJson)
    {
        var root = ParseJsonObject(wardrobeJson);
        if (root is null)
        {
            // Input that is not a JSON object is returned trimmed and otherwise unchanged; blank
            // input becomes "{}".
            return string.IsNullOrWhiteSpace(wardrobeJson) ? "{}" : wardrobeJson.Trim();
        }

        // Whether or not the key existed, the object is serialised again, so the input's
        // whitespace is not kept.
        if (!root.Remove(JsonKey))
        {
            return root.ToJsonString();
        }

        return root.ToJsonString();
    }

    public static bool StripFromDictionary(IDictionary<string, string> selection)
        => selection is not null && selection.Remove(JsonKey);

    public static string PreserveBubbleFrameFrom(string? targetWardrobeJson, string? sourceWardrobeJson)
    {
        // An unknown id or unparseable source value counts as no choice and strips the target.
        var source = ParseFromWardrobeJson(sourceWardrobeJson);
        if (source.IsDefault)
        {
            return StripFromWardrobeJson(targetWardrobeJson);
        }

        return WriteIntoWardrobeJson(targetWardrobeJson, source.Eid, source.HueDegrees, writeEmptySentinel: false);
    }

    private static JsonObject? ParseJsonObject(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        try
        {
            // A valid non-object document, such as an array, yields null through the cast;
            // malformed text yields null through the catch.
            return JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
