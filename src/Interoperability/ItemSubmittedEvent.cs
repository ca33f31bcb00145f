using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 玩家向 NPC 提交道具时发布的通用事件（原有定义）。
/// </summary>
public sealed record ItemSubmittedEvent(
    long AccountId,
    string TargetNpcId,
    int ItemTemplateId,
    int Quantity,
    // 可选的任务/主题隔离键。NPC 交付类任务（如木灵丫头的铜铃铛）需要这一维度来保证
    // “只有本任务能吃掉这次提交事件”，而不是被其他同主题监听器全部消费。
    // 不传 = 旧系统的裸广播行为（向后兼容）。
    string? QuestKey = null,
    // Atlas content hook only. null preserves direct SharedLogic behavior (broad credit).
    // When present, Content may use a fail-closed run-scoped route for invisible progress.
    string? ContentRunId = null,
    // Atlas-only no-double-credit guard; preserves null-run and non-Atlas behavior by default.
    // True means UI-validated item consumption already applied this exact product progress.
    bool ProgressAlreadyApplied = false) : IDomainEvent
{
    /// <summary>
    /// Defaults to construction time in UTC; with-copies keep it, so a re-published copy with
    /// another QuestKey or ContentRunId still carries the original submission time unless
    /// OccurredAtUtc is reassigned.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
