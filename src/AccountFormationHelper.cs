/*
 * Keeps an account's learned battle formations as a JSON object that maps formation name to level.
 * Parse and Serialize both pin the normal formation at level 0 and keep only the ten special
 * formations, with levels clamped to 0..20. LearnOrUpgrade and SetLevel each parse, change one
 * entry and reserialize into that shape. ResolveEffectiveBattleFormation picks the formation used
 * in battle from party size and the learned set. ScaleForLevel and ApplyScale then turn that
 * formation's level into a scaled coefficient.
 */
using System.Text.Encodings.Web;

namespace Lordemex.SharedLogic;

/// <summary>
/// 账套「已学阵法」：JSON object，阵法名 → 等级（0~20）。「普通」恒为 0 不可升级。
/// </summary>
public static class AccountFormationHelper
{
    public const string NormalFormation = "普通";

    /// <summary>缺省（仅普通阵）。</summary>
    public const string DefaultJson = "{\"普通\":0}";

    public const int MinLevel = 0;
    public const int MaxLevel = 20;

    /// <summary>队伍上场角色数至少 5 人才可生效特殊阵法。</summary>
    public const int MinPartyCountForSpecialFormation = 5;
    public const int GuiguziItemId = 21492;

    public static readonly IReadOnlyList<string> SpecialFormations = new[]
    {
        "天覆阵", "地载阵", "风扬阵", "云垂阵", "龙飞阵",
        "虎翼阵", "鸟翔阵", "蛇蟠阵", "鹰啸阵", "雷绝阵",
    };

    /// <summary>
    /// Eleven entries: the normal formation first, then the ten specials in their listed order.
    /// </summary>
    public static readonly IReadOnlyList<string> AllFormations = new[] { NormalFormation }
        .Concat(SpecialFormations)
        .ToList();

    private static readonly HashSet<string> SpecialFormationSet = new(SpecialFormations, StringComparer.Ordinal);
    private static readonly HashSet<string> AllFormationSet = new(AllFormations, StringComparer.Ordinal);

    private static readonly System.Text.Json.JsonSerializerOptions JsonOpts = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public static bool IsValidFormation(string? name) =>
        !string.IsNullOrWhiteSpace(name) && AllFormationSet.Contains(name.Trim());

    public static bool IsSpecialFormation(string? name) =>
        !string.IsNullOrWhiteSpace(name) && SpecialFormationSet.Contains(name.Trim());

    /// <summary>解析已学阵法 JSON；「普通」恒为 0 级。</summary>
    public static Dictionary<string, int> Parse(string? json)
    {
        var map = new Dictionary<string, int>(StringComparer.Ordinal) { [NormalFormation] = 0 };
        if (string.IsNullOrWhiteSpace(json))
            return map;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object)
                return map;

            foreach (var prop in doc.RootElement.EnumerateObject())
            {
                // Names are trimmed before matching; if two names trim to the same formation, the
                // later value wins.
                var name = prop.Name.Trim();
                if (name == NormalFormation)
                {
                    // Whatever value is stored for the normal formation, it stays 0.
                    map[NormalFormation] = 0;
                    continue;
                }

                if (!SpecialFormationSet.Contains(name))
                    continue;

                // Only Int32 numbers count: 25 clamps to 20 and -3 to 0. Values such as 3.5,
                // quoted numbers and out-of-range numbers are skipped, leaving the formation
                // unlearned.
                if (prop.Value.ValueKind == System.Text.Json.JsonValueKind.Number
                    && prop.Value.TryGetInt32(out var lv))
                    map[name] = Math.Clamp(lv, MinLevel, MaxLevel);
            }
        }
        catch
        {
            // ignore
        }

        return map;
    }

    /// <summary>序列化为 JSON（只接受特殊阵；「普通」恒 0）。</summary>
    public static string Serialize(IReadOnlyDictionary<string, int>? map)
    {
        // Copies only special formations, so unknown names, untrimmed keys and any caller value
        // for the normal formation are dropped.
        var dict = new Dictionary<string, int> { [NormalFormation] = 0 };
        if (map != null)
        {
            foreach (var f in SpecialFormations)
            {
                if (map.TryGetValue(f, out var lv))
                    dict[f] = Math.Clamp(lv, MinLevel, MaxLevel);
            }
        }

        return System.Text.Json.JsonSerializer.Serialize(dict, JsonOpts);
    }

    /// <summary>已学习的阵法等级；未学习返回 null。</summary>
    public static int? GetLevel(string? json, string? formationName) =>
        GetLevel(Parse(json), formationName);

    public static int? GetLevel(IReadOnlyDictionary<string, int>? map, string? formationName)
    {
        // A blank name resolves to level 0, the same as the normal formation, so IsLearned reports
        // it as learned.
        if (string.IsNullOrWhiteSpace(formationName))
            return 0;

        var name = formationName.Trim();
        if (name == NormalFormation)
            return 0;

        // Any key present in the map is returned clamped; only absence makes the result null.
        if (map != null && map.TryGetValue(name, out var lv))
            return Math.Clamp(lv, MinLevel, MaxLevel);

        return null;
    }

    public static bool IsLearned(string? json, string? formationName) =>
        GetLevel(json, formationName) is not null;

    public static bool IsLearned(IReadOnlyDictionary<string, int>? map, string? formationName) =>
        GetLevel(map, formationName) is not null;

    /// <summary>
    /// 产出阵法（物品21492「鬼谷子」）：未学习则学习；已学习则提级（最高20级）。
    /// </summary>
    public static (string Json, bool Changed, bool IsNewLearn, int OldLevel, int NewLevel, string? Error)
        LearnOrUpgrade(
            string? json,
            string? formationName,
            int step = 1,
            int minLevel = MinLevel,
            int maxLevel = MaxLevel)
    {
        var map = Parse(json);
        var name = (formationName ?? string.Empty).Trim();
        if (!SpecialFormationSet.Contains(name))
            return (Serialize(map), false, false, -1, -1, $"无效的阵法名称：{formationName}");

        // A step below 1 becomes 1, maxLevel is forced into 0..20 and minLevel into 0..maxLevel.
        // For example, minLevel 5 with maxLevel 3 gives minLevel 3.
        step = Math.Max(1, step);
        maxLevel = Math.Clamp(maxLevel, MinLevel, MaxLevel);
        minLevel = Math.Clamp(minLevel, MinLevel, maxLevel);

        // A first use learns the formation at minLevel, not at step. With defaults the new level
        // is 0 and the next use raises it to 1. An OldLevel of -1 marks a formation not learned
        // before.
        if (!map.TryGetValue(name, out var oldLv))
        {
            map[name] = minLevel;
            return (Serialize(map), true, true, -1, minLevel, null);
        }

        oldLv = Math.Clamp(oldLv, MinLevel, MaxLevel);
        // A stored level at or above a lowered maxLevel is reported as maxed and left unchanged,
        // e.g. level 15 with maxLevel 10.
        if (oldLv >= maxLevel)
            return (Serialize(map), false, false, oldLv, oldLv, $"{name}已达满级（{maxLevel}级），无需继续使用鬼谷子");

        // Capped at maxLevel: old level 18 with step 5 gives 20.
        var newLv = Math.Min(maxLevel, oldLv + step);
        map[name] = newLv;
        return (Serialize(map), true, false, oldLv, newLv, null);
    }

    /// <summary>GM 直接设置等级；level 为 null 或「普通」时移除/保持 0。</summary>
    public static string SetLevel(string? json, string? formationName, int? level)
    {
        var map = Parse(json);
        var name = (formationName ?? string.Empty).Trim();
        // Invalid names, including the normal formation, only get the JSON renormalized. A null
        // level forgets a learned formation.
        if (!SpecialFormationSet.Contains(name))
            return Serialize(map);

        if (level is null)
            map.Remove(name);
        else
            map[name] = Math.Clamp(level.Value, MinLevel, MaxLevel);

        return Serialize(map);
    }

    /// <summary>
    /// 阵法等级系数 S(lv)：
    ///   lv≤10：S = 0.5 + 0.05·lv（0~10 级线性）
    ///   10&lt;lv&lt;20：S = 1.0（11~19 级维持 1.0，不叠加）
    ///   lv=20：S = 1.3
    /// </summary>
    public static double ScaleForLevel(int lv)
    {
        lv = Math.Clamp(lv, MinLevel, MaxLevel);
        // Level 0 gives 0.5, 6 gives 0.8, 10 gives 1.0, 15 stays 1.0 and 20 gives 1.3. Rounding to
        // six places removes floating-point noise from 0.05·lv.
        if (lv <= 10)
            return Math.Round(0.5 + 0.05 * lv, 6);
        if (lv < MaxLevel)
            return 1.0;
        return 1.3;
    }

    /// <summary>对「偏离 1.0 的增量部分」按阵法等级缩放。</summary>
    public static double ApplyScale(double baseCoef, int lv)
    {
        var s = ScaleForLevel(lv);
        // Only the part above or below 1.0 is scaled. Base 1.2 gives 1.1 at level 0 and 1.26 at
        // level 20, while base 0.9 at level 20 gives 0.87.
        return Math.Round(1.0 + (baseCoef - 1.0) * s, 6);
    }

    /// <summary>
    /// 实际生效阵法：仅当「已学习」且「队伍人数≥5」时使用队伍选中阵法；否则普通阵。
    /// </summary>
    public static (string Formation, int Level) ResolveEffectiveBattleFormation(
        string? selectedFormation,
        string? learnedFormationsJson,
        int playerCharacterCount)
    {
        // Party size is checked first, so with fewer than five characters the selection and the
        // learned set are ignored.
        if (playerCharacterCount < MinPartyCountForSpecialFormation)
            return (NormalFormation, 0);

        var selected = (selectedFormation ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(selected) || selected == NormalFormation)
            return (NormalFormation, 0);

        // A selection that is neither learned nor special yields null here and falls back to
        // normal. A formation learned at level 0 is still used.
        var lv = GetLevel(learnedFormationsJson, selected);
        if (lv is null)
            return (NormalFormation, 0);

        return (selected, lv.Value);
    }
}
