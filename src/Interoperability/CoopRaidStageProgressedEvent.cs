namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 阶段通关 ⇒ 组队共鸣链(热度/遗物/知识/验证/暂停等)。
///
/// — 发布者:CoopRaidService.SubmitStageClearAsync;
/// — 订阅者:远程 GameplayService.HostedService;
/// — 载荷契约见 CoopResonance 模块。
/// </summary>
public sealed record CoopRaidStageProgressedEvent(
    string RoomId,
    string RaidId,
    string StageId,                          // BarrierId
    long TriggeredByAccountId,
    IReadOnlyList<long> ParticipantAccountIds,
    bool IsStageCleared) : IDomainEvent
{
    /// <summary>
    /// Defaults to construction time in UTC; the record carries no other timestamp, so subscribers
    /// ordering stage clears within one room depend on this value being preserved in transit.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
