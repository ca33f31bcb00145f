/*
 * Groups market NPC entries, the three market valves and the xianyu treasure pools into one
 * configuration object.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>市场阀与仙玉至宝池合并配置文档。</summary>
    public sealed class MarketValvesAndXianyuPoolsDocument
    {
        public string SchemaVersion { get; set; } = "1.0.0";

        public string DomainKey { get; set; } = "market_valves";

        public MarketValvesNpcEntriesConfig NpcEntries { get; set; } = new MarketValvesNpcEntriesConfig();

        /// <summary>
        /// Each section is created with its own defaults on construction, so a new document is
        /// complete without further setup.
        /// </summary>
        public Valve1FourPoolAndNoRecycleConfig Valve1FourPoolAndNoRecycle { get; set; } = new Valve1FourPoolAndNoRecycleConfig();
        public Valve2TrackCorridorAndQuotaConfig Valve2TrackCorridorAndQuota { get; set; } = new Valve2TrackCorridorAndQuotaConfig();
        public Valve3OneWayBankConfig Valve3OneWayBank { get; set; } = new Valve3OneWayBankConfig();
        public XianyuTreasurePoolsConfig XianyuTreasurePools { get; set; } = new XianyuTreasurePoolsConfig();
    }
}
