/*
 * Holds the settings for the second market valve: which currency each pool tier must be priced in,
 * a price band around a seven-day average, a weekly cap on consumable and cosmetic listings, and
 * base tax rates with two kinds of reduction. Properties are plain settable values with defaults,
 * and the catalog rules come from a factory that builds a new list for each instance.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>三阀2：双轨锁定货币 + 七日均价走廊 + 周配额 + 税率。</summary>
    public sealed class Valve2TrackCorridorAndQuotaConfig
    {
        /// <summary>是否由服务端强制锁定计价货币。</summary>
        public bool EnforceServerLockedCurrency { get; set; } = true;

        /// <summary>过渡装备/宠物默认锁定仙玉。</summary>
        public string Pool3LockedCurrency { get; set; } = "xianyu";

        /// <summary>消耗品/外观默认锁定银两。</summary>
        public string Pool4LockedCurrency { get; set; } = "silver";

        /// <summary>银两走廊下界：7日均价 × (1 − Down)。</summary>
        public double SilverCorridorDownPct { get; set; } = 0.20d;

        /// <summary>银两走廊上界：7日均价 × (1 + Up)。</summary>
        public double SilverCorridorUpPct { get; set; } = 0.20d;

        /// <summary>走廊锚定用的默认七日均价（银两）。</summary>
        public long DefaultSevenDayAvgSilver { get; set; } = 80000L;

        /// <summary>每周消耗品/外观挂卖上限。</summary>
        public int WeeklyConsumableListingQuota { get; set; } = 50;

        /// <summary>仙玉交易基础税率。</summary>
        public double XianyuBaseTaxRate { get; set; } = 0.15d;

        /// <summary>银两交易基础税率。</summary>
        public double SilverBaseTaxRate { get; set; } = 0.08d;

        /// <summary>触发减税的事实键。</summary>
        public string FinancialLiteracyFactKey { get; set; } = "buff.financial_literacy";

        /// <summary>减税比例。</summary>
        public double FinancialLiteracyTaxCutRatio { get; set; } = 0.28d;

        /// <summary>减税比例下限。</summary>
        public double MinFinancialLiteracyTaxCutRatio { get; set; } = 0.25d;

        /// <summary>
        /// Upper bound for the tax cut ratio; the default cut of 0.28 sits between the 0.25 lower
        /// bound and this 0.30 upper bound, and this class does not clamp it itself.
        /// </summary>
        public double MaxFinancialLiteracyTaxCutRatio { get; set; } = 0.30d;

        /// <summary>同组低税名额计数器键。</summary>
        public string ComradeLowTaxSlotCounterKey { get; set; } = "market.comrade_low_tax_slots";

        /// <summary>同组低税折扣比例（默认5折）。</summary>
        public double ComradeLowTaxDiscountRatio { get; set; } = 0.50d;

        /// <summary>目录规则（可按运营覆写）。</summary>
        public List<MarketCatalogTrackRule> CatalogRules { get; set; } = CreateDefaultCatalogRules();

        /// <summary>默认目录规则。</summary>
        public static List<MarketCatalogTrackRule> CreateDefaultCatalogRules()
        {
            // Returns a new list on each call. The two pool3 rules lock xianyu and the two pool4
            // rules lock silver, matching Pool3LockedCurrency and Pool4LockedCurrency. With the
            // 20% corridor, the lv1 gem's 80000 average gives a silver band of 64000 to 96000, and
            // the daily consumable's 50000 gives 40000 to 60000.
            return new List<MarketCatalogTrackRule>
            {
                new MarketCatalogTrackRule { CatalogKey = "pool3_semi_equip", NameZh = "追赶过渡半成品装备(60~100级≤3词条)", PoolTier = EconomyPoolTier.Pool3_CatchupSemiTradable, LockedCurrency = "xianyu", DefaultSevenDayAvgPrice = 500L },
                new MarketCatalogTrackRule { CatalogKey = "pool3_semi_pet", NameZh = "追赶过渡半成品召唤兽(≤6技能非神兽)", PoolTier = EconomyPoolTier.Pool3_CatchupSemiTradable, LockedCurrency = "xianyu", DefaultSevenDayAvgPrice = 800L },
                new MarketCatalogTrackRule { CatalogKey = "pool4_lv1_gem", NameZh = "1级核心宝石耗材", PoolTier = EconomyPoolTier.Pool4_ConsumableAndCosmetic, LockedCurrency = "silver", DefaultSevenDayAvgPrice = 80000L },
                new MarketCatalogTrackRule { CatalogKey = "pool4_daily_consumable", NameZh = "三级药/烹饪/变身卡/归墟门票耗材", PoolTier = EconomyPoolTier.Pool4_ConsumableAndCosmetic, LockedCurrency = "silver", DefaultSevenDayAvgPrice = 50000L },
            };
        }
    }
}
