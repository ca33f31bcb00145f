using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 玩家把宠物交给 NPC 时发布当前通用事件。
///
/// 这个事件不依赖具体 CemeteryPet 领域类型，避免让 SharedLogic 反向依赖墓场系统。
/// 墓场系统完成“宠物确实被带走，而不是仅离开视野”后发布它；通用任务系统仍然只读取
/// 稳定原语。旧的宠物 ItemSubmittedEvent 会在过渡期继续由适配器发布一次。
/// </summary>
public sealed record PetSubmittedEvent(
    long AccountId,
    string TargetNpcId,
    long PetId,
    string PetModel,
    string PetName,
    string? QuestKey = null,
    bool ProgressAlreadyApplied = false) : IDomainEvent
{
    /// <summary>
    /// Construction time in UTC; the adapter's ItemSubmittedEvent for the same pet carries its own
    /// separate timestamp, so the two may differ slightly.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
