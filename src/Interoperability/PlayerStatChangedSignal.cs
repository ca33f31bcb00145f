namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Platform signal emitted after a player stat changes.
/// Kept in SharedLogic so GameState exposes a readonly directed-event contract.
/// </summary>
public sealed record PlayerStatChangedSignal(
    long AccountId,
    string MetricKey,
    StatBucketType BucketType,
    string BucketKey,
    long Delta,
    long NewValue,
    DateTimeOffset OccurredAtUtc,
    int ReincarnationSeq = 0);
