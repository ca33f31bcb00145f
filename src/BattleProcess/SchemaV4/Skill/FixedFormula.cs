/*
 * Describes magic-table damage driven by a FixedDamageFormulaSpec rather than a flat formula
 * string, and turns it into a DamageFormulaSpec. FromFlat is the shortcut for callers holding only
 * a formula string: it wraps that string in a spec, and ToSpec then adds the fixed flags and
 * passes every option field through unchanged.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// magic 表技能的固定伤害公式参数。
/// 公式由 <see cref="Spec"/> 驱动,不暴击、不浮动。
/// </summary>
public sealed record FixedFormula(
    FixedDamageFormulaSpec Spec,
    double DrainMpRatio = 0,
    string? Element = null,
    double MaxHpWoundRatio = 0,
    string? MaxHpWoundCounterElement = null,
    double SpellLifestealRatio = 0,
    string? Category = null)
{
    /// <summary>
    /// Kind, IsFixed, EnableCrit and Jitter are hard-coded here, so no FixedFormula can request
    /// crits or random variation.
    /// </summary>
    public DamageFormulaSpec ToSpec() => new()
    {
        Kind = "magic",
        IsFixed = true,
        EnableCrit = false,
        Jitter = false,
        FixedSpec = Spec,
        DrainMpRatio = DrainMpRatio,
        Element = Element,
        MaxHpWoundRatio = MaxHpWoundRatio,
        MaxHpWoundCounterElement = MaxHpWoundCounterElement,
        SpellLifestealRatio = SpellLifestealRatio,
        Category = Category,
    };

    /// <summary>
    /// The given string becomes ExtraBaseTerm, while the split and cultivation fields get the
    /// literal strings "1", "1" and "0", so the spec varies only through the passed formula and
    /// option arguments.
    /// </summary>
    public static FixedFormula FromFlat(
        string formula,
        double drainMpRatio = 0,
        string? element = null,
        double maxHpWoundRatio = 0,
        string? maxHpWoundCounterElement = null,
        double spellLifestealRatio = 0,
        string? category = null)
        => new(
            Spec: new FixedDamageFormulaSpec
            {
                ExtraBaseTerm = formula,
                SplitCoef = "1",
                CultivationCoef = "1",
                CultivationFlatAdd = "0",
            },
            DrainMpRatio: drainMpRatio,
            Element: element,
            MaxHpWoundRatio: maxHpWoundRatio,
            MaxHpWoundCounterElement: maxHpWoundCounterElement,
            SpellLifestealRatio: spellLifestealRatio,
            Category: category);
}
