/*
 * Immutable record of one account's turn command; GambitProfileId defaults to "focus_low_hp" when
 * omitted.
 */
namespace Lordemex.SharedLogic.CoopRaidProcess;

public sealed record RaidTurnCommandInput(
    long AccountId,
    int RoleId,
    string SelectedSkillId,
    int? TargetSlotIndex,
    bool IsDisconnectedOrTimedOut,
    int ElapsedTurnWaitMs,
    string GambitProfileId = "focus_low_hp");
