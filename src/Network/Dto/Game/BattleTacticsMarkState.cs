/*
 * Immutable per-unit tactics mark with id, kind and text; the tick defaults to 0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleTacticsMarkState(
    int Unit,
    string MarkId,
    BattleTacticsMarkKind Kind,
    string Text,
    string SubTagText,
    int UpdatedTick = 0);
