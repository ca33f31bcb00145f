/*
 * Immutable per-unit intent telegraph with severity and target unit; the update tick defaults to
 * 0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleIntentTelegraphState(
    int Unit,
    string IntentKey,
    string Label,
    BattleIntentSeverity Severity,
    int TargetUnit,
    string SubTagText,
    int UpdatedTick = 0);
