using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 装备分解成功领域事件（EquipDecomposedEvent）
/// 装备分解成功后发布此领域事件，Character 服务消费后解锁图鉴与秘境降临的消耗条目，
/// Guide 服务消费后推进任务「分解 X 个装备」计数。
/// </summary>
/// <param name="AccountId">账号 ID，移动端风格，禁用 htgId。</param>
/// <param name="DecomposedInstanceId">被分解装备的实例 ID。</param>
/// <param name="ItemTemplateId">装备模板配置主键，用于 Guide 任务计数与图鉴。</param>
/// <param name="SpiritCrystalGranted">本次分解获得的 spirit_crystal 数量。</param>
/// <param name="ForgeEssenceGranted">本次分解获得的 forge_essence 数量。</param>
public sealed record EquipDecomposedEvent(
    long AccountId,
    string DecomposedInstanceId,
    int ItemTemplateId,
    int SpiritCrystalGranted,
    int ForgeEssenceGranted) : IDomainEvent
{
    /// <summary>事件发生时间（UTC）。</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
