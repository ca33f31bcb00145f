/*
 * Immutable outcome of a role recruitment attempt, with optional error details and party figures.
 */
namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// Generated record equality compares UnselectedRoleIdsInSlot by reference, not by its elements.
/// </summary>
public sealed record RoleRecruitmentResult(
    bool Succeeded,
    string? ErrorCode,
    string? MessageZh,
    string? RoleId,
    int SlotIndex,
    long CharacterId,
    bool JoinedActiveParty,
    int ActivePartyCount,
    int BenchCount,
    int UnlockedAtlasCount,
    int EffectiveSectSkillLevel,
    IReadOnlyList<string> UnselectedRoleIdsInSlot);
