/*
 * Defines immutable gameplay domain event records for level-ups, map changes, item pickups, chest
 * openings and NPC talks. Each implements IDomainEvent, identifies the account involved, and
 * stamps its own UTC occurrence time when constructed.
 */
namespace Lordemex.SharedLogic.Interoperability;

/// <summary>角色升级。</summary>
public sealed record CharacterLevelUpEvent(
    long AccountId,
    long CharacterId,
    int OldLevel,
    int NewLevel)
    : IDomainEvent
{
    /// <summary>
    /// Evaluated once per construction. A with-expression copy keeps the original timestamp, and an
    /// object initializer can override it.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>玩家地图切换。</summary>
public sealed record PlayerMapChangedEvent(
    long AccountId,
    string SessionId,
    int FromSceneId,
    int ToSceneId,
    string? ContentInstanceId = null)
    : IDomainEvent
{
    /// <summary>
    /// Record value equality includes this stamp, so two otherwise identical events created at
    /// different moments compare unequal.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>获得物品（掉落、任务奖励等）。</summary>
public sealed record ItemCollectedEvent(
    long AccountId,
    int ItemTemplateId,
    int Quantity,
    string SourceTag = "drop")
    : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>世界宝箱被开启。</summary>
public sealed record WorldChestOpenedEvent(
    long AccountId,
    string ChestId,
    int SceneId,
    string? RewardTableId = null)
    : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>与 NPC 对话（服务端触发完成点）。</summary>
public sealed record NpcTalkedEvent(
    long AccountId,
    string NpcKey,
    string? SessionId = null)
    : IDomainEvent
{
    /// <summary>
    /// Same construction-time stamp and equality behaviour as the other events.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
