using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 转世完成时由转生子系统发布（例如进入 Atlas 后完成目标光环绑定的确认）。
/// 玩家记忆模块订阅此事件，为新世界初始化独立的记忆 Key 空间。
/// </summary>
public sealed record ReincarnationCompletedEvent(
    long AccountId,
    int PreviousReincarnationIndex,
    int NewReincarnationIndex,
    /// <summary>
    /// 转生时幸存、要继续跟随玩家创建跨世界图鉴条目的 Atlas 角色表 ID
    /// （例如玩家曾绑定并通关过的白鸽同行 / 木灵丫头）。
    /// 转生子系统已依据通关/绑定记录计算并过滤。传 null = 无需创建可迁移图鉴条目。
    /// </summary>
    IReadOnlyList<string>? PreservedAtlasRoleIds = null
) : IDomainEvent
{
    /// <summary>
    /// Stamped with the UTC wall clock when the record is constructed, not when it is handled; a
    /// with-expression copies the original time unless it is set again in the initializer.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
