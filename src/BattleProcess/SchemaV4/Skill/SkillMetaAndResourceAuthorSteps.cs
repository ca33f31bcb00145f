/*
 * Records for HP, MP, wound and action-bar effects map their positional parameters to snake_case
 * keys in the dictionary passed to Step under a fixed step name. The optional flags default to
 * false but are still added, so each key appears in the dictionary even when left unset.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// HealHp carries four entries: the amount string and three flags, each passed through J.
/// </summary>
public sealed record HealHpStep(string Amount, bool Fixed = false, bool ShowUncappedWhenFull = false, bool AppendCaster = false) : EffectAuthor
{ public override EffectStep ToStep() => Step("HealHp", new() { ["amount"] = J(Amount), ["fixed"] = J(Fixed), ["show_uncapped_when_full"] = J(ShowUncappedWhenFull), ["append_caster"] = J(AppendCaster) }); }
public sealed record HealMpStep(string Amount) : EffectAuthor { public override EffectStep ToStep() => Step("HealMp", new() { ["amount"] = J(Amount) }); }
public sealed record DamageMpStep(string Amount, bool Silent = false) : EffectAuthor
{ public override EffectStep ToStep() => Step("DamageMp", new() { ["amount"] = J(Amount), ["silent"] = J(Silent) }); }
public sealed record SetHpStep(string Value, bool CanKill = false) : EffectAuthor
{ public override EffectStep ToStep() => Step("SetHp", new() { ["value"] = J(Value), ["can_kill"] = J(CanKill) }); }
public sealed record DealMaxHpWoundStep(string Amount, bool ApplyToAllUnits = false) : EffectAuthor
{ public override EffectStep ToStep() => Step("DealMaxHpWound", new() { ["amount"] = J(Amount), ["apply_to_all_units"] = J(ApplyToAllUnits) }); }
public sealed record RecoverWoundStep(string Amount, bool ApplyToAllUnits = false) : EffectAuthor
{ public override EffectStep ToStep() => Step("RecoverWound", new() { ["amount"] = J(Amount), ["apply_to_all_units"] = J(ApplyToAllUnits) }); }
/// <summary>
/// Ratio is a double, unlike the string amounts and values in the other records.
/// </summary>
public sealed record SetActionBarStep(double Ratio) : EffectAuthor { public override EffectStep ToStep() => Step("SetActionBar", new() { ["ratio"] = J(Ratio) }); }
