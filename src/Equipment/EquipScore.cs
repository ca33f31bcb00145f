/*
 * Defines the inputs, tuning values, tiers and outputs of an equipment score, plus a table that
 * turns per-level coefficients into the minimum and maximum roll of an attribute. Only the range
 * table and the result's text form compute anything. The other classes carry values in init-only
 * properties that default to non-null values.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Equipment;

public sealed class EquipScoreInput
{
    public string  Part            { get; init; } = "";
    public int     Level           { get; init; }
    public IReadOnlyDictionary<string, double> MainAttrs { get; init; } = new Dictionary<string, double>();
    public double  GreenTotal      { get; init; }
    public IReadOnlyList<string> EffectRarities { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> SkillRarities  { get; init; } = Array.Empty<string>();
    public IReadOnlyList<int>    GemLevels      { get; init; } = Array.Empty<int>();
}

public sealed class EquipScoreResult
{
    public int    Total         { get; init; }
    public double BaseAttrScore { get; init; }
    public double GreenScore    { get; init; }
    public double EffectScore   { get; init; }
    public double SkillScore    { get; init; }
    public double GemScore      { get; init; }
    public string TierName      { get; init; } = "";
    public string TierColor     { get; init; } = "";
    /// <summary>
    /// Scores print with F0, so fractional parts are rounded away; Total is already an int.
    /// </summary>
    public override string ToString() =>
        $"[评分={Total} {TierName}#{TierColor}] 基础={BaseAttrScore:F0} 绿字={GreenScore:F0} 特效={EffectScore:F0} 特技={SkillScore:F0} 宝石={GemScore:F0}";
}

public sealed class EquipScoreConfig
{
    public double BaselineBase { get; init; } = 500;
    public int    BaselineRefLevel { get; init; } = 160;
    public double Saturation { get; init; } = 0.95;
    public string RangeChannel { get; init; } = "强化打造";
    public Dictionary<string, Dictionary<string, double>> PartWeights { get; init; } = new();
    public double GreenMax  { get; init; } = 80;
    public double GreenFull { get; init; } = 500;
    public Dictionary<string, double> EffectRarityScore { get; init; } = new();
    public Dictionary<string, double> SkillRarityScore  { get; init; } = new();
    public double GemPerSocketFull { get; init; } = 500;
    public int    GemMaxLevel      { get; init; } = 20;
    public List<EquipScoreTier> Tiers { get; init; } = new();
}

public sealed class EquipScoreTier
{
    public double Min   { get; init; }
    public string Name  { get; init; } = "";
    public string Color { get; init; } = "";
}

public sealed class EquipRangeTable
{
    /// <summary>
    /// Keyed by part, then by attribute. Each array holds two linear coefficient pairs, one for the
    /// minimum and one for the maximum. The constructor keeps the caller's dictionary rather than
    /// copying it.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, double[]>> _t;
    public EquipRangeTable(Dictionary<string, Dictionary<string, double[]>> table) => _t = table;

    /// <summary>
    /// Returns null when the part or attribute is absent or the array has fewer than four entries;
    /// extra entries are ignored. Each bound is a*level+b, floored: coefficients {2, 10, 3, 5} at
    /// level 160 give (330, 485).
    /// </summary>
    public (double Min, double Max)? Range(string part, string attr, int level)
    {
        if (!_t.TryGetValue(part, out var attrs)) return null;
        if (!attrs.TryGetValue(attr, out var a) || a.Length < 4) return null;
        return (System.Math.Floor(a[0] * level + a[1]), System.Math.Floor(a[2] * level + a[3]));
    }
}
