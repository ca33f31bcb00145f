/*
 * Defines the cooperative raid configuration model, read with System.Text.Json. Each property maps
 * to a snake_case JSON key through JsonPropertyName. Its initializer supplies the value used when
 * that key is absent. MultiSquadRaidsConfigDocument is the root: it holds global switches and
 * caps, a mutual-aid section, a shadow-squad section and a list of raid templates, each with its
 * own graph of stage nodes. A positional receipt record lists what one account was granted at
 * settlement, with a flag for a replayed claim. As a record, its equality compares the dictionary
 * and list members by reference, not by contents.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.CoopRaidProcess
{
#region 5 大团本坛域与斩首 DLC 常数定义

    /// <summary>
    /// Nested sections and the template list start as empty instances, so a document missing those
    /// keys still yields non-null objects. An explicit JSON null would still set null.
    /// </summary>
    public sealed class MultiSquadRaidsConfigDocument
    {
        [JsonPropertyName("version")] public string Version { get; set; } = "1.0.0";
        [JsonPropertyName("domain_key")] public string DomainKey { get; set; } = "coop_raid";
        [JsonPropertyName("equal_merit_anti_carry_locked")] public bool EqualMeritAntiCarryLocked { get; set; } = true;
        [JsonPropertyName("weekly_xianyu_pool_cap_locked")] public bool WeeklyXianyuPoolCapLocked { get; set; } = true;
        [JsonPropertyName("weekly_xianyu_server_pool_cap_per_account")] public int WeeklyXianyuServerPoolCapPerAccount { get; set; } = 500;
        /// <summary>
        /// The turn timeout and the dual-kill window are plain second counts; the 60 s default here
        /// matches the per-node default on RaidStageNodeConfig.
        /// </summary>
        [JsonPropertyName("turn_command_timeout_seconds")] public int TurnCommandTimeoutSeconds { get; set; } = 25;
        [JsonPropertyName("disconnect_gambit_ai_fallback_enabled")] public bool DisconnectGambitAiFallbackEnabled { get; set; } = true;
        [JsonPropertyName("dual_kill_tolerance_seconds")] public int DualKillToleranceSeconds { get; set; } = 60;
        [JsonPropertyName("veteran_novice_mutual_aid")] public VeteranNoviceMutualAidConfig VeteranNoviceMutualAid { get; set; } = new();
        [JsonPropertyName("f2_shadow_squad_config")] public F2ShadowSquadConfigSection F2ShadowSquadConfig { get; set; } = new();
        [JsonPropertyName("raid_templates")] public List<RaidTemplateConfig> RaidTemplates { get; set; } = new();
    }

    public sealed class VeteranNoviceMutualAidConfig
    {
        [JsonPropertyName("enabled")] public bool Enabled { get; set; } = true;
        [JsonPropertyName("low_tax_semi_finished_slot_grant")] public int LowTaxSemiFinishedSlotGrant { get; set; } = 1;
        [JsonPropertyName("fact_counter_key")] public string FactCounterKey { get; set; } = "market.mutual_aid_low_tax_slots";
        /// <summary>
        /// The banner text carries a {novice_accounts} token in braces, so any substitution has to
        /// match that exact token.
        /// </summary>
        [JsonPropertyName("banner_template_zh")] public string BannerTemplateZh { get; set; } = "【同袍互助·老带新】本团含本周期首通开荒少侠 [{novice_accounts}]，全团成员额外获赠 1 次「同袍互助低税半成品交易槽」！";
    }

    public sealed class F2ShadowSquadConfigSection
    {
        [JsonPropertyName("enabled")] public bool Enabled { get; set; } = true;
        [JsonPropertyName("default_stage_clear_interval_seconds")] public int DefaultStageClearIntervalSeconds { get; set; } = 30;
        /// <summary>
        /// Like GrandBossTotalHp, this is a long, so values beyond int range fit; at the defaults,
        /// 12,000,000 HP over 1,800,000 per tick is about 6.7 ticks.
        /// </summary>
        [JsonPropertyName("grand_boss_shadow_dps_per_tick")] public long GrandBossShadowDpsPerTick { get; set; } = 1800000;
        [JsonPropertyName("shadow_squad_templates")] public List<ShadowSquadTemplateConfig> ShadowSquadTemplates { get; set; } = new();
    }

    /// <summary>
    /// The defaults describe a single squad (index 2, right lane, level 109). In a list of several
    /// squads, each entry falls back to these same values for any field it omits.
    /// </summary>
    public sealed class ShadowSquadTemplateConfig
    {
        [JsonPropertyName("shadow_squad_index")] public int ShadowSquadIndex { get; set; } = 2;
        [JsonPropertyName("squad_id")] public string SquadId { get; set; } = "shadow_squad_2_right_lane";
        [JsonPropertyName("leader_name")] public string LeaderName { get; set; } = "影子友军·剑侠客二队(AI)";
        [JsonPropertyName("assigned_lane")] public string AssignedLane { get; set; } = "Right";
        [JsonPropertyName("target_stage_node_id")] public string TargetStageNodeId { get; set; } = "node_right_twins";
        [JsonPropertyName("team_avg_level")] public int TeamAvgLevel { get; set; } = 109;
        [JsonPropertyName("roster_summary_zh")] public string RosterSummaryZh { get; set; } = string.Empty;
    }

    /// <summary>
    /// The defaults describe one specific raid, so a template that omits a key inherits that raid's
    /// value, such as entry scene 1001 or boss HP 12,000,000.
    /// </summary>
    public sealed class RaidTemplateConfig
    {
        [JsonPropertyName("raid_id")] public string RaidId { get; set; } = "raid_jiuyou_sanlu_89";
        [JsonPropertyName("display_name")] public string DisplayName { get; set; } = "天魔三坛·九幽破阵（多小队三路同图大团本）";
        [JsonPropertyName("entry_scene_id")] public int EntrySceneId { get; set; } = 1001;
        [JsonPropertyName("entry_npc_id")] public string EntryNpcId { get; set; } = "1001_17";
        [JsonPropertyName("entry_npc_name")] public string EntryNpcName { get; set; } = "长安马副将";
        [JsonPropertyName("min_entry_level")] public int MinEntryLevel { get; set; } = 69;
        [JsonPropertyName("recommended_level")] public int RecommendedLevel { get; set; } = 89;
        /// <summary>
        /// Defaults to three modes; when the key is present, the JSON list is used in place of this
        /// list.
        /// </summary>
        [JsonPropertyName("supported_modes")] public List<CoopRaidMode> SupportedModes { get; set; } = new List<CoopRaidMode> { CoopRaidMode.ModeB_MultiSquadSplit, CoopRaidMode.ModeC_FivePlayerElite, CoopRaidMode.ModeD_ElasticHybrid };
        /// <summary>
        /// Modes B and D share one ticket cost (default 80), while mode C has its own (default 60).
        /// </summary>
        [JsonPropertyName("merit_ticket_cost_mode_b_d")] public int MeritTicketCostModeBD { get; set; } = 80;
        [JsonPropertyName("merit_ticket_cost_mode_c")] public int MeritTicketCostModeC { get; set; } = 60;
        [JsonPropertyName("weekly_reward_limit")] public int WeeklyRewardLimit { get; set; } = 2;
        [JsonPropertyName("grand_boss_total_hp")] public long GrandBossTotalHp { get; set; } = 12000000;
        /// <summary>
        /// S and A each have a time and wipe pair; the S defaults (600 s, 0 wipes) are stricter
        /// than the A defaults (900 s, 1 wipe). B has a reward table and grant but no threshold
        /// pair.
        /// </summary>
        [JsonPropertyName("s_rating_max_seconds")] public int SRatingMaxSeconds { get; set; } = 600;
        [JsonPropertyName("s_rating_max_wipes")] public int SRatingMaxWipes { get; set; } = 0;
        [JsonPropertyName("a_rating_max_seconds")] public int ARatingMaxSeconds { get; set; } = 900;
        [JsonPropertyName("a_rating_max_wipes")] public int ARatingMaxWipes { get; set; } = 1;
        [JsonPropertyName("reward_table_s")] public string RewardTableS { get; set; } = "rt_s5_coop_raid_rank_s";
        [JsonPropertyName("reward_table_a")] public string RewardTableA { get; set; } = "rt_s5_coop_raid_rank_a";
        [JsonPropertyName("reward_table_b")] public string RewardTableB { get; set; } = "rt_s5_coop_raid_rank_b";
        /// <summary>
        /// Grants default to 120, 80 and 50 by rating; against the 500 per-account pool default,
        /// five S grants would total 600.
        /// </summary>
        [JsonPropertyName("weekly_xianyu_grant_s")] public int WeeklyXianyuGrantS { get; set; } = 120;
        [JsonPropertyName("weekly_xianyu_grant_a")] public int WeeklyXianyuGrantA { get; set; } = 80;
        [JsonPropertyName("weekly_xianyu_grant_b")] public int WeeklyXianyuGrantB { get; set; } = 50;
        /// <summary>
        /// The default dictionary compares keys ordinally, so matching is case-sensitive, and all
        /// three auras start true. A JSON value for this key supplies its own dictionary.
        /// </summary>
        [JsonPropertyName("initial_boss_auras")] public Dictionary<string, bool> InitialBossAuras { get; set; } = new(StringComparer.Ordinal)
        {
            ["boss_buff.frenzy"] = true,
            ["boss_buff.regen"] = true,
            ["boss_buff.armor_shield"] = true
        };
        [JsonPropertyName("stage_graph")] public List<RaidStageNodeConfig> StageGraph { get; set; } = new();
    }

    /// <summary>
    /// NodeId and DisplayName default to empty strings, so a node that omits node_id still
    /// deserializes.
    /// </summary>
    public sealed class RaidStageNodeConfig
    {
        [JsonPropertyName("node_id")] public string NodeId { get; set; } = string.Empty;
        [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
        [JsonPropertyName("lane")] public string Lane { get; set; } = "Left";
        [JsonPropertyName("node_type")] public RaidStageNodeType NodeType { get; set; } = RaidStageNodeType.AltarBreak;
        [JsonPropertyName("encounter_id")] public string EncounterId { get; set; } = string.Empty;
        [JsonPropertyName("dual_kill_tolerance_seconds")] public int DualKillToleranceSeconds { get; set; } = 60;
        [JsonPropertyName("escort_target_progress")] public int EscortTargetProgress { get; set; } = 100;
        /// <summary>
        /// Prerequisites name other nodes by NodeId, so these references resolve unambiguously only
        /// when ids are unique within a template's graph.
        /// </summary>
        [JsonPropertyName("prerequisite_node_ids")] public List<string> PrerequisiteNodeIds { get; set; } = new();
        [JsonPropertyName("aura_key_to_strip")] public string AuraKeyToStrip { get; set; } = string.Empty;
        [JsonPropertyName("support_banner_zh")] public string SupportBannerZh { get; set; } = string.Empty;
        [JsonPropertyName("stage_reward_table_id")] public string StageRewardTableId { get; set; } = "rt_s5_coop_raid_stage_vanguard";
        /// <summary>
        /// This is the one nullable string in the model: null means no secondary encounter, whereas
        /// the other strings default to empty or to a fixed value.
        /// </summary>
        [JsonPropertyName("secondary_encounter_id")] public string? SecondaryEncounterId { get; set; }
    }

    #endregion

    #region 多小队多路推进异步跨进程结算领奖回执及账本

    /// <summary>
    /// 结算回执：
    /// 跨 Worker 同领双倍拦截回执契约：ClaimId = roomId + ":" + accountId + ":" + rewardAnchor
    /// </summary>
    public sealed record CoopRaidMemberSettlementReceipt(
        string ClaimId, // 格式 "roomId:accountId:rewardAnchor"
        string RoomId,
        string RaidId,
        long AccountId,
        RaidClearRating Rating,
        string RewardTableId,
        int MeritTicketDeducted,
        int GrantedWeeklyXianyu,
        long GrantedReserveSilver,
        long GrantedExpCharacter,
        long GrantedExpPet,
        int GrantedLowTaxMutualAidSlots,
        IReadOnlyDictionary<int, int> GrantedItems, // ItemId -> Qty
        IReadOnlyList<string> EconomyLedgerTxIds,
        bool WasIdempotentReplay
    );

    #endregion
}
