/*
 * Uses the same DealDamage step name as DealDamageStep; only the formula's kind, reflect instead
 * of magic, tells them apart.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 反弹伤害步骤:按 <see cref="ReflectFormula"/> 造成伤害。
/// </summary>
public sealed record DealReflectDamageStep(ReflectFormula Formula) : EffectAuthor
{
    public override EffectStep ToStep() => Step("DealDamage", new()
    {
        ["formula"] = Formula.ToJson(),
    });
}
