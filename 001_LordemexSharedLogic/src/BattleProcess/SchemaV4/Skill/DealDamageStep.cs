namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 对目标造成标准魔法伤害。
/// </summary>
public sealed record DealDamageStep(MagicFormula Formula, double SequentialDelaySec = 0) : EffectAuthor
{
    /// <summary>
    /// SequentialDelaySec is not passed into the step; only the formula is emitted.
    /// </summary>
    public override EffectStep ToStep() => Step("DealDamage", new() { ["formula"] = Formula.ToJson() });
}
