/*
 * Fixed combat numbers and text keys kept as public constants, with no logic of their own. Each
 * const value is compiled into any assembly that reads it, so a changed value reaches that
 * assembly only after it is rebuilt.
 */
namespace Lordemex.SharedLogic.BattleProcess;

public static class CombatDefaults
{
    public const int BaseCritRatePercent = 5;
    public const int BaseDodgeRatePercent = 5;
    public const int BaseHitRatePercent = 10;
    public const int CritRateCapPercent = 100;
    public const int CritLevelPer1Percent = 30;
    public const double PierceDefIgnorePerLevel = 0.002;
    public const int FrenzyProcChanceDivisor = 1000;
    public const double FrenzyDefenseToAtkRatio = 0.03;
    public const int SealLevelDivisorBase = 25;
    public const double SealLevelMultiplier = 10.0;
    public const double CritDamageMultiplier = 2.0;
    public const int SuperCritTriggerPercent = 25;
    /// <summary>
    /// Divided by 100, the bounds 300 and 400 are 3.0 and 4.0. The Min bound must stay at or below
    /// the Max bound for a range between them to hold.
    /// </summary>
    public const int SuperCritMultMinPct = 300;
    public const int SuperCritMultMaxPct = 400;
    /// <summary>
    /// These key strings are plain text compared by value, so any key written elsewhere must match
    /// them character for character.
    /// </summary>
    public const string BiShaCritBonusKey = "必杀";
    public const string SuperBiShaFlagKey = "超级必杀";
    public const string SpellCritBonusKey = "法暴";
    public const string SuperSpellCritFlagKey = "超级法暴";
    public const int SuperSpellCritTriggerPercent = 15;
    public const string CritJumpTriggerKey = "暴伤跃迁率";
    public const string SpellCritJumpTriggerKey = "法术暴伤跃迁率";
    public const string CritRollCountKey = "暴击判定次数";
    public const string MultiCritDoubleKey = "多暴翻倍";
    public const int PetAutoFleeBaseThresholdPct = 40;
    public const int PetAutoFleeChancePct = 10;
    public const string SpiritFlagKey = "精神";
    public const double SpiritPhysicalReductionPct = 0.2;
}
