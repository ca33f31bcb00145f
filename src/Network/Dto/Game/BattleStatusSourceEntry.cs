namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 单个“受控来源”的多重引用状态快照。
/// 用于联机服和客户端 UI 展示同一角色受多个来源影响时的结构化摘要。
/// </summary>
public sealed record BattleStatusSourceEntry(
    int TargetUnit,
    string StatusKey,
    int SourceUnit,
    int RefCount,
    int Stacks,
    int RemainingTurns,
    bool IsPermanent,
    bool ShowRedDot,
    string? Label = null);
