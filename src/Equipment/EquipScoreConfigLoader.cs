/*
 * Builds scoring settings and attribute range tables from two JSON documents for the equipment
 * score calculator. Load parses the scoring config first, because its range channel decides which
 * array is taken from each attribute in the forge table. Missing sections fall back to built-in
 * defaults. Keys that start with an underscore are skipped in the weight, rarity and range
 * objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.Equipment;

public static class EquipScoreConfigLoader
{
    /// <summary>
    /// Both paths are read with File.ReadAllText, so a missing file throws before any parsing.
    /// </summary>
    public static (EquipScoreConfig Config, EquipRangeTable Ranges) Load(string scoringPath, string forgePath)
    {
        var cfg = LoadConfig(File.ReadAllText(scoringPath));
        var ranges = LoadRanges(File.ReadAllText(forgePath), cfg.RangeChannel);
        return (cfg, ranges);
    }

    public static EquipScoreConfig LoadConfig(string json)
    {
        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;

        // These defaults apply when "满分基线" or its fields are absent. A field that is present must
        // have the expected JSON type, or its Get call throws.
        double baselineBase = 500;
        int baselineRefLevel = 160;
        if (root.TryGetProperty("满分基线", out var bl))
        {
            if (bl.TryGetProperty("基准值", out var bv)) baselineBase = bv.GetDouble();
            if (bl.TryGetProperty("基准等级", out var bgv)) baselineRefLevel = bgv.GetInt32();
        }
        double saturation = 0.95;
        if (root.TryGetProperty("饱和位置", out var sat) && sat.TryGetProperty("值", out var sv)) saturation = sv.GetDouble();
        string rangeChannel = "强化打造";
        // A null "渠道" string keeps the default channel.
        if (root.TryGetProperty("范围引用", out var ref_) && ref_.TryGetProperty("渠道", out var ch)) rangeChannel = ch.GetString() ?? rangeChannel;

        // 部位主属性权重：部位 -> 属性 -> 权重
        var partWeights = new Dictionary<string, Dictionary<string, double>>();
        if (root.TryGetProperty("部位主属性权重", out var pw))
            foreach (var part in pw.EnumerateObject())
            {
                // Underscore-prefixed keys are skipped at both levels and never become parts or
                // attributes.
                if (part.Name.StartsWith("_")) continue;
                var amap = new Dictionary<string, double>();
                foreach (var a in part.Value.EnumerateObject())
                    if (!a.Name.StartsWith("_")) amap[a.Name] = a.Value.GetDouble();
                // If a part name repeats, the later entry replaces the earlier one.
                partWeights[part.Name] = amap;
            }

        double greenMax = 80;
        double greenFull = 500;
        if (root.TryGetProperty("绿字", out var gr))
        {
            if (gr.TryGetProperty("满值", out var gm)) greenMax = gm.GetDouble();
            if (gr.TryGetProperty("满分", out var gf)) greenFull = gf.GetDouble();
        }

        var effectRarityScore = ReadRarity(root, "特效稀有度分值");
        var skillRarityScore = ReadRarity(root, "特技稀有度分值");

        double gemPerSocketFull = 500;
        int gemMaxLevel = 20;
        if (root.TryGetProperty("宝石", out var gem))
        {
            if (gem.TryGetProperty("每孔满分", out var gp)) gemPerSocketFull = gp.GetDouble();
            if (gem.TryGetProperty("满级", out var gl)) gemMaxLevel = gl.GetInt32();
        }

        var tierList = new List<EquipScoreTier>();
        // Tiers keep file order here, and ClassifyTier sorts them by Min. A missing name or colour
        // becomes an empty string, and a missing lower bound becomes 0.
        if (root.TryGetProperty("评级档", out var tc) && tc.TryGetProperty("档位", out var tiers) && tiers.ValueKind == JsonValueKind.Array)
            foreach (var t in tiers.EnumerateArray())
                tierList.Add(new EquipScoreTier {
                    Name = t.TryGetProperty("名", out var n) ? n.GetString() ?? "" : "",
                    Color = t.TryGetProperty("色码", out var c2) ? c2.GetString() ?? "" : "",
                    Min = t.TryGetProperty("下限", out var m) ? m.GetDouble() : 0
                });

        return new EquipScoreConfig {
            BaselineBase = baselineBase, BaselineRefLevel = baselineRefLevel,
            Saturation = saturation, RangeChannel = rangeChannel,
            PartWeights = partWeights,
            GreenMax = greenMax, GreenFull = greenFull,
            EffectRarityScore = effectRarityScore, SkillRarityScore = skillRarityScore,
            GemPerSocketFull = gemPerSocketFull, GemMaxLevel = gemMaxLevel,
            Tiers = tierList
        };
    }

    /// <summary>
    /// Non-number values and underscore keys are skipped rather than throwing. A missing section
    /// gives an empty table, and every rarity then scores 0.
    /// </summary>
    private static Dictionary<string, double> ReadRarity(JsonElement root, string key)
    {
        var d = new Dictionary<string, double>();
        if (root.TryGetProperty(key, out var e))
            foreach (var p in e.EnumerateObject())
                if (!p.Name.StartsWith("_") && p.Value.ValueKind == JsonValueKind.Number) d[p.Name] = p.Value.GetDouble();
        return d;
    }

    /// <summary>
    /// Builds slot → attribute → array from "公式表", keeping for each attribute only the array stored
    /// under channel. Attributes without that array are left out, and a slot that has none still
    /// gets an empty map.
    /// </summary>
    public static EquipRangeTable LoadRanges(string forgeJson, string channel)
    {
        var forms = new Dictionary<string, Dictionary<string, double[]>>();
        using var doc = JsonDocument.Parse(forgeJson);
        // A missing "公式表" gives an empty range table.
        if (doc.RootElement.TryGetProperty("公式表", out var root))
        {
            foreach (var slot in root.EnumerateObject())
            {
                if (slot.Name.StartsWith("_")) continue;
                var attrs = new Dictionary<string, double[]>();
                foreach (var attr in slot.Value.EnumerateObject())
                {
                    if (attr.Name.StartsWith("_")) continue;
                    if (attr.Value.TryGetProperty(channel, out var arr) && arr.ValueKind == JsonValueKind.Array)
                        attrs[attr.Name] = arr.EnumerateArray().Select(e => e.GetDouble()).ToArray();
                }
                forms[slot.Name] = attrs;
            }
        }
        return new EquipRangeTable(forms);
    }
}
