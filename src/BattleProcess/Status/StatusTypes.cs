/*
 * Status enumerations. StatusEffectKind uses the same numbers 1 to 7 as StatusType for the same
 * names and adds Neutral as 8. A cast between the two therefore keeps the name only for 1 to 7.
 */
namespace Lordemex.SharedLogic.BattleProcess.Status;

public enum DurationMode
{
    DotHot = 1,
    BuffDebuff = 2,
    Sustain = 3,
    Permanent = 4,
    ActionCount = 5
}

public enum StatusEffectKind
{
    Buff = 1,
    Debuff = 2,
    Seal = 3,
    Dot = 4,
    Hot = 5,
    Passive = 6,
    Global = 7,
    Neutral = 8
}

public enum StatusExclusiveClass
{
    None,
    Anomaly,
    ArtifactAnomaly,
    MeridianAnomaly,
    MeridianBuff
}

public enum StatusType
{
    Buff = 1,
    Debuff = 2,
    Seal = 3,
    Dot = 4,
    Hot = 5,
    Passive = 6,
    Global = 7
}
