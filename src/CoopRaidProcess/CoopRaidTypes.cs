namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// HP 扣减结果。
/// </summary>
public sealed record CasDamageDeductionResult(
    long PreviousRemainingHp,
    long RawReportedDamage,
    long ActualDeductedDamage,
    long NewRemainingHp,
    bool IsFinalBlow,
    bool WasAlreadyDead);

/// <summary>
/// 战斗结算快照：全局 Boss 战的单次输入。
/// </summary>
public sealed record WorldBossDamageRunInput(
    string RunId,
    string AccountId,
    string TeamId,
    int EchelonIndex,
    int TeamAvgLevel,
    long RawDamage,
    int TurnsElapsed,
    IReadOnlyList<int> RoleIdsUsed,
    DateTimeOffset ReportedAtUtc);
