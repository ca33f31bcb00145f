using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Published when an account completes a quest outright.
/// </summary>
public sealed record QuestCompletedEvent(
    long AccountId,
    string QuestKey,
    int QuestId,
    string? Category = null,
    string? FlowId = null,
    IReadOnlyList<string>? FlagsSet = null) : IDomainEvent
{
    /// <summary>Timestamp (UTC) when the event was created.</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
