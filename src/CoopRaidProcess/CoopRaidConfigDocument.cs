/*
 * Maps the coop raid configuration JSON onto typed sections with snake_case keys. The root holds a
 * world boss section and a reserved stage section, and the world boss section nests lists of boss
 * templates, level brackets and contribution tiers. Every property has an initializer, and
 * System.Text.Json leaves that value in place when a key is absent, so a partial or empty document
 * still yields a complete object with these defaults.
 */
namespace Lordemex.SharedLogic.CoopRaidProcess;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public sealed class CoopRaidConfigDocument
{
    [JsonPropertyName("version")] public string Version { get; set; } = "1.0.0";
    [JsonPropertyName("domain_key")] public string DomainKey { get; set; } = "coop_raid";
    [JsonPropertyName("world_boss")] public WorldBossConfigSection WorldBoss { get; set; } = new();
    /// <summary>
    /// The property name Stage5Reserved differs from its JSON key coop_raid_stage5_reserved.
    /// Renaming the property keeps existing documents readable, but changing the attribute string
    /// does not.
    /// </summary>
    [JsonPropertyName("coop_raid_stage5_reserved")] public CoopRaidStage5ReservedSection Stage5Reserved { get; set; } = new();
}

public sealed class WorldBossConfigSection
{
    /// <summary>
    /// These defaults stand apart from the template list, which starts empty, so nothing in this
    /// type ties default_boss_id to an entry in boss_templates.
    /// </summary>
    [JsonPropertyName("default_boss_id")] public string DefaultBossId { get; set; } = "wb_jiuli_moshen";
    [JsonPropertyName("entry_scene_id")] public int EntrySceneId { get; set; } = 1001;
    [JsonPropertyName("entry_npc_id")] public string EntryNpcId { get; set; } = "1001_21";
    [JsonPropertyName("entry_npc_name")] public string EntryNpcName { get; set; } = "袁天罡";
    [JsonPropertyName("min_entry_level")] public int MinEntryLevel { get; set; } = 50;
    /// <summary>
    /// merit_ticket_cost defaults to 0, while the reserved section's two raid ticket costs default
    /// to 80 and 60.
    /// </summary>
    [JsonPropertyName("merit_ticket_cost")] public int MeritTicketCost { get; set; } = 0;
    [JsonPropertyName("zero_raw_silver_enforced")] public bool ZeroRawSilverEnforced { get; set; } = true;
    /// <summary>
    /// The value is a long, and each template carries its own default_total_hp with the same
    /// 50,000,000 default.
    /// </summary>
    [JsonPropertyName("default_total_hp")] public long DefaultTotalHp { get; set; } = 50000000;
    /// <summary>
    /// Units differ across keys: session length is in minutes, while the banner interval is in
    /// milliseconds, so 1000 there means one second.
    /// </summary>
    [JsonPropertyName("session_duration_minutes")] public int SessionDurationMinutes { get; set; } = 45;
    [JsonPropertyName("max_turns_per_run")] public int MaxTurnsPerRun { get; set; } = 12;
    [JsonPropertyName("counted_runs_per_account")] public int CountedRunsPerAccount { get; set; } = 3;
    [JsonPropertyName("max_runs_per_account_per_session")] public int MaxRunsPerAccountPerSession { get; set; } = 6;
    [JsonPropertyName("top_banner_broadcast_interval_ms")] public int TopBannerBroadcastIntervalMs { get; set; } = 1000;
    /// <summary>
    /// The three lists default to empty. When their key is present, the deserialized list replaces
    /// the default rather than being merged into it.
    /// </summary>
    [JsonPropertyName("boss_templates")] public List<WorldBossTemplateConfig> BossTemplates { get; set; } = new();
    [JsonPropertyName("level_fairness_brackets")] public List<WorldBossLevelBracketConfig> LevelFairnessBrackets { get; set; } = new();
    [JsonPropertyName("contribution_tiers")] public List<WorldBossContributionTierConfig> ContributionTiers { get; set; } = new();
    [JsonPropertyName("final_blow_reward_table_id")] public string FinalBlowRewardTableId { get; set; } = "rt_worldboss_final_blow";
}

public sealed class WorldBossTemplateConfig
{
    [JsonPropertyName("boss_id")] public string BossId { get; set; } = string.Empty;
    [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
    [JsonPropertyName("encounter_id")] public string EncounterId { get; set; } = string.Empty;
    [JsonPropertyName("default_total_hp")] public long DefaultTotalHp { get; set; } = 50000000;
    [JsonPropertyName("recommended_level")] public int RecommendedLevel { get; set; } = 69;
    [JsonPropertyName("element")] public string Element { get; set; } = "火";
    [JsonPropertyName("title_banner")] public string TitleBanner { get; set; } = string.Empty;
}

public sealed class WorldBossLevelBracketConfig
{
    [JsonPropertyName("bracket_id")] public string BracketId { get; set; } = string.Empty;
    [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
    [JsonPropertyName("min_level")] public int MinLevel { get; set; } = 50;
    [JsonPropertyName("max_level")] public int MaxLevel { get; set; } = 69;
    [JsonPropertyName("damage_fairness_multiplier")] public double DamageFairnessMultiplier { get; set; } = 1.0;
}

public sealed class WorldBossContributionTierConfig
{
    [JsonPropertyName("tier_id")] public string TierId { get; set; } = "Guaranteed";
    [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
    [JsonPropertyName("min_effective_damage")] public long MinEffectiveDamage { get; set; }
    /// <summary>
    /// Both bounds default wide: 0 for minimum effective damage and 999999 for the inclusive rank
    /// limit.
    /// </summary>
    [JsonPropertyName("max_rank_inclusive")] public int MaxRankInclusive { get; set; } = 999999;
    [JsonPropertyName("reward_table_id")] public string RewardTableId { get; set; } = string.Empty;
    [JsonPropertyName("honor_badge")] public string HonorBadge { get; set; } = string.Empty;
}

public sealed class CoopRaidStage5ReservedSection
{
    /// <summary>
    /// Durations in this section are keyed in seconds: the S rating default of 600 is ten minutes,
    /// and the A default of 900 is fifteen.
    /// </summary>
    [JsonPropertyName("raid_merit_ticket_cost")] public int RaidMeritTicketCost { get; set; } = 80;
    [JsonPropertyName("raid_mode_c_merit_ticket_cost")] public int RaidModeCMeritTicketCost { get; set; } = 60;
    [JsonPropertyName("equal_merit_anti_carry_enforced")] public bool EqualMeritAntiCarryEnforced { get; set; } = true;
    [JsonPropertyName("raid_weekly_reward_limit")] public int RaidWeeklyRewardLimit { get; set; } = 2;
    [JsonPropertyName("raid_dual_kill_tolerance_seconds")] public int RaidDualKillToleranceSeconds { get; set; } = 60;
    [JsonPropertyName("raid_turn_command_timeout_seconds")] public int RaidTurnCommandTimeoutSeconds { get; set; } = 25;
    [JsonPropertyName("f2_shadow_stage_interval_seconds")] public int F2ShadowStageIntervalSeconds { get; set; } = 30;
    [JsonPropertyName("raid_s_rating_max_seconds")] public int RaidSRatingMaxSeconds { get; set; } = 600;
    [JsonPropertyName("raid_a_rating_max_seconds")] public int RaidARatingMaxSeconds { get; set; } = 900;
    [JsonPropertyName("raid_weekly_xianyu_cap_enforced")] public bool RaidWeeklyXianyuCapEnforced { get; set; } = true;
    [JsonPropertyName("raid_weekly_xianyu_pool_cap")] public int RaidWeeklyXianyuPoolCap { get; set; } = 5000;
}
