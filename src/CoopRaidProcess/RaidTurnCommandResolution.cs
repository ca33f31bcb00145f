/*
 * Immutable outcome of resolving one raid turn command for an account and role, noting any gambit
 * fallback.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.CoopRaidProcess;

public sealed record RaidTurnCommandResolution(
    long AccountId,
    int RoleId,
    bool UsedGambitFallback,
    string ResolvedActionType,
    string? ResolvedSkillId,
    int ResolvedTargetSlot,
    string? FallbackReasonZh);
