/*
 * Configures a dynamic price-ceiling shop: shop-wide tuning factors plus a list of goods, each
 * with its seven-day average silver price, a floor price and a hard cap. A new config fills Goods
 * from CreateDefaultGoods, which builds eight bound level-1 gems and one non-gem stone. Nothing
 * here computes a price; every number is stored data.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed class CeilingShopGoodConfig
{
    public int ItemTemplateId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsGem { get; set; } = true;
    public int? GemLevel { get; set; } = 1;
    /// <summary>
    /// The defaults describe one level-1 gem whose floor and cap are 1.25 and 2.5 times this
    /// average, so 80000 gives 100000 and 200000.
    /// </summary>
    public long SevenDayAvgSilver { get; set; } = 80000L;
    public long FloorPrice { get; set; } = 100000L;
    public long HardCapPrice { get; set; } = 200000L;
}

public sealed class DynamicCeilingShopConfig
{
    public string ShopId { get; set; } = "1001_43";
    public string MerchantNameZh { get; set; } = "长安宝石商人(涨停板锚定器)";
    public double PremiumFactor { get; set; } = 1.35;
    public double HeatStepPerUnit { get; set; } = 0.02;
    public double DecayIntervalMinutes { get; set; } = 10.0;
    public double DecayRatePerInterval { get; set; } = 0.25;
    /// <summary>
    /// Every default good's FloorPrice and HardCapPrice already equal its average times these two
    /// multipliers (75000 gives 93750 and 187500). They are stored values, so changing a multiplier
    /// does not update them.
    /// </summary>
    public double FloorCeilingMultiplier { get; set; } = 1.25;
    public double HardCapMultiplier { get; set; } = 2.5;
    /// <summary>
    /// Each config instance gets its own newly built list, so editing one instance's goods leaves
    /// the others untouched.
    /// </summary>
    public List<CeilingShopGoodConfig> Goods { get; set; } = CreateDefaultGoods();

    public static List<CeilingShopGoodConfig> CreateDefaultGoods()
    {
        var goods = new List<CeilingShopGoodConfig>();

        // 8大宝石一级绑定稳态锚定
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14022, Name = "绑定1级太阳石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 80000L, FloorPrice = 100000L, HardCapPrice = 200000L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14023, Name = "绑定1级月亮石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 75000L, FloorPrice = 93750L, HardCapPrice = 187500L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14024, Name = "绑定1级光芒石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 50000L, FloorPrice = 62500L, HardCapPrice = 125000L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14025, Name = "绑定1级神秘石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 35000L, FloorPrice = 43750L, HardCapPrice = 87500L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14026, Name = "绑定1级黑宝石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 85000L, FloorPrice = 106250L, HardCapPrice = 212500L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14027, Name = "绑定1级红玛瑙", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 65000L, FloorPrice = 81250L, HardCapPrice = 162500L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14028, Name = "绑定1级舍利子", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 78000L, FloorPrice = 97500L, HardCapPrice = 195000L });
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 14036, Name = "绑定1级翡翠石", IsGem = true, GemLevel = 1, SevenDayAvgSilver = 40000L, FloorPrice = 50000L, HardCapPrice = 100000L });
        // The only non-gem entry sets IsGem to false and GemLevel to null, overriding both
        // defaults.
        goods.Add(new CeilingShopGoodConfig { ItemTemplateId = 20797, Name = "绑定洗炼淬灵石", IsGem = false, GemLevel = null, SevenDayAvgSilver = 120000L, FloorPrice = 150000L, HardCapPrice = 300000L });

        return goods;
    }
}
