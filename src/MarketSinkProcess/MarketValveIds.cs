/*
 * Gathers market valve identifiers: NPC ids for the market, bank and treasure altar; sink and
 * source ids for listing fees, buyer payments and seller payouts in silver and xianyu; the one-way
 * bank exchange pair; xianyu pool sinks with their matching pool ids; and fact and counter keys
 * for low-tax slots.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public static class MarketValveIds
    {
        public const string SystemDomain = "market_valves";

        public const string MarketNpcId = "1001_90";
        public const string BankNpcId = "1001_91";
        public const string TreasureAltarNpcId = "1001_92";

        // Sinks
        public const string SinkMarketFeeSilver = "sink.market_valves.fee_silver";
        public const string SinkMarketFeeXianyu = "sink.market_valves.fee_xianyu";
        public const string SinkMarketBuyerPaySilver = "sink.market_valves.buyer_pay_silver";
        public const string SinkMarketBuyerPayXianyu = "sink.market_valves.buyer_pay_xianyu";
        public const string SourceMarketSellerPayoutSilver = "market_valves.seller_payout_silver";
        public const string SourceMarketSellerPayoutXianyu = "market_valves.seller_payout_xianyu";
        public const string SourceMarketBuyerItemGrant = "market_valves.buyer_item_grant";

        /// <summary>
        /// The exchange has a sink id on the xianyu side and a source id on the silver side, and
        /// only the xianyu-to-silver direction has ids here.
        /// </summary>
        public const string SinkBankExchangeXianyu = "sink.bank.one_way_xianyu_to_silver";
        public const string SourceBankExchangeSilver = "bank.one_way.xianyu_to_silver_grant";

        public const string SinkXianyuPoolXianyuan = "sink.xianyu_pool.xianyuan_wheel";
        public const string SinkXianyuPoolNichang = "sink.xianyu_pool.nichang_cosmetic";
        public const string SinkXianyuPoolHundun = "sink.xianyu_pool.hundun_relic";

        public const string PoolIdXianyuanWheel = "pool_xianyuan_wheel";
        public const string PoolIdNichangCosmetic = "pool_nichang_cosmetic";
        public const string PoolIdHundunRelic = "pool_hundun_relic";

        /// <summary>
        /// Holds the same string as ChamberSinkIds.FinancialLiteracyFactKey, so both constants name
        /// one fact key.
        /// </summary>
        public const string FinancialLiteracyFactKey = "buff.financial_literacy";
        public const string ComradeLowTaxSlotCounterKey = "market.comrade_low_tax_slots";
        public const string MutualAidLowTaxSlotCounterKey = "market.mutual_aid_low_tax_slots";
        public const string ComradeLowTaxSlotFlagKey = "buff.comrade_low_tax_slot";
    }
}
