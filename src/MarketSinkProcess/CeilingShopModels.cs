/*
 * Holds the mutable per-item price state for a ceiling shop, and the immutable quote for one
 * purchase: its unit prices before and after, total silver cost and the window volume that
 * results.
 */
using System;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed class CeilingShopItemRuntimeState
{
    public int ItemTemplateId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsGem { get; set; } = true;
    public int? GemLevel { get; set; } = 1;
    public long SevenDayAvgSilver { get; set; } = 80_000L;
    /// <summary>
    /// With the defaults, the seven-day average (80,000) sits below the floor (100,000), which in
    /// turn sits below the hard cap (200,000).
    /// </summary>
    public long FloorPrice { get; set; } = 100_000L;
    public long HardCapPrice { get; set; } = 200_000L;
    public double WindowPurchaseVolume { get; set; }
    public DateTimeOffset LastPurchaseAtUtc { get; set; } = DateTimeOffset.UtcNow;
    public DateTimeOffset LastDecayEvaluatedAtUtc { get; set; } = DateTimeOffset.UtcNow;
}

public sealed record CeilingShopPurchaseQuote(
    string ShopId,
    int ItemTemplateId,
    string ItemName,
    int Quantity,
    bool IsBound,
    long BaseCeilingUnitPrice,
    long UnitPriceBeforePurchase,
    long UnitPriceAfterPurchase,
    long TotalSilverCost,
    double WindowVolumeAfterPurchase);
