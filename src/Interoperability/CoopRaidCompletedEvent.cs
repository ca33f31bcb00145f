/*
 * Immutable record carrying one co-op raid clear, with its room, raid, rating, duration and
 * participant account ids, exposed as a domain event through IDomainEvent.
 */
namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 组队副本通关事件(段位成绩)。
/// — 发布者:<c>CoopRaidService.SubmitStageClearAsync</c>(SharedLogic 进程内发布)。
/// — 订阅者:远程 GameplayService.HostedService → 成就 + 进度查询缓存。
/// </summary>
public sealed record CoopRaidCompletedEvent(
    string RoomId,
    string RaidId,
    string ClearRating,                                      // "SS"/"S+" 等段位
    int ClearDurationSec,
    IReadOnlyList<long> ParticipantAccountIds,
    IReadOnlyList<long>? FirstClearNoviceAccountIds = null) : IDomainEvent
{
    /// <summary>
    /// Set to the UTC time at construction unless an object initializer or with-expression supplies
    /// another value.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
