/*
 * Scores one equipment item as the sum of five parts: main attributes against per-level ranges,
 * the green total, effect rarities, skill rarities and gem levels. The total is then rounded and
 * mapped to a tier. Compute reads weights, curves and tier thresholds from EquipScoreConfig and
 * attribute ranges from EquipRangeTable; ClassifyTier can also be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Equipment;

public static class EquipScoreCalculator
{
    private static double Clamp01(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
    /// <summary>
    /// Rescales progress so that reaching sat counts as full. With sat 0.95, p 0.5 gives about
    /// 0.526, and any p of 0.95 or more gives 1; a sat of 0 or less only clamps p.
    /// </summary>
    private static double Saturate(double p, double sat) => sat > 0 ? Clamp01(p / sat) : Clamp01(p);

    public static EquipScoreResult Compute(EquipScoreInput input, EquipScoreConfig cfg, EquipRangeTable ranges)
    {
        // 主属性：满分基线 × (Σ w_i·饱和((v_i-min_i)/(max_i-min_i)))²
        double baseAttr = 0;
        // A part with no weight table scores 0 for main attributes.
        if (cfg.PartWeights.TryGetValue(input.Part, out var weights))
        {
            double sumL = 0;
            foreach (var (attr, w) in weights)
            {
                // An attribute that is missing from the item, or has no range for this part and
                // level, adds nothing.
                if (!input.MainAttrs.TryGetValue(attr, out var v)) continue;
                var hit = ranges.Range(input.Part, attr, input.Level);
                if (hit is null) continue;
                var (mn, mx) = hit.Value;
                var span = mx - mn;
                // Example: range 100 to 200 and value 150 give raw 0.5; a zero or negative span
                // gives 0.
                var raw = span > 0 ? Clamp01((v - mn) / span) : 0; // 已是区间内真实0~1进度，直接用
                sumL += w * Saturate(raw, cfg.Saturation);
            }
            double baseline = (cfg.BaselineBase * input.Level) / cfg.BaselineRefLevel; // 满分因等级涨（=等级本身缩放）
            // The weighted sum is squared. Example: sum 0.8, level 160, base 500 and reference
            // level 160 give baseline 500 and a score of 500×0.64=320.
            baseAttr = baseline * sumL * sumL;
        }

        // 绿字（总量饱和）
        double gscore = cfg.GreenMax > 0 ? Clamp01(Math.Max(0, input.GreenTotal) / cfg.GreenMax) : 0;
        // Example with the defaults GreenMax 80, GreenFull 500 and Saturation 0.95: a green total
        // of 40 gives 0.5, about 0.526 after saturation, and about 138.5 after squaring and
        // scaling.
        var gp = Saturate(gscore, cfg.Saturation);
        var greenScore = cfg.GreenFull * gp * gp;

        // Each rarity adds its table value; unknown or empty rarities add 0.
        double effect = input.EffectRarities.Sum(r => Lookup(cfg.EffectRarityScore, r));
        double skill = input.SkillRarities.Sum(r => Lookup(cfg.SkillRarityScore, r));
        double gem = input.GemLevels.Sum(L => GemSocket(cfg, L));

        var total = baseAttr + greenScore + effect + skill + gem;
        // Math.Round defaults to banker's rounding, so a total of 2.5 becomes 2.
        var score = (int)Math.Round(total);
        var (tierName, tierColor) = ClassifyTier(score, cfg);

        return new EquipScoreResult {
            Total = score, BaseAttrScore = baseAttr, GreenScore = greenScore,
            EffectScore = effect, SkillScore = skill, GemScore = gem,
            TierName = tierName, TierColor = tierColor
        };
    }

    private static double Lookup(Dictionary<string, double> table, string rarity)
        => string.IsNullOrEmpty(rarity) || !table.TryGetValue(rarity, out var v) ? 0 : v;

    /// <summary>
    /// Gem score grows with the square of the level share. With max level 20 and 500 per full
    /// socket, level 10 gives 0.25×500=125; levels above the max score as the max.
    /// </summary>
    private static double GemSocket(EquipScoreConfig cfg, int level)
    {
        if (level <= 0) return 0; // 未镶嵌：不计分
        int lv = Math.Min(level, cfg.GemMaxLevel);
        double t = (double)lv / cfg.GemMaxLevel;
        return cfg.GemPerSocketFull * t * t;
    }

    /// <summary>
    /// Walks the tiers in ascending Min and keeps the last one whose Min is at or below score. A
    /// score below every tier, or an empty tier list, gives an empty name and colour.
    /// </summary>
    public static (string Name, string Color) ClassifyTier(int score, EquipScoreConfig cfg)
    {
        string name = "", color = "";
        foreach (var t in cfg.Tiers.OrderBy(t => t.Min))
            if (score >= t.Min) { name = t.Name; color = t.Color; }
        return (name, color);
    }
}
