using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 刷怪组已清场领域事件（SpawnGroupClearedEvent）
/// Gateway 检测刷怪组清场后发布此事件，Loot 服务消费后创建掉落记录。
/// </summary>
/// <param name="AccountId">账号 ID，移动端风格，禁用 htgId。</param>
/// <param name="SpawnGroupId">刷怪组 ID，如 "SG-10100-SCEN1-001"。</param>
/// <param name="SceneId">场景 ID，掉落归属场景。</param>
/// <param name="GameplayId">玩法 ID（可为空），掉落关联玩法上下文。</param>
/// <param name="ClearedCount">清场时击杀怪物数量。</param>
public sealed record SpawnGroupClearedEvent(
    long AccountId,
    string SpawnGroupId,
    int SceneId,
    int ClearedCount,
    string? GameplayId = null) : IDomainEvent
{
    /// <summary>事件发生时间（UTC）。</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
