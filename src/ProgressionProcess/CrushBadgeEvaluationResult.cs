/*
 * Record reporting badge qualification with turn count, turn limit and optional ReasonZh.
 */
namespace Lordemex.SharedLogic.ProgressionProcess;

public sealed record CrushBadgeEvaluationResult(
    bool QualifiesForBadge,
    int TurnCount,
    int MaxAllowedTurns,
    string? ReasonZh);
