/*
 * Keeps per-account feature switches as a JSON object that maps six fixed keys to booleans. Parse
 * starts from an all-false map of every known key. It then overlays only known keys whose values
 * are JSON true or false, so blank, malformed or non-object input and unknown keys all read as
 * off. Set, SetAll and Serialize write through ToEffectiveDictionary, so the JSON they produce
 * holds exactly the six known keys. Lookup helpers trim the key and compare ordinally, which is
 * case-sensitive.
 */
using System.Text.Encodings.Web;

namespace Lordemex.SharedLogic;

/// <summary>
/// 账套「个性化配置」开关（JSON 对象，键 → bool）。
/// </summary>
public static class AccountFeaturePermissionKeys
{
    /// <summary>
    /// Parses to the all-false map, the same as blank input.
    /// </summary>
    public const string DefaultJson = "{}";

    public const string JinyiXiangrui = "jinyi_xiangrui";
    public const string MountOrnament = "mount_ornament";
    public const string PetJinyi = "pet_jinyi";
    public const string ChildJinyi = "child_jinyi";
    public const string ChatBubbleSkin = "chat_bubble_skin";
    public const string SkillSkin = "skill_skin";

    /// <summary>固定顺序。</summary>
    public static readonly IReadOnlyList<string> AllKeys = new[]
    {
        JinyiXiangrui,
        MountOrnament,
        PetJinyi,
        ChildJinyi,
        ChatBubbleSkin,
        SkillSkin,
    };

    /// <summary>
    /// Holds the same key and name pairs as OrderedEntries, so a change to one must be repeated in
    /// the other.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> DisplayNames = new Dictionary<string, string>(StringComparer.Ordinal)
    {
        [JinyiXiangrui] = "锦衣祥瑞",
        [MountOrnament] = "坐骑饰品",
        [PetJinyi] = "宠物锦衣",
        [ChildJinyi] = "孩子锦衣",
        [ChatBubbleSkin] = "发言气泡皮肤",
        [SkillSkin] = "技能皮肤",
    };

    public static readonly IReadOnlyList<(string Key, string DisplayName)> OrderedEntries = new[]
    {
        (JinyiXiangrui, "锦衣祥瑞"),
        (MountOrnament, "坐骑饰品"),
        (PetJinyi, "宠物锦衣"),
        (ChildJinyi, "孩子锦衣"),
        (ChatBubbleSkin, "发言气泡皮肤"),
        (SkillSkin, "技能皮肤"),
    };

    private static readonly HashSet<string> ValidKeySet = new(AllKeys, StringComparer.Ordinal);
    /// <summary>
    /// Relaxed escaping writes non-ASCII characters as they are rather than as escape sequences.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonOpts = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>是否为已知功能键。</summary>
    public static bool IsValidKey(string? key) =>
        !string.IsNullOrWhiteSpace(key) && ValidKeySet.Contains(key.Trim());

    /// <summary>展示名；未知键返回原字符串。</summary>
    public static string GetDisplayName(string? key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return string.Empty;

        // A trimmed unknown key comes back as given, e.g. " foo " returns "foo".
        var k = key.Trim();
        return DisplayNames.TryGetValue(k, out var name) ? name : k;
    }

    /// <summary>解析为与 <see cref="AllKeys"/> 完全一致的键集；缺省 false。</summary>
    public static Dictionary<string, bool> Parse(string? json)
    {
        var map = CreateAllFalse();
        if (string.IsNullOrWhiteSpace(json))
            return map;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object)
                return map;

            // JSON property names are matched exactly without trimming, so " pet_jinyi" is
            // skipped. If a name repeats, the later boolean wins.
            foreach (var prop in doc.RootElement.EnumerateObject())
            {
                if (!ValidKeySet.Contains(prop.Name))
                    continue;

                // Numbers, null and strings such as "true" are ignored, leaving the baseline false
                // or a value set by an earlier duplicate.
                if (prop.Value.ValueKind == System.Text.Json.JsonValueKind.True)
                    map[prop.Name] = true;
                else if (prop.Value.ValueKind == System.Text.Json.JsonValueKind.False)
                    map[prop.Name] = false;
            }
        }
        catch
        {
            // 保留全 false
        }

        return map;
    }

    /// <summary>展平为完整字典（未知键已剔除，与 <see cref="Parse"/> 相同）。</summary>
    public static Dictionary<string, bool> ToEffectiveDictionary(string? json) => Parse(json);

    /// <summary>从宽字典得到效果展开字典。</summary>
    public static Dictionary<string, bool> ToEffectiveDictionary(
        IReadOnlyDictionary<string, bool>? map)
    {
        // Copies only the six known keys, looked up with the incoming map's own comparer. Extra
        // entries are dropped and missing ones stay false.
        var result = CreateAllFalse();
        if (map == null)
            return result;

        foreach (var key in AllKeys)
        {
            if (map.TryGetValue(key, out var v))
                result[key] = v;
        }

        return result;
    }

    /// <summary>键是否开启。</summary>
    public static bool IsEnabled(string? json, string? key)
    {
        // Parses the whole JSON on every call. When checking several keys, parse once and use the
        // dictionary overload.
        if (!IsValidKey(key))
            return false;

        var map = Parse(json);
        return map.TryGetValue(key!.Trim(), out var v) && v;
    }

    public static bool IsEnabled(IReadOnlyDictionary<string, bool>? map, string? key)
    {
        if (map == null || !IsValidKey(key))
            return false;

        // A known key missing from the map counts as off.
        return map.TryGetValue(key!.Trim(), out var v) && v;
    }

    /// <summary>写入单键。</summary>
    public static string Set(string? json, string? key, bool enabled)
    {
        // The result is rebuilt from the parse even when the key is invalid, so the input comes
        // back normalized, e.g. {"foo":true} becomes all six keys set to false.
        var map = Parse(json);
        if (IsValidKey(key))
            map[key!.Trim()] = enabled;

        return Serialize(map);
    }

    /// <summary>全部键置为 <paramref name="enabled"/>。</summary>
    public static string SetAll(bool enabled)
    {
        // Ignores any stored JSON, so every known key gets the same value.
        var map = new Dictionary<string, bool>(AllKeys.Count, StringComparer.Ordinal);
        foreach (var key in AllKeys)
            map[key] = enabled;

        return Serialize(map);
    }

    public static string Serialize(IReadOnlyDictionary<string, bool> map)
    {
        var effective = ToEffectiveDictionary(map);
        return System.Text.Json.JsonSerializer.Serialize(effective, JsonOpts);
    }

    private static Dictionary<string, bool> CreateAllFalse()
    {
        var map = new Dictionary<string, bool>(AllKeys.Count, StringComparer.Ordinal);
        foreach (var key in AllKeys)
            map[key] = false;

        return map;
    }
}
