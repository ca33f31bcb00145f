using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 商店购买成功领域事件（ShopPurchasedEvent）
/// Gateway 处理 0xF800 PurchaseShopItemCsReq 并扣费/发货成功后发布此事件，
/// Character 服务消费后解锁对应图鉴条目。
/// </summary>
/// <param name="AccountId">账号 ID，移动端风格，禁用 htgId。</param>
/// <param name="ShopId">商店 ID，对应 ConfigTables/ 下商店配置表的配置主键。</param>
/// <param name="ItemTemplateId">商品模板 ID，对应 ConfigTables/ 下物品配置表的配置主键。</param>
/// <param name="Quantity">购买数量。</param>
/// <param name="CurrencyKey">消耗的货币键，如 spirit_crystal、chaos_crystal。</param>
/// <param name="TotalCost">本次购买总消耗货币数量。</param>
public sealed record ShopPurchasedEvent(
    long AccountId,
    string ShopId,
    int ItemTemplateId,
    int Quantity,
    string CurrencyKey,
    long TotalCost) : IDomainEvent
{
    /// <summary>事件发生时间（UTC）。</summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
