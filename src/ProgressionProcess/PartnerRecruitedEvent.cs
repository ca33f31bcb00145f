/*
 * Immutable record of a partner recruitment, usable wherever an IDomainEvent is expected; the
 * using line imports that interface's namespace.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.ProgressionProcess;

public sealed record PartnerRecruitedEvent(
    long AccountId,
    long CharacterId,
    string RoleId,
    string RoleNameZh,
    string InitialSectId,
    int RecruitSlotIndex,
    int ReincarnationIndex,
    bool JoinedActiveParty,
    int UnlockedAtlasCount,
    DateTimeOffset OccurredAtUtc) : IDomainEvent;
