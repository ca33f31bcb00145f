/*
 * Describes paid draw pools priced in xianyu. Each pool definition carries its costs, a hard pity
 * count and a list of reward entries with relative probabilities and bind flags. The top-level
 * config holds the pool list plus a ten-draw discount ratio and a pool-wide force-bound switch.
 * All classes are plain settable data, and the default factory builds three pools whose entry
 * probabilities each add up to 1.0.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>仙玉至宝池中的单条奖励。</summary>
    public sealed class XianyuTreasurePoolItemEntry
    {
        /// <summary>
        /// Identifier of the entry within its pool; it is empty by default, so entries built
        /// without it cannot be told apart by id.
        /// </summary>
        public string EntryId { get; set; } = string.Empty;

        /// <summary>奖励物品模板 Id。</summary>
        public int ItemTemplateId { get; set; }

        public string NameZh { get; set; } = string.Empty;

        /// <summary>
        /// Number of the item given per hit; defaults to one.
        /// </summary>
        public int Count { get; set; } = 1;

        /// <summary>本池内相对概率（单抽）。</summary>
        public double Probability { get; set; } = 0.20d;

        /// <summary>是否为稀有保底目标。</summary>
        public bool IsRarePityTarget { get; set; }

        /// <summary>
        /// Per-entry bind flag, on by default; AllOutputsForceBoundLock on the pools config is a
        /// separate, pool-wide switch.
        /// </summary>
        public bool ForceBound { get; set; } = true;

        /// <summary>宝石等级（非宝石为空）。</summary>
        public int? GemLevel { get; set; }

        /// <summary>
        /// Equipment slot name, set only on equipment rewards; it stays null for the gems and boxes
        /// in the defaults.
        /// </summary>
        public string? EquipSlot { get; set; }

        /// <summary>
        /// Equipment level for equipment rewards; every equipment entry in the defaults uses 120.
        /// </summary>
        public int? EquipLevel { get; set; }

        /// <summary>未鉴定武器的气运档位。</summary>
        public string? UnidentifiedLuckTier { get; set; }
    }

    /// <summary>
    /// One draw pool. The property defaults repeat the first default pool (id, name, costs of 100
    /// and 900, 30-draw pity), but Items starts empty, so a new definition has nothing to award
    /// until entries are added.
    /// </summary>
    public sealed class XianyuTreasurePoolDefinition
    {
        public string PoolId { get; set; } = "pool_xianyuan_wheel";

        public string PoolNameZh { get; set; } = "仙缘祈愿转盘";

        /// <summary>
        /// Cost of one draw in xianyu.
        /// </summary>
        public long SingleCostXianyu { get; set; } = 100L;

        /// <summary>
        /// Stored separately from SingleCostXianyu; nothing here derives it from
        /// TenDrawDiscountRatio, so changing one does not update the other.
        /// </summary>
        public long TenDrawCostXianyu { get; set; } = 900L;

        /// <summary>
        /// Number of draws for the hard pity guarantee; the entries flagged IsRarePityTarget mark
        /// its targets, with a combined weight of 0.10 + 0.05 = 0.15 in each default pool.
        /// </summary>
        public int HardPityDraws { get; set; } = 30;

        public List<XianyuTreasurePoolItemEntry> Items { get; set; } = new List<XianyuTreasurePoolItemEntry>();
    }

    /// <summary>
    /// Root of the treasure pool settings held by the combined market document.
    /// </summary>
    public sealed class XianyuTreasurePoolsConfig
    {
        /// <summary>十抽相对十次单抽的折扣比；默认 0.9（十抽 900 = 单抽 100×10 的 90%）。</summary>
        public double TenDrawDiscountRatio { get; set; } = 0.90d;

        /// <summary>全部产出强制绑定。</summary>
        public bool AllOutputsForceBoundLock { get; set; } = true;

        /// <summary>
        /// Each config instance gets its own list from the factory, so edits to one instance's
        /// pools do not affect another.
        /// </summary>
        public List<XianyuTreasurePoolDefinition> Pools { get; set; } = CreateDefaultPools();

        /// <summary>
        /// Builds a fresh set of three pools on every call. In each pool the ten-draw cost equals
        /// ten single draws times 0.9 (100→900, 120→1080, 200→1800), which matches the default
        /// TenDrawDiscountRatio. Hard pity rises with price: 30, 40 and 50 draws.
        /// </summary>
        public static List<XianyuTreasurePoolDefinition> CreateDefaultPools()
        {
            return new List<XianyuTreasurePoolDefinition>
            {
            new XianyuTreasurePoolDefinition
            {
                // The probabilities 0.35+0.30+0.20+0.10+0.05 sum to 1.0, and the two lowest-weight
                // entries are the rare pity targets; the other two pools follow the same pattern.
                PoolId = "pool_xianyuan_wheel",
                PoolNameZh = "仙缘祈愿转盘",
                SingleCostXianyu = 100L,
                TenDrawCostXianyu = 900L,
                HardPityDraws = 30,
                Items = new List<XianyuTreasurePoolItemEntry>
                {
                    new XianyuTreasurePoolItemEntry { EntryId = "xy_sun_gem_lv6", ItemTemplateId = 14022, NameZh = "绑定6级太阳石", Count = 1, Probability = 0.35d, IsRarePityTarget = false, ForceBound = true, GemLevel = 6 },
                    new XianyuTreasurePoolItemEntry { EntryId = "xy_speed_gem_lv6", ItemTemplateId = 14026, NameZh = "绑定6级黑宝石", Count = 1, Probability = 0.30d, IsRarePityTarget = false, ForceBound = true, GemLevel = 6 },
                    new XianyuTreasurePoolItemEntry { EntryId = "xy_treasure_map_box", ItemTemplateId = 21002, NameZh = "绑定高级藏宝图礼匣", Count = 1, Probability = 0.20d, IsRarePityTarget = false, ForceBound = true },
                    new XianyuTreasurePoolItemEntry { EntryId = "xy_spirit_gem_lv7", ItemTemplateId = 14028, NameZh = "绑定7级舍利子", Count = 1, Probability = 0.10d, IsRarePityTarget = true, ForceBound = true, GemLevel = 7 },
                    new XianyuTreasurePoolItemEntry { EntryId = "xy_shendoudou", ItemTemplateId = 21001, NameZh = "绑定神兜兜", Count = 1, Probability = 0.05d, IsRarePityTarget = true, ForceBound = true },
                },
            },
            new XianyuTreasurePoolDefinition
            {
                PoolId = "pool_nichang_cosmetic",
                PoolNameZh = "霓裳锦衣华服池",
                SingleCostXianyu = 120L,
                TenDrawCostXianyu = 1080L,
                HardPityDraws = 40,
                Items = new List<XianyuTreasurePoolItemEntry>
                {
                    new XianyuTreasurePoolItemEntry { EntryId = "nc_agate_gem_lv6", ItemTemplateId = 14027, NameZh = "绑定6级红玛瑙", Count = 1, Probability = 0.40d, IsRarePityTarget = false, ForceBound = true, GemLevel = 6 },
                    new XianyuTreasurePoolItemEntry { EntryId = "nc_spell_fx_scroll", ItemTemplateId = 23003, NameZh = "绑定星河施法特效卷", Count = 1, Probability = 0.30d, IsRarePityTarget = false, ForceBound = true },
                    new XianyuTreasurePoolItemEntry { EntryId = "nc_moon_gem_lv7", ItemTemplateId = 14023, NameZh = "绑定7级月亮石", Count = 1, Probability = 0.15d, IsRarePityTarget = false, ForceBound = true, GemLevel = 7 },
                    new XianyuTreasurePoolItemEntry { EntryId = "nc_jinyi_box", ItemTemplateId = 23001, NameZh = "绑定云裳仙羽限定锦衣匣", Count = 1, Probability = 0.10d, IsRarePityTarget = true, ForceBound = true },
                    new XianyuTreasurePoolItemEntry { EntryId = "nc_xiangrui_orb", ItemTemplateId = 23002, NameZh = "绑定九霄瑞兽祥瑞灵珠", Count = 1, Probability = 0.05d, IsRarePityTarget = true, ForceBound = true },
                },
            },
            new XianyuTreasurePoolDefinition
            {
                PoolId = "pool_hundun_relic",
                PoolNameZh = "混沌至宝匣",
                SingleCostXianyu = 200L,
                TenDrawCostXianyu = 1800L,
                HardPityDraws = 50,
                Items = new List<XianyuTreasurePoolItemEntry>
                {
                    new XianyuTreasurePoolItemEntry { EntryId = "hd_iron_120_weapon", ItemTemplateId = 14002, NameZh = "绑定120级百炼精铁(武器)", Count = 1, Probability = 0.35d, IsRarePityTarget = false, ForceBound = true, EquipSlot = "武器", EquipLevel = 120 },
                    new XianyuTreasurePoolItemEntry { EntryId = "hd_book_120_weapon", ItemTemplateId = 14001, NameZh = "绑定120级制造指南书(武器)", Count = 1, Probability = 0.30d, IsRarePityTarget = false, ForceBound = true, EquipSlot = "武器", EquipLevel = 120 },
                    new XianyuTreasurePoolItemEntry { EntryId = "hd_sun_gem_lv8", ItemTemplateId = 14022, NameZh = "绑定8级太阳石", Count = 1, Probability = 0.20d, IsRarePityTarget = false, ForceBound = true, GemLevel = 8 },
                    new XianyuTreasurePoolItemEntry { EntryId = "hd_super_skill_dew", ItemTemplateId = 21005, NameZh = "绑定超级技能赐福露", Count = 1, Probability = 0.10d, IsRarePityTarget = true, ForceBound = true },
                    new XianyuTreasurePoolItemEntry { EntryId = "hd_mythic_unid_weapon_120", ItemTemplateId = 15326, NameZh = "绑定120级神话气运未鉴定武器原胚", Count = 1, Probability = 0.05d, IsRarePityTarget = true, ForceBound = true, EquipSlot = "武器", EquipLevel = 120, UnidentifiedLuckTier = "mythic_luck" }
                }
            }
            };
        }
    }
}
