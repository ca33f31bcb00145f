using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 装备锻造成功领域事件（EquipForgedEvent）
/// 装备锻造成功后发布此领域事件，Character 服务消费后解锁对应锻造图鉴条目。
/// </summary>
/// <param name="AccountId">账号 ID，移动端风格，禁用 htgId。</param>
/// <param name="ItemInstanceId">锻造生成的装备实例 ID，对应 EquipItemRecord.itemInstanceId。</param>
/// <param name="ItemTemplateId">装备模板配置主键，对应 ConfigTables/ 下装备配置表。</param>
/// <param name="EquipLevel">装备等级标识，0=无等级，1=上古级，2=先古级，3=太初级。</param>
/// <param name="SlotType">装备槽位类型，取值 "weapon"（武器）或 "armor"（防具）。</param>
/// <param name="IsEnhancedForge">是否触发强化锻造特殊概率，默认 false。</param>
public sealed record EquipForgedEvent(
    long AccountId,
    string ItemInstanceId,
    int ItemTemplateId,
    int EquipLevel,
    string SlotType,
    bool IsEnhancedForge = false) : IDomainEvent
{
    /// <summary>事件发生时间（UTC）。</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
