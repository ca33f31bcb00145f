/*
 * Keeps an account's unlocked life skills and cultivation keys together in one JSON array of
 * strings. Every read and write passes names through NormalizeKey, which trims them and maps
 * case-insensitive aliases to one canonical spelling. Parse keeps any non-empty string, known or
 * not, and the category helpers and ToOrderedList narrow it afterwards. Serialize, used by
 * SetUnlocked, removes duplicates and sorts ordinally. SetAll keeps input order and replaces the
 * whole stored array.
 */
using System.Text.Encodings.Web;

namespace Lordemex.SharedLogic;

/// <summary>
/// 账套「状态解锁」：人物生活技能 + 人物/宠物修炼，JSON 数组。
/// </summary>
public static class AccountSkillUnlockHelper
{
    public const string DefaultUnlockedJson = "[]";

    // 功能类别
    public const string CategoryLife = "life";
    public const string CategoryCultivation = "cultivation";
    public const string CategoryAll = "all";

    /// <summary>人物修炼键。</summary>
    public static readonly IReadOnlyList<string> CharCultivationKeys = new[]
    {
        "Attack", "Magic", "Defense", "AntiMagic", "Hunt",
    };

    /// <summary>
    /// The four pet keys are also hard-coded in IsPetCultivationKey and, together with the
    /// character keys, repeated in AllCultivationKeys, so all three must change together.
    /// </summary>
    public static readonly IReadOnlyList<string> PetCultivationKeys = new[]
    {
        "AttackCtrl", "MagicCtrl", "DefenseCtrl", "AntiMagicCtrl",
    };

    public static readonly IReadOnlyList<string> AllLifeSkills = new[]
    {
        "强身术", "冥想", "强壮", "神速", "暗器技巧",
        "中药医理", "烹饪技巧", "打造技巧", "裁缝技巧",
        "炼金术", "淬灵之术", "养生之道", "健身术",
    };

    public static readonly IReadOnlyList<string> AllCultivationKeys = new[]
    {
        "Attack", "Magic", "Defense", "AntiMagic", "Hunt",
        "AttackCtrl", "MagicCtrl", "DefenseCtrl", "AntiMagicCtrl",
    };

    public static readonly IReadOnlyDictionary<string, string> CultivationDisplayNames = new Dictionary<string, string>(StringComparer.Ordinal)
    {
        ["Attack"] = "人物攻击修炼",
        ["Magic"] = "人物法术修炼",
        ["Defense"] = "人物防御修炼",
        ["AntiMagic"] = "人物抗法修炼",
        ["Hunt"] = "猎术修炼",
        ["AttackCtrl"] = "宠攻控制力",
        ["MagicCtrl"] = "宠法控制力",
        ["DefenseCtrl"] = "宠防控制力",
        ["AntiMagicCtrl"] = "宠抗法控制力",
    };

    private static readonly HashSet<string> LifeSkillSet = new(AllLifeSkills, StringComparer.Ordinal);
    private static readonly HashSet<string> CultivationKeySet = new(AllCultivationKeys, StringComparer.Ordinal);
    /// <summary>
    /// Lookup ignores case, so "attack" becomes "Attack" and "MAGICDEFENSE" becomes "AntiMagic".
    /// Names not listed pass through trimmed, with their case unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> KeyAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Attack"] = "Attack",
        ["Magic"] = "Magic",
        ["Defense"] = "Defense",
        ["AntiMagic"] = "AntiMagic",
        ["MagicDefense"] = "AntiMagic",
        ["Hunt"] = "Hunt",
        ["AttackCtrl"] = "AttackCtrl",
        ["MagicCtrl"] = "MagicCtrl",
        ["DefenseCtrl"] = "DefenseCtrl",
        ["AntiMagicCtrl"] = "AntiMagicCtrl",
        ["MagicDefenseCtrl"] = "AntiMagicCtrl",
        ["炼金技巧"] = "炼金术",
        ["淬灵技巧"] = "淬灵之术",
    };

    private static readonly System.Text.Json.JsonSerializerOptions JsonOpts = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>规范化修炼键（兼容别名）。</summary>
    public static string NormalizeKey(string? key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return string.Empty;

        var trimmed = key.Trim();
        // Unknown names are returned trimmed rather than rejected, so validity is decided by the
        // set checks, not here.
        return KeyAliases.TryGetValue(trimmed, out var canonical) ? canonical : trimmed;
    }

    public static bool IsValidLifeSkill(string? key) => LifeSkillSet.Contains(NormalizeKey(key));

    public static bool IsValidCultivation(string? key) => CultivationKeySet.Contains(NormalizeKey(key));

    /// <summary>
    /// Also true for aliases such as MagicDefenseCtrl, because normalization runs first.
    /// </summary>
    public static bool IsPetCultivationKey(string? key) =>
        NormalizeKey(key) is "AttackCtrl" or "MagicCtrl" or "DefenseCtrl" or "AntiMagicCtrl";

    public static string GetCultivationDisplayName(string? key)
    {
        var normalized = NormalizeKey(key);
        // A blank key gives an empty string; an unknown key gives its normalized form.
        return CultivationDisplayNames.TryGetValue(normalized, out var display) ? display : normalized;
    }

    /// <summary>解析用户解锁集合（生活技能 + 修炼混合键）。</summary>
    public static HashSet<string> Parse(string? json)
    {
        var set = new HashSet<string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(json))
            return set;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            // An object or scalar root yields an empty set, the same as malformed JSON.
            if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Array)
                return set;

            foreach (var el in doc.RootElement.EnumerateArray())
            {
                // Non-string elements are skipped. Strings that normalize to something unknown are
                // still kept, so they survive a SetUnlocked round trip.
                if (el.ValueKind != System.Text.Json.JsonValueKind.String)
                    continue;

                var normalized = NormalizeKey(el.GetString());
                if (!string.IsNullOrEmpty(normalized))
                    set.Add(normalized);
            }
        }
        catch
        {
            // ignore
        }

        return set;
    }

    public static HashSet<string> ParseLifeSkills(string? json)
    {
        var all = Parse(json);
        // IntersectWith narrows the freshly parsed set in place, using its ordinal comparer.
        all.IntersectWith(LifeSkillSet);
        return all;
    }

    public static HashSet<string> ParseCultivations(string? json)
    {
        var all = Parse(json);
        all.IntersectWith(CultivationKeySet);
        return all;
    }

    /// <summary>判断用户集合是否已解锁。</summary>
    public static bool IsUnlocked(string? json, string? key)
    {
        // This check ignores category, so a life skill and a cultivation key are checked the same
        // way.
        var normalized = NormalizeKey(key);
        if (string.IsNullOrEmpty(normalized))
            return false;

        return Parse(json).Contains(normalized);
    }

    public static bool IsUnlocked(IReadOnlyCollection<string>? unlocked, string? key)
    {
        if (unlocked == null || unlocked.Count == 0)
            return false;

        var normalized = NormalizeKey(key);
        if (string.IsNullOrEmpty(normalized))
            return false;

        // Each stored entry is normalized too, so a raw collection holding "magicdefense" matches
        // the key "AntiMagic".
        foreach (var u in unlocked)
        {
            if (string.Equals(NormalizeKey(u), normalized, StringComparison.Ordinal))
                return true;
        }

        return false;
    }

    public static bool IsLifeSkillUnlocked(string? json, string? skillName)
    {
        var normalized = NormalizeKey(skillName);
        // The name must be a known life skill as well as stored, so an unknown name stored in the
        // array still reads as locked.
        return LifeSkillSet.Contains(normalized) && Parse(json).Contains(normalized);
    }

    public static bool IsCultivationUnlocked(string? json, string? key)
    {
        var normalized = NormalizeKey(key);
        return CultivationKeySet.Contains(normalized) && Parse(json).Contains(normalized);
    }

    /// <summary>写入单项解锁状态。</summary>
    public static string SetUnlocked(string? json, string? key, bool unlocked)
    {
        // A blank key changes nothing, but Serialize still sorts the output and removes
        // duplicates.
        var set = Parse(json);
        var normalized = NormalizeKey(key);
        if (!string.IsNullOrEmpty(normalized))
        {
            if (unlocked)
                set.Add(normalized);
            else
                set.Remove(normalized);
        }

        return Serialize(set);
    }

    /// <summary>写入指定 key 集合（生活技能或修炼）。</summary>
    public static string SetAll(IEnumerable<string>? keys, bool unlocked)
    {
        // No existing JSON is read, so the result replaces the whole array. SetAllLifeSkills(true)
        // yields only the 13 life skills with no cultivation keys, and any call with false yields
        // an empty array.
        if (!unlocked || keys == null)
            return DefaultUnlockedJson;

        var list = new List<string>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var raw in keys)
        {
            var k = NormalizeKey(raw);
            if (!string.IsNullOrEmpty(k) && seen.Add(k))
                list.Add(k);
        }

        // Unlike Serialize, the list is written in input order, not sorted.
        return System.Text.Json.JsonSerializer.Serialize(list, JsonOpts);
    }

    public static string SetAllLifeSkills(bool unlocked) => SetAll(AllLifeSkills, unlocked);

    public static string SetAllCultivations(bool unlocked) => SetAll(AllCultivationKeys, unlocked);

    public static List<string> ToOrderedList(string? json, IReadOnlyList<string> canonicalOrder)
    {
        var set = Parse(json);
        var list = new List<string>(set.Count);
        // Output follows canonicalOrder and drops stored entries absent from it. Entries in
        // canonicalOrder are compared exactly, so they must use canonical spellings.
        foreach (var skill in canonicalOrder)
        {
            if (set.Contains(skill))
                list.Add(skill);
        }

        return list;
    }

    public static string Serialize(IEnumerable<string>? keys)
    {
        if (keys == null)
            return DefaultUnlockedJson;

        var list = new List<string>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var raw in keys)
        {
            var k = NormalizeKey(raw);
            if (!string.IsNullOrEmpty(k) && seen.Add(k))
                list.Add(k);
        }

        // Ordinal sorting makes the same set always serialize to the same string, e.g.
        // ["强身术","attack","Magic"] becomes ["Attack","Magic","强身术"].
        list.Sort(StringComparer.Ordinal);
        return System.Text.Json.JsonSerializer.Serialize(list, JsonOpts);
    }
}
