/*
 * Wire shapes for achievements: a filtered list request, the SYNC_ACHIEVEMENTS payload with
 * totals, category, subcategory and milestone lists and per-achievement items, and three claim
 * requests keyed by character id with an optional reincarnation sequence. Property initializers
 * act as defaults whenever the JSON omits a field, because System.Text.Json leaves unmatched
 * members untouched. So missing fields read as empty strings, empty lists, 1 for difficulty, stage
 * and target, "normal" for toast tier and 1200 for max points. Nullable members stay null when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>成就详情（SYNC_ACHIEVEMENTS.items[]）。</summary>
[Serializable]
public sealed class AchievementItemDto
{
    [JsonPropertyName("achievement_id")]
    public string AchievementId { get; set; } = string.Empty;

    [JsonPropertyName("category_id")]
    public string CategoryId { get; set; } = string.Empty;

    [JsonPropertyName("subcategory_id")]
    public string SubcategoryId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("flavor_desc")]
    public string FlavorDesc { get; set; } = string.Empty;

    /// <summary>
    /// An omitted star_difficulty reads as 1, not 0.
    /// </summary>
    [JsonPropertyName("star_difficulty")]
    public int StarDifficulty { get; set; } = 1;

    [JsonPropertyName("points")]
    public int Points { get; set; }

    [JsonPropertyName("stage")]
    public int Stage { get; set; } = 1;

    /// <summary>
    /// Defaults to "normal" when the payload carries no toast tier.
    /// </summary>
    [JsonPropertyName("toast_tier")]
    public string ToastTier { get; set; } = "normal";

    /// <summary>
    /// An omitted target_value reads as 1, so a ratio such as CurrentValue 3 / TargetValue 1 stays
    /// defined. An explicit 0 in the payload still comes through as 0.
    /// </summary>
    [JsonPropertyName("target_value")]
    public long TargetValue { get; set; } = 1;

    [JsonPropertyName("current_value")]
    public long CurrentValue { get; set; }

    [JsonPropertyName("reward_table_id")]
    public string RewardTableId { get; set; } = string.Empty;

    [JsonPropertyName("unlock_gate")]
    public string UnlockGate { get; set; } = string.Empty;

    [JsonPropertyName("unlock_level_band")]
    public string UnlockLevelBand { get; set; } = string.Empty;

    [JsonPropertyName("unlock_hours_est")]
    public string UnlockHoursEst { get; set; } = string.Empty;

    [JsonPropertyName("reward_role")]
    public string RewardRole { get; set; } = string.Empty;

    [JsonPropertyName("is_unlocked")]
    public bool IsUnlocked { get; set; }

    [JsonPropertyName("is_claimed")]
    public bool IsClaimed { get; set; }

    [JsonPropertyName("is_hidden")]
    public bool IsHidden { get; set; }

    [JsonPropertyName("is_pending_hook")]
    public bool IsPendingHook { get; set; }

    [JsonPropertyName("sub_achievement_ids")]
    public List<string> SubAchievementIds { get; set; } = [];

    /// <summary>
    /// Nullable, unlike the string fields above that default to empty. An absent title reward stays
    /// null, not "".
    /// </summary>
    [JsonPropertyName("title_reward")]
    public string? TitleReward { get; set; }

    [JsonPropertyName("reward_previews")]
    public List<AchievementRewardPreviewDto> RewardPreviews { get; set; } = [];

    /// <summary>
    /// Null when the payload carries no unlock time. Otherwise it holds whatever the
    /// "unlocked_at_unix" field holds.
    /// </summary>
    [JsonPropertyName("unlocked_at_unix")]
    public long? UnlockedAtUnix { get; set; }
}

/// <summary>列表請求：可選依大類或副類過濾。</summary>
[Serializable]
public sealed class AchievementListRequestDto
{
    /// <summary>
    /// Null unless set, and written as JSON null under default serializer options.
    /// </summary>
    [JsonPropertyName("category_filter")]
    public string? CategoryFilter { get; set; }

    /// <summary>副類過濾：adventure | stele | trial | artifact | heaven。非空時優先於 category_filter。</summary>
    [JsonPropertyName("subcategory_filter")]
    public string? SubcategoryFilter { get; set; }

    /// <summary>id=0 時建議先 true 只拉 total_points，再拉 category+subcategory 切片。</summary>
    [JsonPropertyName("summary_only")]
    public bool SummaryOnly { get; set; }
}

/// <summary>SYNC_ACHIEVEMENTS（schema 2.0）。</summary>
[Serializable]
public sealed class AchievementSyncDto
{
    /// <summary>
    /// Defaults to "2.0", so a payload without schema_version also reads as 2.0.
    /// </summary>
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "2.0";

    [JsonPropertyName("total_points")]
    public int TotalPoints { get; set; }

    /// <summary>
    /// An omitted max_points reads as 1200, while TotalPoints falls back to 0.
    /// </summary>
    [JsonPropertyName("max_points")]
    public int MaxPoints { get; set; } = 1200;

    [JsonPropertyName("unlocked_count")]
    public int UnlockedCount { get; set; }

    [JsonPropertyName("total_count")]
    public int TotalCount { get; set; }

    [JsonPropertyName("claimable_count")]
    public int ClaimableCount { get; set; }

    /// <summary>
    /// A plain int here, whereas the claim requests send the sequence as a nullable int.
    /// </summary>
    [JsonPropertyName("reincarnation_seq")]
    public int ReincarnationSeq { get; set; }

    [JsonPropertyName("stele_inscribed_name")]
    public string? SteleInscribedName { get; set; }

    /// <summary>為 true 時表示本包僅含該分類的切片；應與全量條目分離緩存，避免誤覆蓋全庫。</summary>
    [JsonPropertyName("is_filtered_slice")]
    public bool IsFilteredSlice { get; set; }

    [JsonPropertyName("categories")]
    public List<AchievementCategoryDto> Categories { get; set; } = [];

    /// <summary>副類條目；與 categories 互補。</summary>
    [JsonPropertyName("subcategories")]
    public List<AchievementSubcategoryDto> Subcategories { get; set; } = [];

    [JsonPropertyName("milestones")]
    public List<AchievementMilestoneDto> Milestones { get; set; } = [];

    /// <summary>
    /// Starts empty when the field is missing, like the other lists in this type.
    /// </summary>
    [JsonPropertyName("unlocked_xiangrui_ids")]
    public List<string> UnlockedXiangruiIds { get; set; } = [];

    [JsonPropertyName("items")]
    public List<AchievementItemDto> Items { get; set; } = [];
}

/// <summary>ACHIEVEMENT_CLAIM。</summary>
[Serializable]
public sealed class AchievementClaimRequestDto
{
    /// <summary>
    /// The character id is an int, while the account DTOs use long ids.
    /// </summary>
    [JsonPropertyName("character_id")]
    public int CharacterId { get; set; }

    [JsonPropertyName("achievement_id")]
    public string AchievementId { get; set; } = string.Empty;

    /// <summary>0 或缺省 = 當前角色。</summary>
    [JsonPropertyName("reincarnation_seq")]
    public int? ReincarnationSeq { get; set; }
}

/// <summary>ACHIEVEMENT_CLAIM_MILESTONE。</summary>
[Serializable]
public sealed class AchievementClaimMilestoneRequestDto
{
    [JsonPropertyName("character_id")]
    public int CharacterId { get; set; }

    [JsonPropertyName("milestone_id")]
    public string MilestoneId { get; set; } = string.Empty;

    /// <summary>
    /// Nullable as in AchievementClaimRequestDto, so an unset sequence is sent as JSON null under
    /// default options.
    /// </summary>
    [JsonPropertyName("reincarnation_seq")]
    public int? ReincarnationSeq { get; set; }
}

/// <summary>ACHIEVEMENT_CLAIM_ALL。</summary>
public sealed partial class AchievementClaimAllRequestDto
{
    /// <summary>
    /// Unlike the two single-claim requests, this carries no achievement or milestone id, only the
    /// character and optional reincarnation sequence.
    /// </summary>
    [JsonPropertyName("character_id")]
    public int CharacterId { get; set; }

    [JsonPropertyName("reincarnation_seq")]
    public int? ReincarnationSeq { get; set; }
}
