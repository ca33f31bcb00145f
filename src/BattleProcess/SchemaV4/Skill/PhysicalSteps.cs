using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// Physical damage settings for one attack. The cultivation strings are expressions over caster and
/// target stats: with the defaults, a 10-point training edge gives coefficient 1 + 10*0.02 = 1.2
/// and flat bonus 10*5 = 50.
/// </summary>
public sealed record PhysicalFormula(
    string AtkExtended,
    string DefExtended,
    double BaseCoef = 1.0,
    string CultivationCoef = "1 + caster.攻击修炼*0.02 - target.防御修炼*0.02",
    string ResultCorrection = "0",
    bool Dodgeable = false,
    bool EnableCrit = true,
    double PhysicalCritCap = 1.0,
    double PhysicalCritMultiplier = 2.0,
    int CritRateBonus = 0,
    double DrainMpRatio = 0.0,
    double CritRateMult = 1.0,
    string CultivationFlat = "caster.攻击修炼*5 - target.防御修炼*5")
{
    /// <summary>
    /// Builds the "physical" formula object with snake_case keys; every field is always emitted,
    /// including defaults, so the engine never has to fill in missing settings.
    /// </summary>
    public JsonElement ToJson()
        => JsonSerializer.SerializeToElement(new
        {
            kind = "physical",
            atk_extended = AtkExtended,
            def_extended = DefExtended,
            base_coef = BaseCoef,
            cultivation_coef = CultivationCoef,
            cultivation_flat = CultivationFlat,
            result_correction = ResultCorrection,
            dodgeable = Dodgeable,
            enable_crit = EnableCrit,
            physical_crit_cap = PhysicalCritCap,
            physical_crit_multiplier = PhysicalCritMultiplier,
            crit_rate_bonus = CritRateBonus,
            drain_mp_ratio = DrainMpRatio,
            crit_rate_mult = CritRateMult,
        });

    /// <summary>
    /// PhysicalCritCap and PhysicalCritMultiplier are narrowed to float here while ToJson keeps
    /// them as double, so a value like 1.1 may differ slightly between the two outputs.
    /// </summary>
    public DamageFormulaSpec ToSpec() => new()
    {
        Kind = "physical",
        AtkExtended = AtkExtended,
        DefExtended = DefExtended,
        BaseCoef = BaseCoef,
        CultivationCoef = CultivationCoef,
        CultivationFlat = CultivationFlat,
        ResultCorrection = ResultCorrection,
        Dodgeable = Dodgeable,
        EnableCrit = EnableCrit,
        PhysicalCritCap = (float)PhysicalCritCap,
        PhysicalCritMultiplier = (float)PhysicalCritMultiplier,
        CritRateBonus = CritRateBonus,
        DrainMpRatio = DrainMpRatio,
        CritRateMult = CritRateMult,
    };
}

/// <summary>Mirrors EffectStepFactory.DealPhysicalDamage. The on_hit_* params are an optional
/// inline proc: once the hit lands, roll on_hit_roll_chance (rolls in stash on_hit_stash_field),
/// and on a hit attach the on_hit_fx_* effect. All optional — a plain damage step omits them.</summary>
public sealed record DealPhysicalDamageStep(
    PhysicalFormula Formula,
    string? OnHitRollChance = null,
    string? OnHitStashField = null,
    string? OnHitFxCondition = null,
    string? OnHitFxOnApply = null,
    string? OnHitFxDefault = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var p = new System.Collections.Generic.Dictionary<string, JsonElement>
        {
            ["formula"] = Formula.ToJson(),
        };
        // Each on-hit key is written only when its value is non-empty, so null and "" both leave
        // the key out and a plain damage step carries just "formula".
        if (!string.IsNullOrEmpty(OnHitRollChance)) p["on_hit_roll_chance"] = J(OnHitRollChance!);
        if (!string.IsNullOrEmpty(OnHitStashField)) p["on_hit_stash_field"] = J(OnHitStashField!);
        if (!string.IsNullOrEmpty(OnHitFxCondition)) p["on_hit_fx_condition"] = J(OnHitFxCondition!);
        if (!string.IsNullOrEmpty(OnHitFxOnApply)) p["on_hit_fx_on_apply"] = J(OnHitFxOnApply!);
        if (!string.IsNullOrEmpty(OnHitFxDefault)) p["on_hit_fx_default"] = J(OnHitFxDefault!);
        // The physical formula is sent under the generic "DealDamage" step name; the "physical"
        // kind inside the formula tells it apart.
        return Step("DealDamage", p);
    }
}

/// <summary>Mirrors EffectStepFactory.AdvanceTarget (target_advance = true).</summary>
public sealed record AdvanceTargetStep : EffectAuthor
{
    /// <summary>
    /// A parameterless step; the behaviour lives entirely in the engine's AdvanceTarget handler.
    /// </summary>
    public override EffectStep ToStep() => Step("AdvanceTarget");
}

/// <summary>Mirrors EffectStepFactory.RemoveSelf.</summary>
public sealed record RemoveSelfStep : EffectAuthor
{
    public override EffectStep ToStep() => Step("RemoveSelf");
}

/// <summary>Mirrors EffectStepFactory.PreventDeath (block a defender HP crash to 0).</summary>
public sealed record PreventDeathStep : EffectAuthor
{
    public override EffectStep ToStep() => Step("PreventDeath");
}

/// <summary>Mirrors EffectStepFactory.PreventKnockback (block a defender PushBack step).</summary>
public sealed record PreventKnockbackStep : EffectAuthor
{
    public override EffectStep ToStep() => Step("PreventKnockback");
}

/// <summary>Mirrors EffectStepFactory.SetMustHit (the current attack can't be dodged).</summary>
public sealed record SetMustHitStep : EffectAuthor
{
    public override EffectStep ToStep() => Step("SetMustHit");
}

/// <summary>Mirrors EffectStepFactory.InstantKill (a damage step that writes the defender's
/// HP to 0 and logs a guaranteed-hit entry). Writes HP directly — no death-line check.</summary>
public sealed record InstantKillStep : EffectAuthor
{
    /// <summary>
    /// Takes no parameters, so the kill cannot be scaled or conditioned from here.
    /// </summary>
    public override EffectStep ToStep() => Step("InstantKill");
}

/// <summary>Mirrors EffectStepFactory.SetMustDodge (the current attack always dodges).</summary>
public sealed record SetMustDodgeStep : EffectAuthor
{
    public override EffectStep ToStep() => Step("SetMustDodge");
}
