/*
 * Immutable per-unit foot ring and arrow state; the update tick defaults to 0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleFootIndicatorState(
    int Unit,
    BattleFootIndicatorCamp Camp,
    bool ShowRing,
    bool ShowArrow,
    float ArrowAngleDeg,
    int UpdatedTick = 0);
