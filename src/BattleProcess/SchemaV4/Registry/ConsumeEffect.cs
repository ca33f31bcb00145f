namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    /// <summary>
    /// Base of the effects a school resource triggers when it is consumed
    /// (BattleResourceDef.ConsumeEffects).
    /// </summary>
    public abstract record ConsumeEffect;

    /// <summary>
    /// Consuming feeds a crit-level stack: each level adds DamagePerLevel, up to MaxStacks levels;
    /// the amount and the stack count are kept in the unit's ExtraData under AmountKey and
    /// StackKey (read back by HanZhanArtifact.CritLevelBonus).
    /// </summary>
    public sealed record CritLevelStack(
        string Name,
        int DamagePerLevel,
        int MaxStacks,
        string AmountKey,
        string StackKey) : ConsumeEffect;

    /// <summary>
    /// Consuming raises the result coefficient by CoefPerPoint for each point spent.
    /// </summary>
    public sealed record ResultCoefPerPoint(double CoefPerPoint) : ConsumeEffect;
}
