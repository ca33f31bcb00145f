using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 某个角色某个 StatusKey 的聚合展示快照。
/// 客户端 / Unity 可以只消费这个 DTO，不必重复计算聚合业务规则。
/// </summary>
public sealed record BattleStatusVisualSummary(
    int TargetUnit,
    string StatusKey,
    string? Label,
    int ActiveSourceCount,
    int TotalRefCount,
    int AggregatedStacks,
    int MaxRemainingTurns,
    bool IsPermanent,
    bool ShowRedDot,
    IReadOnlyList<BattleStatusSourceEntry> Sources);
