/*
 * Each record turns into an EffectStep through ToStep, which passes Step a fixed name; the first
 * three add no argument entries.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public sealed record SkipReleaseConditionStep : EffectAuthor { public override EffectStep ToStep() => Step("SkipReleaseCondition"); }
public sealed record EnableDodgeStep : EffectAuthor { public override EffectStep ToStep() => Step("EnableDodge"); }
public sealed record SetSealForbiddenStep : EffectAuthor { public override EffectStep ToStep() => Step("SetSealForbidden"); }
/// <summary>
/// Value stays a string, defaulting to "2.0", and goes under the "value" key.
/// </summary>
public sealed record SetHealCritMultStep(string Value = "2.0") : EffectAuthor { public override EffectStep ToStep() => Step("SetHealCritMult", new() { ["value"] = J(Value) }); }
