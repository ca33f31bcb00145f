using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Published when an achievement-related metric value changes for an account.
/// </summary>
/// <param name="AccountId">The account owning the metric.</param>
/// <param name="MetricKey">Logical metric key.</param>
/// <param name="CurrentValue">New absolute value of the metric after the update.</param>
/// <param name="Delta">Signed delta applied to the metric in this event (defaults to 1).</param>
public sealed record AchievementMetricUpdatedEvent(
    long AccountId,
    string MetricKey,
    long CurrentValue,
    int Delta = 1) : IDomainEvent
{
    /// <summary>Timestamp (UTC) when the event was created.</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
