/*
 * Immutable per-account squad slot record; callers may omit the last three parameters, which then
 * default to false, false and "focus_low_hp".
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.CoopRaidProcess;

public sealed record RaidSquadMemberSlot(
    long AccountId,
    string SquadId,
    string PlayerName,
    string AssignedLane,
    int RoleCountControlled,
    IReadOnlyList<int> RoleIds,
    int TeamAvgLevel,
    long CurrentMeritBalance,
    bool IsFirstClearNovice = false,
    bool IsShadowAiSquad = false,
    string GambitFallbackProfileId = "focus_low_hp");
