/*
 * Builds a DealDamage effect step carrying a magic formula's JSON and a sequential delay in
 * seconds, default zero.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 对目标造成标准魔法伤害。
/// </summary>
public sealed record DealDamageStep(MagicFormula Formula, double SequentialDelaySec = 0) : EffectAuthor
{
    public override EffectStep ToStep() => Step("DealDamage", new() { ["formula"] = Formula.ToJson(), ["sequential_delay_sec"] = J(SequentialDelaySec) });
}
