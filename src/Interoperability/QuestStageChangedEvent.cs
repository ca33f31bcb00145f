using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Published when an account's quest stage advances from one stage to the next.
/// </summary>
/// <param name="AccountId">The account whose quest stage changed.</param>
/// <param name="QuestKey">String key of the quest.</param>
/// <param name="QuestId">Numeric quest identifier.</param>
/// <param name="PreviousStageId">The stage before the transition.</param>
/// <param name="NewStageId">The stage after the transition.</param>
/// <param name="Category">Optional category partition.</param>
public sealed record QuestStageChangedEvent(
    long AccountId,
    string QuestKey,
    int QuestId,
    int PreviousStageId,
    int NewStageId,
    string? Category = null) : IDomainEvent
{
    /// <summary>Timestamp (UTC) when the event was created.</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
