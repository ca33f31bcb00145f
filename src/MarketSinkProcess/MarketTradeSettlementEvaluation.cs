namespace Lordemex.SharedLogic.MarketSinkProcess
{
    using Lordemex.SharedLogic.Interoperability;

    /// <summary>
    /// 市场交易结算结果对象。
    /// </summary>
    public sealed record MarketTradeSettlementEvaluation(
        bool IsAllowed,
        EconomyPoolTier PoolTier,
        string ServerLockedCurrency,
        long UnitPrice,
        int Quantity,
        long GrossAmount,
        double BaseTaxRate,
        long BaseFeeAmount,
        bool HasFinancialLiteracyBuff,
        double AppliedFinancialLiteracyCutRatio,
        bool ConsumedComradeLowTaxSlot,
        double AppliedComradeSlotDiscountRatio,
        int ComradeLowTaxSlotsAfter,
        long FinalFeeAmount,
        long SellerNetPayout,
        bool BuyerOutputForceBound,
        bool BuyerOutputForceNoRecycle,
        long PreviousSevenDayAvgPrice,
        long UpdatedSevenDayAvgPrice,
        string FeeSinkId,
        string BuyerPaySinkId,
        string SellerPayoutSourceId,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
