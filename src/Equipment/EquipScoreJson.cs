/*
 * Scores an equipment instance given as JSON and returns a copy with "装备评分" and "评分色码" added.
 * Annotate maps eight English-keyed stats to the attribute names used by the config weights and
 * totals the green stats. It also turns effect and skill names into rarities through the caller's
 * maps and collects gem levels, then passes the assembled input to EquipScoreCalculator.Compute.
 * An input that is not an object, has no part, or has no non-zero main stat comes back unchanged.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.Equipment;

public static class EquipScoreJson
{
    // 实例属性名 -> 主属性名
    private static readonly (string JsonKey, string Attr)[] AttrMap = {
        ("Damage", "伤害"), ("Hit", "命中"), ("Defense", "防御"), ("Mp", "魔法"),
        ("LingPower", "灵力"), ("Hp", "气血"), ("Speed", "速度"), ("Agility", "敏捷")
    };

    // 本地算分并写入：装备评分=…，评分色码=…；绿字总量取自 体/力/耐/魔（衍生）+「绿字」附加属性
    // 纯函数（不修改传入实例）
    public static JsonElement Annotate(JsonElement instance, string part, EquipScoreConfig cfg, EquipRangeTable ranges,
        System.Collections.Generic.IReadOnlyDictionary<string, string> effectRarity,
        System.Collections.Generic.IReadOnlyDictionary<string, string> skillRarity)
    {
        if (instance.ValueKind != JsonValueKind.Object || string.IsNullOrEmpty(part)) return instance;

        // 实例主属性（只读 8 项）
        var main = new Dictionary<string, double>();
        // Zero or absent stats are left out of the map, so they add nothing to the weighted sum.
        foreach (var (jsonKey, attr) in AttrMap)
        {
            var v = GetInt(instance, jsonKey);
            if (v != 0) main[attr] = v;
        }
        if (main.Count == 0) return instance; // 没读到任何主属性就不落脏字段

        // The green total is Constitution, Strength, Stamina and Magic plus each numeric Value in
        // the "绿字" array; items without one add 0. Example: 10+5+0+3 plus bonuses 4 and 6 gives
        // 28.
        double green = GetInt(instance, "Constitution") + GetInt(instance, "Strength") + GetInt(instance, "Stamina") + GetInt(instance, "Magic");
        if (instance.TryGetProperty("绿字", out var gj) && gj.ValueKind == JsonValueKind.Array)
            foreach (var g in gj.EnumerateArray())
                green += g.TryGetProperty("Value", out var gv) && gv.ValueKind == JsonValueKind.Number ? gv.GetInt32() : 0;

        // When LevelRequire is absent the level is 0, which makes the main-attribute baseline 0.
        var input = new EquipScoreInput {
            Part = part,
            Level = GetInt(instance, "LevelRequire"),
            MainAttrs = main,
            GreenTotal = green,
            EffectRarities = MapRarities(instance, "Effects", effectRarity),
            SkillRarities = MapRarities(instance, "SpecialSkills", skillRarity),
            GemLevels = GemLevels(instance)
        };
        var result = EquipScoreCalculator.Compute(input, cfg, ranges);

        // The result is built on a parsed copy of the raw text, so the element passed in is not
        // modified; existing keys with these names are overwritten.
        var js = System.Text.Json.Nodes.JsonNode.Parse(instance.GetRawText())!.AsObject();
        js["装备评分"] = result.Total;
        js["评分色码"] = result.TierColor;
        return JsonSerializer.SerializeToElement(js);
    }

    /// <summary>
    /// Only string entries whose name is in the map contribute; an unknown name drops out alone
    /// instead of failing the whole list.
    /// </summary>
    private static List<string> MapRarities(JsonElement inst, string key, System.Collections.Generic.IReadOnlyDictionary<string, string> map)
    {
        var list = new List<string>();
        if (inst.TryGetProperty(key, out var arr) && arr.ValueKind == JsonValueKind.Array)
            foreach (var e in arr.EnumerateArray())
            {
                var name = e.ValueKind == JsonValueKind.String ? e.GetString() ?? "" : "";
                // 逐词兜底：映射缺失只给 0 分，绝不牵连他词
                if (name.Length > 0 && map.TryGetValue(name, out var r)) list.Add(r);
            }
        return list;
    }

    /// <summary>
    /// Non-number gem entries are ignored; zero and negative levels are kept here and score 0 in
    /// the calculator.
    /// </summary>
    private static List<int> GemLevels(JsonElement inst)
    {
        var list = new List<int>();
        if (inst.TryGetProperty("宝石", out var arr) && arr.ValueKind == JsonValueKind.Array)
            foreach (var e in arr.EnumerateArray()) if (e.ValueKind == JsonValueKind.Number) list.Add(e.GetInt32());
        return list;
    }

    /// <summary>
    /// Gives 0 when the key is missing or is not a number; GetInt32 throws for a number with a
    /// fraction or outside Int32 range.
    /// </summary>
    private static int GetInt(JsonElement o, string key)
        => o.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
}
