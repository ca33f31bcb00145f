/*
 * Each record carries one account-scoped domain event and stamps OccurredAtUtc with the current
 * UTC time at construction, which callers may override in an object initializer.
 */
namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Canonical domain events shared between client and server
/// </summary>
public sealed record SessionDisconnectedEvent(
    long AccountId,
    string SessionId,
    string? Username = null,
    int RemainingAccountSessions = 0) : IDomainEvent
{
    /// <summary>
    /// The timestamp is part of record value equality, so otherwise identical events created at
    /// different moments compare unequal, and a with-expression keeps the original time.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>
/// IsRoundCompleted is supplied by the creator, not derived from CompletedRing and MaxRingPerRound.
/// </summary>
public sealed record LoopRingCompletedEvent(
    long AccountId,
    string ChainId,
    int CompletedRing,
    int MaxRingPerRound,
    int TotalCompletedRings,
    int CompletedRoundsToday,
    bool IsRoundCompleted) : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed record ProgressionMilestoneEvent(
    long AccountId,
    string Category,
    string MilestoneKey,
    int MilestoneValue,
    string? DisplayName = null) : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed record StoryChoiceMadeEvent(
    long AccountId,
    string SourceKind,
    string ScopeKey,
    string ChoiceKey,
    string? NodeId = null,
    string? FlowId = null) : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
