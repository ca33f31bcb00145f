/*
 * Two immutable co-op raid domain events: one for a raid mechanism stripping a boss aura, with the
 * remaining auras, and one for a cleared room, with participants and low-tax slots granted.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>副本机制触发事件（强制护盾撕裂/赐福等）。</summary>
public sealed record RaidMechanismTriggeredEvent(
    string RoomId,
    string RaidId,
    string NodeId,
    RaidStageNodeType NodeType,
    string TriggeredBySquadId,
    string StrippedAuraKey,
    string SupportBannerZh,
    IReadOnlyDictionary<string, bool> RemainingBossAuras,
    DateTimeOffset OccurredAtUtc) : IDomainEvent
{
    /// <summary>
    /// Each new instance gets a fresh id unless one is set at init; a `with` copy keeps the
    /// original id.
    /// </summary>
    public Guid EventId { get; init; } = Guid.NewGuid();
    public string SourceDomain => "coop_raid";
}

/// <summary>副本通关事件（用于低税额度分发）。</summary>
public sealed record RaidRoomClearedEvent(
    string RoomId,
    string RaidId,
    CoopRaidMode Mode,
    RaidClearRating Rating,
    int ElapsedSeconds,
    int WipeCount,
    IReadOnlyList<long> ParticipantAccountIds,
    bool TriggeredNoviceMutualAid,
    int GrantedLowTaxSlotsPerMember,
    DateTimeOffset OccurredAtUtc) : IDomainEvent
{
    /// <summary>
    /// Same id rule as the mechanism event, so the two events can share one event id space.
    /// </summary>
    public Guid EventId { get; init; } = Guid.NewGuid();
    /// <summary>
    /// Computed rather than stored, so it cannot be overridden per instance.
    /// </summary>
    public string SourceDomain => "coop_raid";
}
