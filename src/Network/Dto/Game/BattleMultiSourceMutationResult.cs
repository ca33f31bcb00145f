namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 多重引用状态 apply / remove 后的领域结果。
/// 这里只描述业务可见变化，不绑定 EntityManager / NetworkManagerFacade / 原版 Unity 类型。
/// </summary>
public readonly record struct BattleMultiSourceMutationResult(
    bool Changed,
    bool ShouldShowVisual,
    bool ShouldUnloadVisual,
    bool IsVisualActive,
    int SourceRefCount,
    int ActiveSourceCount,
    int TotalRefCount,
    BattleStatusVisualSummary Summary);
