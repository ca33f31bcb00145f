/*
 * Reports the outcome of applying a snapshot: whether it was accepted, the mode or reject reason,
 * flags for replay and clearing, and an optional diff.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan09SnapshotApplyResult(
    bool Accepted,
    Pan09SnapshotApplyMode Mode,
    Pan09SnapshotRejectReason RejectReason,
    string Diagnostic,
    bool SuppressTransientReplay,
    bool ShouldClearMissingGroups,
    string? BattleId,
    long? AuthoritativeActionSeq,
    string? SnapshotTiming,
    Pan09ReconcileDiff? Diff,
    IReadOnlyList<BattleBossPhaseSnapshotDto> LegacyBossPhases);
