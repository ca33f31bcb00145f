/*
 * Defines JSON payloads for a world boss panel, its damage leaderboard and the actions sent
 * against it, plus a push that opens a special UI. The push carries a UI key and text, along with
 * nested state objects for extraction, co-op raid and world boss panels. Each of those state
 * objects stays null unless it is set, so one push can carry any subset of them. The world boss
 * state holds HP as 64-bit values with a separate percentage, and it lists leaderboard rows with
 * rank, damage and run counts.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class WorldBossLeaderboardRowDto
{
    [JsonPropertyName("rank")]
    public int Rank { get; set; }
    [JsonPropertyName("player_label_zh")]
    public string PlayerLabelZh { get; set; } = string.Empty;
    [JsonPropertyName("tier_label_zh")]
    public string TierLabelZh { get; set; } = string.Empty;
    /// <summary>
    /// This is a long, so totals above the int limit of 2,147,483,647 still fit.
    /// </summary>
    [JsonPropertyName("total_effective_damage")]
    public long TotalEffectiveDamage { get; set; }
    [JsonPropertyName("counted_runs")]
    public int CountedRuns { get; set; }
    [JsonPropertyName("total_runs")]
    public int TotalRuns { get; set; }
    [JsonPropertyName("has_final_blow")]
    public bool HasFinalBlow { get; set; }
}

public sealed class WorldBossPanelStateDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("session_id")]
    public string SessionId { get; set; } = string.Empty;
    [JsonPropertyName("boss_name_zh")]
    public string BossNameZh { get; set; } = "九黎魔神·兵主残魂";
    [JsonPropertyName("total_hp")]
    public long TotalHp { get; set; }
    [JsonPropertyName("remaining_hp")]
    public long RemainingHp { get; set; }
    [JsonPropertyName("hp_percentage")]
    public double HpPercentage { get; set; }
    [JsonPropertyName("remaining_seconds")]
    public int RemainingSeconds { get; set; }
    [JsonPropertyName("status_zh")]
    public string StatusZh { get; set; } = "激战中";
    [JsonPropertyName("title_banner_zh")]
    public string TitleBannerZh { get; set; } = string.Empty;
    [JsonPropertyName("participant_count")]
    public int ParticipantCount { get; set; }
    [JsonPropertyName("total_runs_count")]
    public int TotalRunsCount { get; set; }
    /// <summary>
    /// Unlike the other text fields here, this has no initializer, so it is null until a value is
    /// assigned.
    /// </summary>
    [JsonPropertyName("final_blow_player_zh")]
    public string FinalBlowPlayerZh { get; set; }
    [JsonPropertyName("message_zh")]
    public string MessageZh { get; set; } = string.Empty;
    [JsonPropertyName("leaderboard")]
    public List<WorldBossLeaderboardRowDto> Leaderboard { get; set; } = new();
}

public sealed class WorldBossActionRequestDto
{
    [JsonPropertyName("session_id")]
    public string SessionId { get; set; }
    [JsonPropertyName("action_key")]
    public string ActionKey { get; set; } = "query";
    [JsonPropertyName("echelon_index")]
    public int EchelonIndex { get; set; } = 1;
    /// <summary>
    /// This defaults to 2,600,000, a long literal written with digit separators. A request keeps
    /// that value when the raw_damage key is absent.
    /// </summary>
    [JsonPropertyName("raw_damage")]
    public long RawDamage { get; set; } = 2_600_000L;
}

public sealed class SpecialUiOpenPushDto
{
    [JsonPropertyName("ui_key")]
    public string UiKey { get; set; } = string.Empty;
    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;
    [JsonPropertyName("message_zh")]
    public string MessageZh { get; set; } = string.Empty;
    /// <summary>
    /// This has no initializer, so it stays null unless assigned, and the two state properties
    /// after it behave the same way.
    /// </summary>
    [JsonPropertyName("extraction_state")]
    public ExtractionHudStateDto ExtractionState { get; set; }
    [JsonPropertyName("coop_raid_state")]
    public CoopRaidPanelStateDto CoopRaidState { get; set; }
    [JsonPropertyName("world_boss_state")]
    public WorldBossPanelStateDto WorldBossState { get; set; }
}
