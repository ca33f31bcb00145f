/*
 * Immutable snapshot of one raid stage node: its lane, type, status, encounters, escort progress,
 * first sub-kill and clearing squad.
 */
using System;
using System.Text.Json;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// As a positional record, two snapshots are equal only when every field matches, including the
/// nullable timestamps.
/// </summary>
public sealed record RaidStageNodeSnapshot(
    string NodeId,
    string DisplayName,
    string Lane,
    RaidStageNodeType NodeType,
    RaidStageNodeStatus Status,
    string? EncounterId,
    string? SecondaryEncounterId,
    int EscortProgressPct,
    string? FirstSubKillKey,
    DateTimeOffset? FirstSubKillAtUtc,
    string? ClearedBySquadId,
    DateTimeOffset? ClearedAtUtc,
    string? AuraKeyToStrip,
    string? SupportBannerZh);
