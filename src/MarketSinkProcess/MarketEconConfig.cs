/*
 * Plain settings classes with defaults, so an unset instance is still usable: where three counter
 * NPCs stand, the valve 1 locks and caps on pools, and one catalog item's pricing track.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>三通自产NPC掌柜实体剧本配置.</summary>
    public sealed class MarketValvesNpcEntriesConfig
    {
        public int MarketNpcSceneId { get; set; } = 1001;
        public string MarketNpcId { get; set; } = "1001_90";
        public string MarketNpcNameZh { get; set; } = "长安双轨商会掌柜·陆千钧";

        /// <summary>
        /// All three entries share the same default scene id, so changing one scene id does not
        /// move the others.
        /// </summary>
        public int BankNpcSceneId { get; set; } = 1001;
        public string BankNpcId { get; set; } = "1001_91";
        public string BankNpcNameZh { get; set; } = "长安钱庄大朝奉·钱有道";

        public int TreasureAltarSceneId { get; set; } = 1001;
        public string TreasureAltarNpcId { get; set; } = "1001_92";
        public string TreasureAltarNameZh { get; set; } = "长安仙缘祈愿台·云霄仙子";
    }

    /// <summary>阀门 1：四池强熔断及 N3 池专属不可再锻赤金锁.</summary>
    public sealed class Valve1FourPoolAndNoRecycleConfig
    {
        /// <summary>
        /// Both locks default to on and stay on unless configuration clears them.
        /// </summary>
        public bool ForbidPool1AndPool2ListingLock { get; set; } = true;
        public bool Pool3BuyerBoundAndNoRecycleLock { get; set; } = true;

        /// <summary>
        /// Caps on pool 3 outputs: equipment level, affix count and pet skill count.
        /// </summary>
        public int Pool3MaxEquipLevel { get; set; } = 100;
        public int Pool3MaxAffixCount { get; set; } = 3;
        public int Pool3MaxPetSkillCount { get; set; } = 6;

        public bool ForbidShenShouAndAdvancedPet { get; set; } = true;
        /// <summary>
        /// Starts with four effect names; the list is mutable, so entries can be added or removed.
        /// </summary>
        public List<string> ForbiddenEndgameEffects { get; set; } = new()
        {
            "无级别限制",
            "神佑复生·极",
            "罗汉金钟·神话",
            "晶清诀·神话",
        };
    }

    /// <summary>阀门 4 / 阀门 8：算法成交锚点定价.</summary>
    public sealed class MarketCatalogTrackRule
    {
        public string CatalogKey { get; set; } = "pool4_lv1_gem";
        public string NameZh { get; set; } = "1级核心宝石耗材";
        public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool4_ConsumableAndCosmetic;
        public string LockedCurrency { get; set; } = "silver";
        /// <summary>
        /// Default seven-day average of 80,000, priced in LockedCurrency.
        /// </summary>
        public long DefaultSevenDayAvgPrice { get; set; } = 80_000L;
    }
}
