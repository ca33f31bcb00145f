using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 反弹伤害公式。
/// </summary>
public sealed record ReflectFormula(string FlatFormula)
{
    /// <summary>
    /// Only kind and flat_formula are written; reflect damage carries no crit, element or drain
    /// options.
    /// </summary>
    public JsonElement ToJson() => JsonSerializer.SerializeToElement(new
    {
        kind = "reflect",
        flat_formula = FlatFormula,
    });

    /// <summary>
    /// Other spec fields stay at their defaults.
    /// </summary>
    public DamageFormulaSpec ToSpec() => new()
    {
        Kind = "reflect",
        FlatFormula = FlatFormula,
    };
}
