using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Published when an account's active quest is cancelled.
/// </summary>
public sealed record QuestCancelledEvent(
    long AccountId,
    string QuestKey,
    int QuestId,
    string? Category = null) : IDomainEvent
{
    /// <summary>Timestamp (UTC) when the event was created.</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
