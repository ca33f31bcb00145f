/*
 * Carries one mechanism evaluation's win, battle-end, winner and loot flags.
 */
namespace Lordemex.SharedLogic.Battle.EncounterV2;

public readonly record struct MechanismEvaluationResult(
    bool ImmediateAllyWin,
    bool ShouldFinalizeBattle,
    string? WinnerOverride,
    bool BonusLootBag);
