/*
 * Records that turn authored skill effects into battle-script steps: each ToStep packs its
 * parameters through J into a keyed map and wraps them with Step under a step name. The three
 * damage records all emit "DealDamage" and differ only in how the "formula" value is built, while
 * ScheduleMovementStep emits "ScheduleMovement" with its optional fields added only when set.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>按 <see cref="FixedFormula"/> 结算真实伤害（<c>DealDamage</c>）。</summary>
public sealed record DealFixedDamageStep(FixedFormula Formula) : EffectAuthor
{
    /// <summary>
    /// All three damage records emit the same "DealDamage" step name; the formula goes under
    /// "formula" as a DamageFormulaSpec.
    /// </summary>
    public override EffectStep ToStep() => Step("DealDamage", new() { ["formula"] = J(Formula.ToSpec()) });
}

/// <summary>统一法术伤害公式规格。</summary>
public sealed record SpellFormula(
    MagicDamageFormulaSpec Spec,
    bool EnableCrit = true,
    int CritRateBonus = 0,
    string? Element = null,
    bool Jitter = true,
    double DrainMpRatio = 0,
    double MaxHpWoundRatio = 0,
    string? MaxHpWoundCounterElement = null,
    string? AddMpFormula = null,
    string? ExtraHpLossFormula = null,
    double SpellLifestealRatio = 0)
{
    /// <summary>转为 <see cref="DamageFormulaSpec"/>。</summary>
    public DamageFormulaSpec ToSpec() => new()
    {
        Kind = "magic",
        MagicSpec = Spec,
        EnableCrit = EnableCrit,
        CritRateBonus = CritRateBonus,
        Element = Element,
        Jitter = Jitter,
        DrainMpRatio = DrainMpRatio,
        MaxHpWoundRatio = MaxHpWoundRatio,
        MaxHpWoundCounterElement = MaxHpWoundCounterElement,
        AddMpFormula = AddMpFormula,
        ExtraHpLossFormula = ExtraHpLossFormula,
        SpellLifestealRatio = SpellLifestealRatio,
    };
}

/// <summary>统一法术伤害管线 <see cref="SpellFormula"/>：<c>DealDamage</c> 不携带结果级
/// <c>damage</c>/<c>formula_damage</c>。</summary>
public sealed record DealSpellDamageStep(SpellFormula Formula, double SequentialDelaySec = 0) : EffectAuthor
{
    /// <summary>
    /// SpellFormula.ToSpec fixes Kind to "magic" and copies every field. Unlike ScheduleMovement's
    /// optional keys, "sequential_delay_sec" is written even when it is 0.
    /// </summary>
    public override EffectStep ToStep() => Step("DealDamage", new() { ["formula"] = J(Formula.ToSpec()), ["sequential_delay_sec"] = J(SequentialDelaySec) });
}

/// <summary>原始 <see cref="DamageFormulaSpec"/> 输出（不含 spell 特殊语义）。</summary>
public sealed record DealDamageSpecStep(DamageFormulaSpec Spec) : EffectAuthor
{
    /// <summary>
    /// The spec is serialized as given, so Kind and every other field are whatever the caller set.
    /// </summary>
    public override EffectStep ToStep() => Step("DealDamage", new() { ["formula"] = J(Spec) });
}

/// <summary>战斗脚本 <c>ScheduleMovement</c>。</summary>
public sealed record ScheduleMovementStep(string MovementType, double DurationSec = 0.3, string? Asset = null,
    double OffsetX = 0, double OffsetY = 0) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        // Only these two keys are unconditional. A default-constructed step still sends a duration
        // of 0.3 seconds.
        var p = new Dictionary<string, JsonElement>
        {
            ["movement_type"] = J(MovementType),
            ["duration_sec"] = J(DurationSec),
        };
        // A null or empty Asset leaves out the "asset" key.
        if (!string.IsNullOrEmpty(Asset)) p["asset"] = J(Asset);
        // The offsets go out as a pair. For example, OffsetX 1.5 with OffsetY 0 writes both keys
        // (1.5 and 0), while both at zero writes neither.
        if (OffsetX != 0 || OffsetY != 0)
        {
            p["offset_x"] = J(OffsetX);
            p["offset_y"] = J(OffsetY);
        }

        return Step("ScheduleMovement", p);
    }
}
