/*
 * Lists the market sink ids and the enums that describe sink-related choices. Sink ids are dotted
 * strings grouped by feature (forging, gems, cooking, repair and pet books), and each begins with
 * sink. followed by a category segment. Every enum here is serialized by name through
 * JsonStringEnumConverter and numbers its members from 1, so a field left at the default value 0
 * matches no named member.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public static class MarketSinkIds
    {
        public const string SystemDomain = "market_sinks";

        // Merchant anchor
        public const string CeilingMerchantShopId = "1001_43";

        // Forging Sinks
        public const string SinkForgeBuild = "sink.forge.build";                           // 锻造 build
        public const string SinkForgeBookIronCombine = "sink.forge.book_iron_2in1";        // 锻诀智技铁合并
        public const string SinkForgeWhiteReforge = "sink.forge.white_reforge";            // 白属洗练
        public const string SinkForgeSmelt = "sink.forge.smelt";                           // 炼化
        public const string SinkForgeSuitDianhua = "sink.forge.suit_dianhua";              // 通灵点化
        public const string SinkForgeLingShiQuench = "sink.forge.lingshi_quench";          // 灵石淬炼
        public const string SinkForgeDecompose = "sink.forge.decompose";                   // 分解
        public const string SinkForgeEssenceExchange = "sink.forge.essence_10in1";         // 符胚为核心精华兑换

        // Gem & Crystal Sinks
        public const string SinkGemSynthesize = "sink.gem.synthesize";                     // 石头提纯
        /// <summary>
        /// Repeats the CeilingMerchantShopId value as a literal instead of building it from that
        /// constant, so changing one of the two does not change the other.
        /// </summary>
        public const string SinkCeilingShopBuy = "sink.gem.ceiling_shop_1001_43";          // 昆仑天宝坊

        // Chamber Cooking Sinks
        public const string SinkCookingThreeDraw = "sink.daily.cooking_3draw";             // 厨房日常三选一

        // Daily Repair Sinks (3 Sinks)
        public const string SinkRepairNormal = "sink.daily.repair_normal";                 // 白银器 20% 档
        public const string SinkRepairPearl = "sink.daily.repair_pearl";                   // 蚌珠异种 50% 档
        public const string SinkRepairXianyu = "sink.daily.repair_xianyu";                 // 仙玉急修 100% 档

        // Pet Book & Marketplace Sinks
        public const string SinkPetBookApply = "sink.pet_book.apply";                     // 灵猫口袋应用
        public const string SinkPetBookExchange = "sink.pet_book.exchange_10in1";         // 灵猫交易符核心兑换
        public const string SinkPetBookLockSlot = "sink.pet_book.lock_slot_xianyu";        // 灵猫口袋编排锁位
    }

    /// <summary>
    /// The members are numbered 1 to 7 in declaration order; because JSON carries the names,
    /// renaming a member changes the serialized text even though its number stays the same.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PeakSnapshotSystemKind
    {
        WhiteStatReforge = 1,          // 白属洗练
        SmeltRefinement = 2,           // 炼化
        SpiritArtifactAwaken = 3,      // 通灵开悟
        LingShiSingleLockQuench = 4,   // 灵石淬炼
        MeridianAcupointPulse = 5,     // 经脉点穴
        MountTaming = 6,               // 灵宠捕捉洗练
        SuitDianhuaDynamic = 7         // 套装动态点化
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EquipmentRepairTier
    {
        NormalSilver = 1,                 // 20%磨损档
        PearlSpecial = 2,                 // 50%磨损档
        XianyuExpress = 3                 // 100%急救档
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum CookingOutcomeKind
    {
        ReserveSoupPool = 1,              // 封存入库押注
        GlobalBuff24h = 2,                // 全服同款24h极小属性buff
        ScrapDishItem = 3                 // 卖相欠佳残次品
    }
}
