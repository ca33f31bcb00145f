using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// magic 表技能的伤害公式参数。
/// </summary>
public sealed record MagicFormula(
    string FlatFormula,
    bool EnableCrit = true,
    int CritRateBonus = 0,
    string? Element = null,
    double DrainMpRatio = 0,
    double MaxHpWoundRatio = 0,
    string? MaxHpWoundCounterElement = null,
    bool IsFixed = false,
    bool Jitter = true,
    string? AddMpFormula = null,
    string? ExtraHpLossFormula = null,
    double SpellLifestealRatio = 0)
{
    /// <summary>
    /// The JSON omits Jitter, so any consumer reading this output never sees that flag; only ToSpec
    /// carries it. Keys are camelCase literals and must match what the reader of the step expects.
    /// </summary>
    public JsonElement ToJson() => JsonSerializer.SerializeToElement(new
    {
        kind = "magic",
        enableCrit = EnableCrit,
        flatFormula = FlatFormula,
        critRateBonus = CritRateBonus,
        element = Element,
        drainMpRatio = DrainMpRatio,
        maxHpWoundRatio = MaxHpWoundRatio,
        maxHpWoundCounterElement = MaxHpWoundCounterElement,
        isFixed = IsFixed,
        addMpFormula = AddMpFormula,
        extraHpLossFormula = ExtraHpLossFormula,
        spellLifestealRatio = SpellLifestealRatio,
    });

    /// <summary>
    /// Copies every parameter including Jitter, unlike ToJson; keep the two in step when adding a
    /// field.
    /// </summary>
    public DamageFormulaSpec ToSpec() => new()
    {
        Kind = "magic",
        EnableCrit = EnableCrit,
        FlatFormula = FlatFormula,
        CritRateBonus = CritRateBonus,
        Element = Element,
        DrainMpRatio = DrainMpRatio,
        MaxHpWoundRatio = MaxHpWoundRatio,
        MaxHpWoundCounterElement = MaxHpWoundCounterElement,
        IsFixed = IsFixed,
        Jitter = Jitter,
        AddMpFormula = AddMpFormula,
        ExtraHpLossFormula = ExtraHpLossFormula,
        SpellLifestealRatio = SpellLifestealRatio,
    };
}
