using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 市场挂单准入结果。
    /// </summary>
    public sealed record MarketListingAdmissionResult(
        bool IsAllowed,
        EconomyPoolTier PoolTier,
        string ServerLockedCurrency,
        long UnitPrice,
        int Quantity,
        long ReferenceSevenDayAvgPrice,
        long CorridorMinUnitPrice,
        long CorridorMaxUnitPrice,
        int SellerWeeklyQuotaBefore,
        int SellerWeeklyQuotaAfter,
        int WeeklyQuotaCap,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
