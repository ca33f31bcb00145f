/*
 * Holds one co-op raid room's state at a single moment, covering its identity, mode and status,
 * grand boss HP, stage nodes, squad slots, banners, counters, final rating and start and snapshot
 * times.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// Positional record: snapshots compare equal field by field, but list and dictionary fields
/// compare by reference, not by their contents.
/// </summary>
public sealed record CoopRaidRoomSnapshot(
    string RoomId,
    string RaidId,
    string RaidDisplayName,
    CoopRaidMode Mode,
    CoopRaidRoomStatus Status,
    int MeritTicketPerHuman,
    long GrandBossTotalHp,
    long GrandBossRemainingHp,
    double GrandBossHpPercent,
    IReadOnlyDictionary<string, bool> BossAuras,
    IReadOnlyList<RaidStageNodeSnapshot> StageNodes,
    IReadOnlyList<RaidSquadMemberSlot> SquadMembers,
    IReadOnlyList<string> SupportBanners,
    int WipeCount,
    int ElapsedSeconds,
    RaidClearRating FinalRating,
    bool NoviceMutualAidTriggered,
    DateTimeOffset StartedAtUtc,
    DateTimeOffset SnapshotAtUtc);
