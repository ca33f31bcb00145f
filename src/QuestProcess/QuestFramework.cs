/*
 * Immutable records that carry a quest's lifecycle state, the outcome of a per-cycle lockout
 * check, and the outcome of an atomic quest cancellation.
 */
namespace Lordemex.SharedLogic.QuestProcess;

using System.Text.Json;

/// <summary>
/// When progress is omitted, it defaults to 0 of 1.
/// </summary>
public sealed record QuestLifecycleMetadata(
    string QuestKey,
    QuestTrackKind TrackKind,
    string Category,
    string Title,
    bool CanCancel,
    long? ExpireUnixSec,
    string? DecayTierTag,
    bool IsReadyToSubmit,
    int ProgressCurrent = 0,
    int ProgressTarget = 1);

public sealed record CycleLockoutCheckResult(
    bool IsLocked,
    string? LockKey,
    CycleGranularity Granularity,
    string BucketKey,
    int CompletedCount,
    int MaxQuota,
    string? Reason = null);

/// <summary>
/// Each cleanup count defaults to zero, and Reason defaults to null.
/// </summary>
public sealed record QuestAtomicCancelResult(
    bool Cancelled,
    string QuestKey,
    QuestTrackKind TrackKind,
    string? Reason = null,
    int PurgedItemCount = 0,
    int ClearedSpawnCount = 0,
    int StoppedRunCount = 0);
