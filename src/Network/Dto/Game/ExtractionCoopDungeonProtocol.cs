/*
 * Defines JSON payload shapes for an extraction flow and a co-op raid panel, with each property
 * bound to a snake_case key through JsonPropertyName. Both extraction requests carry a
 * grant_prerequisites flag that defaults to true. Action requests identify a run by a 64-bit id
 * and name the action by a string key that defaults to "query". The raid panel state nests lane
 * stages and squad slots as lists. It carries boss health as raw totals plus a separate
 * percentage.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class ExtractionQueryOrEnterRequestDto
{
    [JsonPropertyName("auto_enter")]
    public bool AutoEnter { get; set; }
    [JsonPropertyName("tier_id")]
    public string TierId { get; set; } = "tomb_normal";
    [JsonPropertyName("grant_prerequisites")]
    public bool GrantPrerequisites { get; set; } = true;
}

public sealed class ExtractionActionRequestDto
{
    [JsonPropertyName("run_id")]
    public ulong RunId { get; set; }
    [JsonPropertyName("target_id")]
    public string TargetId { get; set; }
    [JsonPropertyName("action_key")]
    public string ActionKey { get; set; } = "query";
    [JsonPropertyName("grant_prerequisites")]
    public bool GrantPrerequisites { get; set; } = true;
}

public sealed class CoopRaidSquadSlotDto
{
    [JsonPropertyName("squad_id")]
    public string SquadId { get; set; } = string.Empty;
    [JsonPropertyName("leader_name")]
    public string LeaderName { get; set; } = string.Empty;
    [JsonPropertyName("role_count")]
    public int RoleCount { get; set; }
    [JsonPropertyName("lane_label_zh")]
    public string LaneLabelZh { get; set; } = string.Empty;
    [JsonPropertyName("is_shadow_ai")]
    public bool IsShadowAi { get; set; }
}

public sealed class CoopRaidPanelStateDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("has_room")]
    public bool HasRoom { get; set; }
    [JsonPropertyName("room_id")]
    public string RoomId { get; set; } = string.Empty;
    /// <summary>
    /// The Chinese title, mode, status and rating strings in this type hold fixed defaults. Those
    /// defaults remain when the payload omits the matching keys.
    /// </summary>
    [JsonPropertyName("raid_title_zh")]
    public string RaidTitleZh { get; set; } = "天魔三坛·九幽破阵";
    [JsonPropertyName("mode_label_zh")]
    public string ModeLabelZh { get; set; } = "三小队分路破阵";
    [JsonPropertyName("status_zh")]
    public string StatusZh { get; set; } = "待建房";
    [JsonPropertyName("shadow_squads_enabled")]
    public bool ShadowSquadsEnabled { get; set; }
    [JsonPropertyName("active_auras_summary_zh")]
    public string ActiveAurasSummaryZh { get; set; } = string.Empty;
    [JsonPropertyName("grand_boss_total_hp")]
    public long GrandBossTotalHp { get; set; }
    [JsonPropertyName("grand_boss_remaining_hp")]
    public long GrandBossRemainingHp { get; set; }
    /// <summary>
    /// This is sent separately from the total and remaining HP. Nothing in this type derives it
    /// from those values or checks it against them.
    /// </summary>
    [JsonPropertyName("grand_boss_hp_pct")]
    public double GrandBossHpPct { get; set; }
    [JsonPropertyName("rating_zh")]
    public string RatingZh { get; set; } = "未结算";
    [JsonPropertyName("message_zh")]
    public string MessageZh { get; set; } = string.Empty;
    [JsonPropertyName("lanes")]
    public List<CoopRaidLaneStageDto> Lanes { get; set; } = new();
    [JsonPropertyName("squads")]
    public List<CoopRaidSquadSlotDto> Squads { get; set; } = new();
    /// <summary>
    /// Banners is a list of plain strings, and it starts empty rather than null.
    /// </summary>
    [JsonPropertyName("banners")]
    public List<string> Banners { get; set; } = new();
}
