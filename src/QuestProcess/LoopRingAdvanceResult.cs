namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 轮环往复推进结果。
/// </summary>
public sealed record LoopRingAdvanceResult(
    bool Advanced,
    string ChainId,
    int CompletedRing,
    int NextRing,
    bool RoundCompleted,
    int CompletedRoundsInCycle,
    int GrantedExp,
    int GrantedMoney,
    string FormattedTrackerText);
