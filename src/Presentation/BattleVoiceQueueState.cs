/*
 * Keeps the battle voice queue as pure state and plays no audio itself: one active voice with a
 * millisecond countdown, a pending list ordered by priority, and one staged entrance slot each for
 * a role and a summon. Callers feed payloads through Enqueue or the entrance stage-and-flush pair.
 * They drive time through Advance, NotifyCurrentFinished or UpdateActiveDurationMs, and read the
 * returned result records to start or stop real playback. Promotion from pending always takes the
 * head entry, so the ordering kept by InsertOrdered decides what plays next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 旧 C# fallback 战斗语音队列的平台无关状态核心。
/// 队列在状态核内部只负责顺序和 TTL maintenance。
/// </summary>
public sealed class BattleVoiceQueueState
{
    /// <summary>
    /// A lower number means a higher priority, so comparisons such as entry.Priority &lt;
    /// active.Priority treat Boss as the most urgent tier.
    /// </summary>
    public const int PriorityBoss = 1;
    public const int PriorityNpc = 2;
    public const int PriorityRole = 3;

    /// <summary>
    /// Used as the countdown when a payload gives no positive DurationMs. UpdateActiveDurationMs
    /// can later replace it with the measured clip length.
    /// </summary>
    public const int DefaultFallbackDurationMs = 1500;
    public const int DefaultMaxPendingCapacity = 32;

    private readonly List<BattleVoiceEntry> _pending = new();
    private readonly int _maxPendingCapacity;

    /// <summary>
    /// Pre-incremented, so the first entry gets sequence 1. Callers use sequences to target one
    /// specific active voice.
    /// </summary>
    private long _nextSequence;
    private BattleVoiceEntry? _activeVoice;
    /// <summary>
    /// Advance can push this below zero just before completion, and ActiveRemainingMs hides that by
    /// clamping to 0.
    /// </summary>
    private double _activeRemainingMs;

    /// <summary>
    /// Each slot holds at most one payload until FlushEntranceVoices or a clear empties it.
    /// </summary>
    private BattleVoiceOpPayload? _stagedEntranceRole;
    private BattleVoiceOpPayload? _stagedEntranceSummon;

    public BattleVoiceQueueState(int maxPendingCapacity = DefaultMaxPendingCapacity)
    {
        // Values below 1 are raised to 1, so 0 or -5 still allow one pending entry.
        _maxPendingCapacity = Math.Max(1, maxPendingCapacity);
    }

    public BattleVoiceEntry? ActiveVoice => _activeVoice;

    public double ActiveRemainingMs => _activeVoice is null ? 0d : Math.Max(0d, _activeRemainingMs);

    public int PendingCount => _pending.Count;

    /// <summary>
    /// Returns a copy, so callers can iterate it while the queue keeps changing.
    /// </summary>
    public IReadOnlyList<BattleVoiceEntry> PendingSnapshot => _pending.ToArray();

    public bool HasActiveOrPending => _activeVoice is not null || _pending.Count > 0;

    public int StagedEntranceCount => (_stagedEntranceRole is not null ? 1 : 0) + (_stagedEntranceSummon is not null ? 1 : 0);

    public int TotalStartedCount { get; private set; }

    public int TotalPreemptedCount { get; private set; }

    public int TotalCompletedCount { get; private set; }

    /// <summary>
    /// An explicit positive Priority wins over the tier text. For example, 7 clamps to 3 (role),
    /// while 0 or a negative value falls through to the tier name. A missing or unknown tier gives
    /// role.
    /// </summary>
    public static int ResolvePriority(BattleVoiceOpPayload? payload)
    {
        if (payload is null)
            return PriorityRole;

        if (payload.Priority > 0)
            return Math.Clamp(payload.Priority, PriorityBoss, PriorityRole);

        var tier = (payload.PriorityTier ?? string.Empty).Trim();
        if (string.Equals(tier, "boss", StringComparison.OrdinalIgnoreCase))
            return PriorityBoss;
        if (string.Equals(tier, "npc", StringComparison.OrdinalIgnoreCase))
            return PriorityNpc;

        return PriorityRole;
    }

    /// <summary>
    /// Any value at or below 1 maps to Boss, 2 maps to Npc, and everything else maps to Role.
    /// </summary>
    public static BattleVoicePriorityTier ToTier(int priority)
        => priority switch
        {
            <= PriorityBoss => BattleVoicePriorityTier.Boss,
            PriorityNpc => BattleVoicePriorityTier.Npc,
            _ => BattleVoicePriorityTier.Role,
        };

    public static string ToTierName(BattleVoicePriorityTier tier)
        => tier switch
        {
            BattleVoicePriorityTier.Boss => "boss",
            BattleVoicePriorityTier.Npc => "npc",
            _ => "role",
        };

    /// <summary>
    /// Returns default (not accepted) for a null payload or a blank voice id. Otherwise the entry
    /// either starts at once when nothing is active, preempts the active voice, or joins the
    /// pending list. A clear payload empties everything first, and it only goes on to enqueue when
    /// it also carries a VoiceId.
    /// </summary>
    public BattleVoiceEnqueueResult Enqueue(BattleVoiceOpPayload? payload)
    {
        if (payload is null)
            return default;

        BattleVoiceEntry? clearedVoice = null;
        var clearedPending = 0;
        var isClear = payload.Clear || string.Equals(payload.Scene, "clear", StringComparison.OrdinalIgnoreCase);
        if (isClear)
        {
            var clear = ClearAll();
            clearedVoice = clear.StoppedVoice;
            clearedPending = clear.ClearedPendingCount;
            if (string.IsNullOrWhiteSpace(payload.VoiceId))
            {
                return new BattleVoiceEnqueueResult(
                    Accepted: true,
                    Cleared: true,
                    ClearedPendingCount: clearedPending,
                    StoppedVoice: clearedVoice);
            }
        }

        var voiceId = (payload.VoiceId ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(voiceId))
            return default;

        var priority = ResolvePriority(payload);
        var tier = ToTier(priority);
        // A zero or negative duration falls back to 1500 ms and is recorded as not explicit.
        var durationProvided = payload.DurationMs > 0;
        var durationMs = durationProvided ? payload.DurationMs : DefaultFallbackDurationMs;
        var scene = string.IsNullOrWhiteSpace(payload.Scene) ? "action" : payload.Scene.Trim();
        // NaN or an infinite volume becomes 1. Finite values clamp to 0..2, so 3.5 becomes 2.
        var volume = float.IsFinite(payload.Volume)
            ? Math.Clamp(payload.Volume, 0f, 2f)
            : 1f;

        var entry = new BattleVoiceEntry(
            Sequence: ++_nextSequence,
            Unit: payload.Unit,
            VoiceId: voiceId,
            SoundProject: (payload.SoundProject ?? string.Empty).Trim(),
            Tier: tier,
            Priority: priority,
            Scene: scene,
            Volume: volume,
            DurationMs: durationMs,
            HasExplicitDuration: durationProvided,
            PreemptLower: payload.PreemptLower,
            MuteActions: payload.MuteActions);

        if (_activeVoice is null)
        {
            StartInternal(entry);
            // StoppedVoice reports the voice the clear stopped, if there was one.
            return new BattleVoiceEnqueueResult(true, isClear, clearedPending, clearedVoice, StartedVoice: entry);
        }

        // Preemption needs a strictly smaller priority number, so equal tiers queue instead. The
        // preempted voice is not put back into pending and is not counted as completed.
        if (entry.PreemptLower && entry.Priority < _activeVoice.Priority)
        {
            var preemptedVoice = _activeVoice;
            TotalPreemptedCount += 1;
            StartInternal(entry);
            // StoppedVoice carries the preempted voice here, so the caller can stop its playback.
            return new BattleVoiceEnqueueResult(true, isClear, clearedPending, preemptedVoice, StartedVoice: entry);
        }

        InsertOrdered(entry);
        BattleVoiceEntry? dropped = null;
        // Overflow drops the last entry, which is the newest cue of the lowest tier present. That
        // can be the entry just queued, so callers should check DroppedVoice against QueuedVoice.
        if (_pending.Count > _maxPendingCapacity)
        {
            var dropIndex = _pending.Count - 1;
            dropped = _pending[dropIndex];
            _pending.RemoveAt(dropIndex);
        }

        return new BattleVoiceEnqueueResult(
            Accepted: true,
            Cleared: isClear,
            ClearedPendingCount: clearedPending,
            StoppedVoice: clearedVoice,
            QueuedVoice: entry,
            DroppedVoice: dropped);
    }

    /// <summary>
    /// A negative or non-finite delta counts as 0. When nothing is active but entries are pending,
    /// the head starts without using the delta. Time left over is not carried forward: with 100 ms
    /// remaining and a delta of 250, the voice completes and the next one starts with its full
    /// DurationMs.
    /// </summary>
    public BattleVoiceAdvanceResult Advance(double deltaMs)
    {
        if (!double.IsFinite(deltaMs) || deltaMs < 0d)
            deltaMs = 0d;

        if (_activeVoice is null)
        {
            if (_pending.Count == 0)
                return default;

            var headlessStarted = PopNextPending();
            StartInternal(headlessStarted);
            return new BattleVoiceAdvanceResult(true, null, headlessStarted);
        }

        _activeRemainingMs -= deltaMs;
        if (_activeRemainingMs > 0d)
            return default;

        return CompleteActiveAndPromoteNext();
    }

    /// <summary>
    /// With a sequence given, a finish report for a voice that has already been replaced or
    /// preempted does nothing. With null, whatever is active completes.
    /// </summary>
    public BattleVoiceAdvanceResult NotifyCurrentFinished(long? expectedSequence = null)
    {
        if (_activeVoice is null)
            return default;

        if (expectedSequence is not null && _activeVoice.Sequence != expectedSequence.Value)
            return default;

        return CompleteActiveAndPromoteNext();
    }

    /// <summary>
    /// The countdown becomes the measured length plus the margin; for example, 2000 + 60 gives 2060
    /// ms. This applies only to the active sequence and a positive, finite length. A negative
    /// margin counts as 0.
    /// </summary>
    public bool UpdateActiveDurationMs(long sequence, double actualDurationMs, double guardMarginMs = 60d)
    {
        if (_activeVoice is null || _activeVoice.Sequence != sequence)
            return false;
        if (!double.IsFinite(actualDurationMs) || actualDurationMs <= 0d)
            return false;

        _activeRemainingMs = actualDurationMs + Math.Max(0d, guardMarginMs);
        return true;
    }

    /// <summary>
    /// Refuses to overwrite a filled slot, so the first staged entrance of each kind is kept until
    /// a flush or a clear.
    /// </summary>
    public bool StageEntranceVoice(BattleVoiceOpPayload? payload, bool isSummon)
    {
        if (payload is null || string.IsNullOrWhiteSpace(payload.VoiceId))
            return false;

        if (isSummon)
        {
            if (_stagedEntranceSummon is not null)
                return false;

            _stagedEntranceSummon = payload;
            return true;
        }

        if (_stagedEntranceRole is not null)
            return false;

        _stagedEntranceRole = payload;
        return true;
    }

    /// <summary>
    /// Both slots are emptied whichever payload is chosen, so the other staged voice is dropped.
    /// The chosen payload then goes through the full Enqueue path, including clearing and
    /// preemption.
    /// </summary>
    public BattleVoiceEnqueueResult FlushEntranceVoices(bool preferSummonWhenBothPresent)
    {
        BattleVoiceOpPayload? selected;
        if (_stagedEntranceRole is not null && _stagedEntranceSummon is not null)
            selected = preferSummonWhenBothPresent ? _stagedEntranceSummon : _stagedEntranceRole;
        else
            selected = _stagedEntranceRole ?? _stagedEntranceSummon;

        _stagedEntranceRole = null;
        _stagedEntranceSummon = null;
        return selected is null ? default : Enqueue(selected);
    }

    /// <summary>
    /// Unit 0 works as a wildcard on either side: a unitId of 0 asks in general, and an active
    /// voice with unit 0 mutes every unit.
    /// </summary>
    public bool ShouldMuteActionSfx(int unitId = 0)
    {
        if (_activeVoice is null || !_activeVoice.MuteActions)
            return false;

        return unitId == 0 || _activeVoice.Unit == 0 || _activeVoice.Unit == unitId;
    }

    /// <summary>
    /// Unit 0 clears nothing. Staged, pending and active entries of the unit are removed. If the
    /// active voice stops, the next pending entry starts at once and is reported. The stopped voice
    /// is not counted as completed.
    /// </summary>
    public BattleVoiceClearResult ClearUnit(int unitId)
    {
        if (unitId == 0)
            return default;

        if (_stagedEntranceRole is not null && _stagedEntranceRole.Unit == unitId)
            _stagedEntranceRole = null;
        if (_stagedEntranceSummon is not null && _stagedEntranceSummon.Unit == unitId)
            _stagedEntranceSummon = null;

        var pendingCleared = _pending.RemoveAll(e => e.Unit == unitId);
        if (_activeVoice is not null && _activeVoice.Unit == unitId)
        {
            var stopped = _activeVoice;
            _activeVoice = null;
            _activeRemainingMs = 0d;
            BattleVoiceEntry? started = null;
            if (_pending.Count > 0)
            {
                started = PopNextPending();
                StartInternal(started);
            }

            return new BattleVoiceClearResult(stopped, pendingCleared, started);
        }

        return new BattleVoiceClearResult(null, pendingCleared, null);
    }

    /// <summary>
    /// Also drops staged entrance voices. It starts nothing and leaves the running counters
    /// unchanged.
    /// </summary>
    public BattleVoiceClearResult ClearAll()
    {
        var stopped = _activeVoice;
        var pendingCleared = _pending.Count;
        _activeVoice = null;
        _activeRemainingMs = 0d;
        _pending.Clear();
        _stagedEntranceRole = null;
        _stagedEntranceSummon = null;
        return new BattleVoiceClearResult(stopped, pendingCleared, null);
    }

    /// <summary>
    /// Shared by timer expiry and explicit finish reports. The first result flag is true when a
    /// voice completed or a new one started.
    /// </summary>
    private BattleVoiceAdvanceResult CompleteActiveAndPromoteNext()
    {
        var completed = _activeVoice;
        _activeVoice = null;
        _activeRemainingMs = 0d;
        if (completed is not null)
            TotalCompletedCount += 1;

        BattleVoiceEntry? next = null;
        if (_pending.Count > 0)
        {
            next = PopNextPending();
            StartInternal(next);
        }

        return new BattleVoiceAdvanceResult(completed is not null || next is not null, completed, next);
    }

    private void StartInternal(BattleVoiceEntry entry)
    {
        _activeVoice = entry;
        _activeRemainingMs = entry.DurationMs;
        TotalStartedCount += 1;
    }

    /// <summary>
    /// Inserts before the first entry with a larger priority number, so order within a tier is
    /// first-in, first-out. For example, adding a 2 to [1,2,2,3] puts it at index 3: [1,2,2,2,3].
    /// </summary>
    private void InsertOrdered(BattleVoiceEntry entry)
    {
        var insertAt = _pending.Count;
        for (var i = 0; i < _pending.Count; i++)
        {
            var existing = _pending[i];
            if (entry.Priority < existing.Priority)
            {
                insertAt = i;
                break;
            }
        }

        _pending.Insert(insertAt, entry);
    }

    /// <summary>
    /// Callers must first make sure the list is not empty. Index 0 is the oldest entry of the most
    /// urgent tier.
    /// </summary>
    private BattleVoiceEntry PopNextPending()
    {
        var next = _pending[0];
        _pending.RemoveAt(0);
        return next;
    }
}
