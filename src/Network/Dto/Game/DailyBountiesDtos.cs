/*
 * Describes daily bounty tasks and the sync payload that lists them with the window key, refresh
 * countdown and character level. Several fields have non-zero defaults, which apply when the JSON
 * omits them.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

[Serializable]
public sealed class DailyBountyItemDto
{
    [JsonPropertyName("task_id")]
    public string TaskId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// An omitted "stars" reads as 1, not 0.
    /// </summary>
    [JsonPropertyName("stars")]
    public int Stars { get; set; } = 1;

    [JsonPropertyName("publisher")]
    public string Publisher { get; set; } = string.Empty;

    /// <summary>
    /// An omitted "level_tier" reads as 10.
    /// </summary>
    [JsonPropertyName("level_tier")]
    public int LevelTier { get; set; } = 10;

    [JsonPropertyName("current_progress")]
    public long CurrentProgress { get; set; }

    [JsonPropertyName("accepted")]
    public bool Accepted { get; set; }

    [JsonPropertyName("submitted")]
    public bool Submitted { get; set; }

    [JsonPropertyName("can_submit")]
    public bool CanSubmit { get; set; }

    [JsonPropertyName("refresh_minutes")]
    public float RefreshMinutes { get; set; } // 剩余刷新时间

    [JsonPropertyName("reward_silver")]
    public long RewardSilver { get; set; }   // 银两奖励

    [JsonPropertyName("reward_exp")]
    public long RewardExp { get; set; }   // 经验奖励

    [JsonPropertyName("desc_bbcode")]
    public string DescBBCode { get; set; } = string.Empty;

    [JsonPropertyName("metric_key")]
    public string MetricKey { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to 1, so a missing target count is never zero.
    /// </summary>
    [JsonPropertyName("target_count")]
    public long TargetCount { get; set; } = 1;

    [JsonPropertyName("rewards")]
    public List<DailyBountyRewardDto> Rewards { get; set; } = new();
}

[Serializable]
public sealed class DailyBountyListRequestDto
{
    /// <summary>
    /// Nullable, so the request may name no tier at all.
    /// </summary>
    [JsonPropertyName("level_tier")]
    public int? LevelTier { get; set; }
}

[Serializable]
public sealed class DailyBountySyncDto
{
    [JsonPropertyName("window_key")]
    public string WindowKey { get; set; } = string.Empty;

    [JsonPropertyName("refresh_minutes")]
    public float RefreshMinutes { get; set; }

    [JsonPropertyName("character_level")]
    public int CharacterLevel { get; set; }   // 角色等级

    [JsonPropertyName("items")]
    public List<DailyBountyItemDto> Items { get; set; } = new();
}
