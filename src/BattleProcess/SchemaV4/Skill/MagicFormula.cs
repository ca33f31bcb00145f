/*
 * Holds the options of a magic-table damage formula and exposes them two ways: ToJson yields the
 * payload that DealDamageStep writes under its formula key, and ToSpec yields a typed
 * DamageFormulaSpec. Defaults give a non-fixed formula with crits and jitter enabled and every
 * ratio at zero, so a caller need supply only FlatFormula.
 */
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
    /// carries it. Keys are the snake_case names that DamageFormulaSpec reads.
    /// </summary>
    public JsonElement ToJson() => JsonSerializer.SerializeToElement(new
    {
        kind = "magic",
        enable_crit = EnableCrit,
        flat_formula = FlatFormula,
        crit_rate_bonus = CritRateBonus,
        element = Element,
        drain_mp_ratio = DrainMpRatio,
        max_hp_wound_ratio = MaxHpWoundRatio,
        max_hp_wound_counter_element = MaxHpWoundCounterElement,
        is_fixed = IsFixed,
        add_mp_formula = AddMpFormula,
        extra_hp_loss_formula = ExtraHpLossFormula,
        spell_lifesteal_ratio = SpellLifestealRatio,
    });

    /// <summary>
    /// Copies every parameter one-to-one with Kind set to magic; unlike FixedFormula.ToSpec it
    /// leaves FixedSpec unset, so IsFixed true here travels with FlatFormula alone.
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
