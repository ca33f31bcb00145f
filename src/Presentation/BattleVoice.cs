/*
 * Immutable value records: one voice entry and three result shapes that pair flags or counts with
 * nullable entries.
 */
namespace Lordemex.SharedLogic.Presentation;

public sealed record BattleVoiceEntry(
    long Sequence,
    int Unit,
    string VoiceId,
    string SoundProject,
    BattleVoicePriorityTier Tier,
    int Priority,
    string Scene,
    float Volume,
    int DurationMs,
    bool HasExplicitDuration,
    bool PreemptLower,
    bool MuteActions);

/// <summary>
/// The four trailing entries default to null, so a caller sets only those that apply.
/// </summary>
public readonly record struct BattleVoiceEnqueueResult(
    bool Accepted,
    bool Cleared,
    int ClearedPendingCount,
    BattleVoiceEntry? StoppedVoice = null,
    BattleVoiceEntry? StartedVoice = null,
    BattleVoiceEntry? QueuedVoice = null,
    BattleVoiceEntry? DroppedVoice = null);

/// <summary>
/// A default instance has Changed false and both entries null.
/// </summary>
public readonly record struct BattleVoiceAdvanceResult(
    bool Changed,
    BattleVoiceEntry? CompletedVoice,
    BattleVoiceEntry? StartedVoice);

public readonly record struct BattleVoiceClearResult(
    BattleVoiceEntry? StoppedVoice,
    int ClearedPendingCount,
    BattleVoiceEntry? NextStartedVoice);
