/*
 * Serializable DTOs for achievements: a list request with an optional category filter, a sync
 * response with items, categories and counters, and a claim request naming an achievement and a
 * character.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 2.6 成就列表请求 DTO
/// </summary>
[Serializable]
public sealed class AchievementListRequestDto
{
    /// <summary>
    /// Nullable, so a list request can leave the category filter out.
    /// </summary>
    [JsonPropertyName("category_filter")]
    public string? CategoryFilter { get; set; }
}

/// <summary>
/// 2.6 成就同步响应 DTO
/// </summary>
[Serializable]
public sealed class AchievementSyncDto
{
    /// <summary>
    /// Both lists start empty, so a payload missing either key gives an empty list, not null.
    /// </summary>
    [JsonPropertyName("items")]
    public List<AchievementItemDto> Items { get; set; } = new();

    [JsonPropertyName("categories")]
    public List<AchievementCategoryDto> Categories { get; set; } = new();

    [JsonPropertyName("total_points")]
    public int TotalPoints { get; set; }

    /// <summary>
    /// The unlocked and total counts are separate fields, and nothing here checks that one does not
    /// exceed the other.
    /// </summary>
    [JsonPropertyName("unlocked_count")]
    public int UnlockedCount { get; set; }

    [JsonPropertyName("total_count")]
    public int TotalCount { get; set; }

    [JsonPropertyName("reincarnation_seq")]
    public int ReincarnationSeq { get; set; }
}

/// <summary>
/// 2.6 领取成就奖励请求 DTO
/// </summary>
[Serializable]
public sealed class AchievementClaimRequestDto
{
    /// <summary>成就 ID</summary>
    [JsonPropertyName("achievement_id")]
    public string AchievementId { get; set; } = string.Empty;

    /// <summary>角色 ID</summary>
    [JsonPropertyName("character_id")]
    public int CharacterId { get; set; }
}
