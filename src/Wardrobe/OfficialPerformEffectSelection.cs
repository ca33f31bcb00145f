/*
 * Stores two optional effect choices, cast and attack, as string values under cast_effect and
 * attack_effect in a wardrobe JSON object. A value is either a bare positive Sid or
 * Sid:Hue:HsIndex, with Hue from 0 to 255 and HsIndex from 0 to 5. TryParseValue validates that
 * form, and FormatValue produces it. The JSON methods parse the text as a JsonObject, change only
 * those two keys through WriteSlot or Remove, and serialize the result, leaving other properties
 * in place. Unparsable or non-object JSON reads as no choices and is replaced by a new object on
 * write.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.Wardrobe;

/// <summary>
/// 合适特效选择：值格式为 Sid:Hue:A，如 <c>1005</c> 或 <c>1005:0:2</c>（范围 0–255 / 0–5）。
/// </summary>
public static class OfficialPerformEffectSelection
{
    public const string CastJsonKey = "cast_effect";
    public const string AttackJsonKey = "attack_effect";

    public const int MinHue = 0;
    public const int MaxHue = 255;
    public const int MinHsIndex = 0;
    public const int MaxHsIndex = 5;

    /// <summary>
    /// The default Choice has Sid 0, so default is used throughout to mean "not equipped".
    /// </summary>
    public readonly record struct Choice(int Sid, int Hue = 0, int HsIndex = 0)
    {
        public bool IsEquipped => Sid > 0;
    }

    public readonly record struct State(Choice Cast, Choice Attack)
    {
        public static State Empty => new(default, default);

        public bool HasAny => Cast.IsEquipped || Attack.IsEquipped;
    }

    public static bool IsPerformEffectKey(string key)
        => string.Equals(key, CastJsonKey, StringComparison.Ordinal)
           || string.Equals(key, AttackJsonKey, StringComparison.Ordinal);

    /// <summary>解析 <c>Sid</c> 或 <c>Sid:Hue:A</c>。</summary>
    public static bool TryParseValue(string raw, out Choice choice)
    {
        choice = default;
        if (string.IsNullOrWhiteSpace(raw)) return false;
        var s = raw.Trim();
        var parts = s.Split(':', StringSplitOptions.TrimEntries);
        // Only one or three parts are accepted, so "1005:3" fails, while "1005 : 0 : 2" passes
        // because each part is trimmed.
        if (parts.Length is not (1 or 3)) return false;
        // Sid must be positive, so "0" and "-3" fail; on any failure choice stays default.
        if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var sid)
            || sid <= 0)
            return false;

        var hue = 0;
        var idx = 0;
        if (parts.Length == 3)
        {
            // A value out of range fails instead of being clamped: "1005:256:0" is rejected.
            if (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out hue)
                || (hue < MinHue || hue > MaxHue))
                return false;
            if (!int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out idx)
                || (idx < MinHsIndex || idx > MaxHsIndex))
                return false;
        }

        choice = new Choice(sid, hue, idx);
        return true;
    }

    /// <summary>格式化为单字段值；未装备（Sid≤0）返回空串。</summary>
    public static string FormatValue(Choice choice)
    {
        if (choice.Sid <= 0) return string.Empty;
        // Here values are clamped rather than rejected. Choice(1005, 300, 9) gives "1005:255:5",
        // Choice(1005, 0, 0) gives "1005", and Choice(1005, 0, 2) gives "1005:0:2".
        var hue = Math.Clamp(choice.Hue, MinHue, MaxHue);
        var hsIdx = Math.Clamp(choice.HsIndex, MinHsIndex, MaxHsIndex);
        return hue == 0 && hsIdx == 0
            ? choice.Sid.ToString(CultureInfo.InvariantCulture)
            : string.Create(
                CultureInfo.InvariantCulture,
                $"{choice.Sid}:{hue}:{hsIdx}");
    }

    /// <summary>从补丁器 chars[i] 取 <c>cast_effect</c> / <c>attack_effect</c>。</summary>
    public static State ParseFromWardrobeJson(string wardrobeJson)
    {
        var obj = ParseJsonObject(wardrobeJson);
        if (obj is null) return State.Empty;
        // Each slot is read on its own, so a missing or invalid cast value does not stop the
        // attack value from being read.
        var cast = TryReadSlot(obj, CastJsonKey, out var c) ? c : default;
        var attack = TryReadSlot(obj, AttackJsonKey, out var a) ? a : default;
        return new State(cast, attack);
    }

    /// <summary>写入两个特效键；某字段未装备时移除对应 key。</summary>
    public static string WriteIntoWardrobeJson(string wardrobeJson, State state)
    {
        // An invalid or non-object input is replaced by an empty object, so its old content is not
        // carried over.
        var obj = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        WriteSlot(obj, CastJsonKey, state.Cast);
        WriteSlot(obj, AttackJsonKey, state.Attack);
        return obj.Count == 0 ? "{}" : obj.ToJsonString();
    }

    /// <summary>仅覆盖/移除指定技能槽（<paramref name="slotJsonKey"/> 须为 <see cref="CastJsonKey"/> 或 <see cref="AttackJsonKey"/>）。</summary>
    public static string WriteSlotIntoWardrobeJson(string wardrobeJson, string slotJsonKey, Choice choice)
    {
        // Rejects any key other than the two effect keys, so this method cannot change unrelated
        // properties.
        if (!IsPerformEffectKey(slotJsonKey))
            throw new ArgumentException("无效的特效存档键: " + slotJsonKey, nameof(slotJsonKey));
        var obj = ParseJsonObject(wardrobeJson) ?? new JsonObject();
        WriteSlot(obj, slotJsonKey, choice);
        return obj.Count == 0 ? "{}" : obj.ToJsonString();
    }

    /// <summary>从补丁器 wardrobe 字典移除 <c>cast_effect</c> / <c>attack_effect</c>。</summary>
    public static string StripFromWardrobeJson(string wardrobeJson)
    {
        // Trim lets "{ }" with surrounding whitespace take the shortcut, but inner spacing such as
        // "{ }" still goes through parsing.
        if (string.IsNullOrWhiteSpace(wardrobeJson) || wardrobeJson.Trim() == "{}") return "{}";
        var obj = ParseJsonObject(wardrobeJson);
        if (obj is null) return "{}";
        obj.Remove(CastJsonKey);
        obj.Remove(AttackJsonKey);
        return obj.Count == 0 ? "{}" : obj.ToJsonString();
    }

    public static bool StripFromDictionary(IDictionary<string, string>? selection)
    {
        if (selection is null) return false;
        // Both removals run before combining, so the second key is removed even when the first was
        // found.
        var a = selection.Remove(CastJsonKey);
        var b = selection.Remove(AttackJsonKey);
        return a || b;
    }

    /// <summary>将源衣柜中的特效键写入目标 JSON。</summary>
    public static string PreservePerformEffectsFrom(string targetWardrobeJson, string sourceWardrobeJson)
    {
        // A source with neither key clears both keys in the target.
        var state = ParseFromWardrobeJson(sourceWardrobeJson);
        return WriteIntoWardrobeJson(targetWardrobeJson, state);
    }

    private static bool TryReadSlot(JsonObject obj, string key, out Choice choice)
    {
        choice = default;
        if (!obj.TryGetPropertyValue(key, out var node) || node is null) return false;
        string? s;
        // Accepts either a JSON number (1005 becomes "1005") or a string. Any other node kind
        // leaves s null, and TryParseValue rejects null as blank.
        if (node is JsonValue v && v.TryGetValue(out int i))
            s = i.ToString(CultureInfo.InvariantCulture);
        else if (node is JsonValue str && str.TryGetValue(out string? t))
            s = t;
        else
            s = null;
        return TryParseValue(s!, out choice);
    }

    private static void WriteSlot(JsonObject obj, string key, Choice choice)
    {
        // Values are always written back as JSON strings, even when the bare Sid is numeric.
        var val = FormatValue(choice);
        if (string.IsNullOrEmpty(val))
            obj.Remove(key);
        else
            obj[key] = val;
    }

    private static JsonObject? ParseJsonObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return null;
        try
        {
            // Arrays and scalars fail the cast and give null, as malformed text does through the
            // catch.
            return JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
