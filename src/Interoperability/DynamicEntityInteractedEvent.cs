namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 中文说明：动态实体交互事件
/// 【核心机制】：由 C# 编译为 WASM 驱动层抛出，告知 Go 侧逻辑大脑“玩家撞到了东西”。
/// 负载格式严格对齐 Master 主服务器 ExecuteDynamicEntityTriggerAsync 所需的字段。
/// </summary>
public sealed record DynamicEntityInteractedEvent(
    long AccountId,
    string EntityUid,
    string SpawnGroupId,
    string ArchetypeId,
    int SceneId,
    string? BranchOptionKey = null) : IDomainEvent
{
    /// <summary>
    /// Stamped from the UTC clock when the record is created unless set in an initializer, so a
    /// copy made with "with" keeps the original time.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
