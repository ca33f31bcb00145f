/*
 * Collects the chamber domain identifiers: loan, teahouse, rescue-contract and wipe-penalty ids,
 * the fact keys for chamber buffs, and a buff rarity tier enum. Every sink id starts with sink.,
 * and the loan grant source ids lack that prefix.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public static class ChamberSinkIds
    {
        public const string SystemDomain = "chamber";

        public const string MerchantNpcId = "1001_88";

        // Loan
        public const string SourceLoanGrantTier1 = "chamber.loan.grant_lv10";
        public const string SourceLoanGrantTier2 = "chamber.loan.grant_lv30";
        public const string SinkLoanRepay = "sink.chamber.loan_repay";

        // Teahouse & rescue contracts
        public const string SinkTeahouseDraw = "sink.chamber.teahouse_draw";
        public const string SinkRescueContractSilver = "sink.chamber.rescue_contract_silver";
        public const string SinkRescueContractXianyu = "sink.chamber.rescue_contract_xianyu";
        public const string SinkWipePenalty = "sink.chamber.pve_wipe_penalty";

        /// <summary>
        /// Holds the same string as MarketValveIds.FinancialLiteracyFactKey, so both constants name
        /// one fact key.
        /// </summary>
        public const string FinancialLiteracyFactKey = "buff.financial_literacy";
        public const string TeahouseActiveFlagKey = "buff.teahouse_active";
        public const string TeahouseActiveBuffIdKey = "buff.teahouse_active_id";
    }

    /// <summary>
    /// With this converter, JSON holds the tier's name, such as UltraRare, instead of the number 3.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ChamberBuffRarityTier
    {
        Common = 1,
        Rare = 2,
        UltraRare = 3
    }
}
