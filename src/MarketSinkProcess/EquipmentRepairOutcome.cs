/*
 * Defines adjustable defaults for three-tier equipment repair, plus an immutable record describing
 * one repair attempt's result, durability change, failure count, costs and consumed pearls.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;


public sealed class ThreeTierRepairConfig
{
    /// <summary>
    /// Rates are fractions, so the default 0.6 means a sixty percent base chance.
    /// </summary>
    public double NormalBaseSuccessRate { get; set; } = 0.6;
    public double EasyRepairBonusRate { get; set; } = 0.2;
    public int MaxNormalFailureCount { get; set; } = 3;
    public int NormalSilverCostCoeff { get; set; } = 3;
    public int PearlItemTemplateId { get; set; } = 14032;
    public int XianyuExpressBaseCost { get; set; } = 20;
    public int XianyuCostPerTenLevels { get; set; } = 5;
}

/// <summary>
/// ErrorCode and ErrorMessage default to null, so callers can omit them when building a result.
/// </summary>
public sealed record EquipmentRepairOutcome(
    bool IsAllowed,
    bool RepairSucceeded,
    EquipmentRepairTier Tier,
    double PreviousDurability,
    double NewDurability,
    int DurabilityMax,
    int PreviousFailCount,
    int NewFailCount,
    bool IsNormalRepairLockedAfter,
    long SilverCost,
    long XianyuCost,
    int ConsumedPearlCount,
    int? PearlTemplateId,
    string? ErrorCode = null,
    string? ErrorMessage = null);
