/*
 * Skill-effect records that each turn their constructor values into one named EffectStep through
 * the inherited Step and J helpers. Each ToStep pairs a step name with a map of JsonElement
 * arguments under fixed keys, so these key spellings must match whatever reads the steps. The
 * records share no state.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

// 伤害修正
public sealed record ModifyDamageStep(double 倍率, bool 仅物理 = false) : EffectAuthor
{
    public override EffectStep ToStep() => Step("ModifyDamage", new() { ["倍率"] = J(倍率), ["仅物理"] = J(仅物理) });
}
public sealed record ModifyDamageExprStep(string 倍率Expr, bool 仅物理 = false) : EffectAuthor
{
    /// <summary>
    /// Uses the same "ModifyDamage" step name as ModifyDamageStep; the two differ only by argument
    /// key, 倍率_expr here versus 倍率.
    /// </summary>
    public override EffectStep ToStep() => Step("ModifyDamage", new() { ["倍率_expr"] = J(倍率Expr), ["仅物理"] = J(仅物理) });
}
public sealed record AddIncomingDamagePctStep(double 加成) : EffectAuthor
{
    public override EffectStep ToStep() => Step("AddIncomingDamagePct", new() { ["加成"] = J(加成) });
}

// 压制标记
public sealed record SetSuppressionFlagStep(string Flag, bool Value = true) : EffectAuthor
{
    /// <summary>
    /// Value defaults to true, so SetSuppressionFlagStep("x") writes value true.
    /// </summary>
    public override EffectStep ToStep() => Step("SetSuppressionFlag", new() { ["flag"] = J(Flag), ["value"] = J(Value) });
}

// 直改 / 命中 / 回报 命名折扣
public sealed record ModifyNamedModifierStep(string Key, string Value, string? ContribKey = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var a = new Dictionary<string, JsonElement> { ["key"] = J(Key), ["value"] = J(Value) };
        // Null and empty ContribKey both leave contrib_key out of the arguments instead of writing
        // an empty value.
        if (!string.IsNullOrEmpty(ContribKey)) a["contrib_key"] = J(ContribKey);
        return Step("ModifyNamedModifier", a);
    }
}
public sealed record ModifyProbabilityStep(string Key, string Delta, string? ContribKey = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var a = new Dictionary<string, JsonElement> { ["key"] = J(Key), ["delta"] = J(Delta) };
        // Same omission rule as ModifyNamedModifierStep.
        if (!string.IsNullOrEmpty(ContribKey)) a["contrib_key"] = J(ContribKey);
        return Step("ModifyProbability", a);
    }
}

// 可见性 / 信息
public sealed record ShowSkillTipStep(string Text) : EffectAuthor
{
    public override EffectStep ToStep() => Step("ShowSkillTip", new() { ["text"] = J(Text) });
}
public sealed record RevealTargetInfoStep() : EffectAuthor
{
    /// <summary>
    /// Passes null arguments, whereas PlayFloatTextStep with all fields unset still passes an empty
    /// dictionary.
    /// </summary>
    public override EffectStep ToStep() => Step("RevealTargetInfo", null);
}
public sealed record PlayFloatTextStep(string? Dtype = null, string? Value = null, string? Asset = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var a = new Dictionary<string, JsonElement>();
        // Each optional field is written only when non-empty, so PlayFloatTextStep(Value: "12")
        // yields a map holding only the value key.
        if (!string.IsNullOrEmpty(Dtype)) a["dtype"] = J(Dtype);
        if (!string.IsNullOrEmpty(Value)) a["value"] = J(Value);
        if (!string.IsNullOrEmpty(Asset)) a["asset"] = J(Asset);
        return Step("PlayFloatText", a);
    }
}
