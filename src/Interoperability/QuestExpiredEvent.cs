using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Published when a quest expires.
/// </summary>
public sealed record QuestExpiredEvent(
    long AccountId,
    string QuestKey,
    int QuestId,
    string? Category = null) : IDomainEvent
{
    /// <summary>Timestamp (UTC) when the event was created.</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
