namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// 跃迁检查结果（Allowed / BlockedReason / GuardId），
/// 供原生引擎据此拒绝飞行/回城等跃迁。
/// </summary>
public sealed record TravelCheckResult(bool Allowed, string? BlockedReason = null, string? GuardId = null)
{
    /// <summary>
    /// Records are immutable, so one shared "allowed" instance can be returned for every passing
    /// check.
    /// </summary>
    public static readonly TravelCheckResult Ok = new(true);
}

/// <summary>
/// 移动步检查结果
/// (TriggeredAmbush, GuardId, EncounterGroupId, CurrentStepCount, InterruptedReadBar)。
/// 引擎据此触发伏击。
/// </summary>
public sealed record StepMoveCheckResult(
    bool TriggeredAmbush,
    string? GuardId,
    string? EncounterGroupId,
    int CurrentStepCount,
    bool InterruptedReadBar = false);

/// <summary>
/// 伏击触发事件。
/// </summary>
public sealed record TravelAmbushTriggeredEvent(
    long AccountId,
    string GuardId,
    string EncounterGroupId,
    int MapId,
    int X,
    int Y,
    int StepCount,
    DateTimeOffset OccurredAtUtc) : Lordemex.SharedLogic.Interoperability.IDomainEvent;
