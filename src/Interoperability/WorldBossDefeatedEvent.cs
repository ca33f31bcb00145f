namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 世界 BOSS 击败事件。原 EconomyLib.Events.WorldBossDefeatedEvent 的实现,
/// 收拢到 SharedLogic 作为跨进程契约。
/// </summary>
public sealed record WorldBossDefeatedEvent(
    string BossInstanceId,
    string BossTemplateId,
    IReadOnlyList<long> ParticipantAccountIds,
    IReadOnlyDictionary<long, long>? DamageByAccount = null) : IDomainEvent
{
    /// <summary>
    /// Defaults to construction time in UTC. DamageByAccount is optional and may be null, so a
    /// consumer crediting damage must handle its absence.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
