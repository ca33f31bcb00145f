/*
 * Immutable record of one finished market trade, raised as a domain event. It carries the listing,
 * the two accounts, the item and the price chain from gross amount through base and final fee to
 * seller payout. It also holds the tax-cut and low-tax-slot flags, the buyer-side locks and the
 * updated rolling average.
 */
using System;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>市场销毁与交易成就钩子事件（挂单 API 施行完毕后的 Response 处理器上报）。</summary>
    public sealed record MarketTradedEvent(
        string ListingId,
        long SellerAccountId,
        long BuyerAccountId,
        string CatalogKey,
        int ItemOrPetTemplateId,
        int Quantity,
        EconomyPoolTier PoolTier,
        string ServerLockedCurrency,
        long UnitPrice,
        long GrossAmount,
        long BaseFeeAmount,
        long FinalFeeAmount,
        long SellerNetPayout,
        bool AppliedFinancialLiteracyTaxCut,
        double AppliedFinancialLiteracyCutRatio,
        bool ConsumedComradeLowTaxSlot,
        bool BuyerOutputForceBound,
        bool BuyerOutputForceNoRecycle,
        long UpdatedRolling7DayAvgPrice) : IDomainEvent
    {
        /// <summary>
        /// Set in UTC when the record is built; a with-expression copies it unless reassigned.
        /// </summary>
        public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
    }
}
