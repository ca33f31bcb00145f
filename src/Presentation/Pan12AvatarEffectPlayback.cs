/*
 * Immutable records describe one avatar effect and the results of updating or advancing effect
 * playback; each entry derives its remaining time and expiry from its duration and elapsed
 * seconds.
 */
namespace Lordemex.SharedLogic.Presentation;

using System.Collections.Generic;
using Lordemex.SharedLogic.Network;
using Lordemex.SharedLogic.Network.Dto.Game;

public sealed record Pan12AvatarEffectEntry(
    long Sequence,
    int Unit,
    string EffectId,
    string EffectKey,
    string AssetId,
    string Slot,
    bool Loop,
    double DurationSeconds,
    double ElapsedSeconds)
{
    /// <summary>
    /// A loop with duration 0 never runs out; otherwise, duration 3 with 5 seconds elapsed clamps
    /// to 0 rather than -2.
    /// </summary>
    public double RemainingSeconds => Loop && DurationSeconds <= 0d
        ? double.PositiveInfinity
        : System.Math.Max(0d, DurationSeconds - ElapsedSeconds);

    public bool IsIndefinite => Loop && DurationSeconds <= 0d;

    public bool IsExpired => !IsIndefinite && ElapsedSeconds >= DurationSeconds;
}

public readonly record struct Pan12AvatarEffectUpdateResult(
    bool Accepted,
    bool Cleared,
    bool ShouldMountVisual,
    bool DegradedAndCompleted,
    Pan12AvatarEffectEntry? Entry,
    IReadOnlyList<Pan12AvatarEffectEntry> RemovedEntries);

public sealed record Pan12AdvanceResult(
    bool Changed,
    IReadOnlyList<Pan12AvatarEffectEntry> CompletedAvatarEffects);
