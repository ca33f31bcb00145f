namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Four-bucket player stat snapshot used by platform read APIs and Tavern hints.
/// </summary>
public sealed record PlayerStatFourBucketSnapshot(
    string MetricKey,
    long DailyValue,
    string DailyBucketKey,
    long WeeklyValue,
    string WeeklyBucketKey,
    long PerReincarnationValue,
    string PerReincarnationBucketKey,
    long LifetimeValue);
