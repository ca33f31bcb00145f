using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// POST <c>/game/gm/achievement_debug</c> request.
/// Preview-only unless <see cref="PreviewOnly"/> is false.
/// </summary>
[Serializable]
public sealed class AchievementDebugRequestDto
{
    /// <summary>
    /// Preview actions:
    /// - ensure_module_level: use stage/milestone_id/mount_id to build a chained toast preview.
    /// - module_level_milestone_toast: preview one milestone toast, optionally forcing toast_tier.
    /// - module_full_achievement_toast: preview the final achievement toast for one module stage.
    /// - preview_achievement: preview an explicit achievement id.
    /// - claim (PreviewOnly=false): claim only the requested achievement/milestone(s).
    /// </summary>
    [JsonPropertyName("action")]
    public string Action { get; set; } = string.Empty;

    /// <summary>
    /// Only read by actions that need a stage; null leaves it out of the request rather than
    /// sending 0.
    /// </summary>
    [JsonPropertyName("stage")]
    public int? Stage { get; set; }

    /// <summary>
    /// Used by milestone-based preview actions; null when the action does not target a single
    /// milestone.
    /// </summary>
    [JsonPropertyName("milestone_id")]
    public string? MilestoneId { get; set; }

    /// <summary>
    /// Used with stage and milestone_id by ensure_module_level to build the chained toast preview.
    /// </summary>
    [JsonPropertyName("mount_id")]
    public string? MountId { get; set; }

    /// <summary>Optional toast tier override: milestone | badge.</summary>
    [JsonPropertyName("toast_tier")]
    public string? ToastTier { get; set; }

    /// <summary>
    /// GM 一键解锁用：预览网络包缺所需 itemId 时，服务端写入游戏道具后再发解锁提示。
    /// 仅当前端收到 <c>missing_catalog_item_id</c> 错误码并获玩家确认后，以 true 预览，再以 false 发包。
    /// </summary>
    [JsonPropertyName("auto_claim")]
    public bool AutoClaim { get; set; }

    /// <summary>True = do not mutate achievement progress; only return unlock/milestone push events.</summary>
    [JsonPropertyName("preview_only")]
    public bool PreviewOnly { get; set; } = true;
}

/// <summary>
/// GM achievement debug response.
/// </summary>
[Serializable]
public sealed class AchievementDebugResponseDto
{
    /// <summary>
    /// False means the action failed and error_message explains why; the list fields may then stay
    /// empty.
    /// </summary>
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }

    /// <summary>
    /// Null on success; set together with ok=false.
    /// </summary>
    [JsonPropertyName("error_message")]
    public string? ErrorMessage { get; set; }

    /// <summary>Humanized summary for GM output panel.</summary>
    [JsonPropertyName("message")]
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Echoes the requested action so the GM panel can match the reply to its request.
    /// </summary>
    [JsonPropertyName("action")]
    public string Action { get; set; } = string.Empty;

    /// <summary>Unlocks that would fire for this stage; no DB write when preview_only=true.</summary>
    [JsonPropertyName("preview_unlocks")]
    public List<AchievementUnlockedPushDto> PreviewUnlocks { get; set; } = new();

    /// <summary>When preview_only=false — fresh sync after apply.</summary>
    [JsonPropertyName("sync")]
    public AchievementSyncDto? Sync { get; set; }
}

/// <summary>
/// Wave-A — POST <c>/game/achievement/claim_all</c> request.
/// Pre: request body 只发 <c>{ "ids": [] }</c> (空数组 = 全收) 或 <c>{ "ids": ["001_B0", ...] }</c> (客户端预过滤过的子集)。
/// </summary>
[Serializable]
public sealed partial class AchievementClaimAllRequestDto
{
    /// <summary>
    /// 空数组 = 收所有已完成未领取; 非空 = 只收这些 id (客户端预过滤后的子集)。
    /// </summary>
    [JsonPropertyName("ids")]
    public List<string> Ids { get; set; } = new();
}

/// <summary>
/// POST <c>/game/achievement/claim_all</c> 响应。
/// </summary>
[Serializable]
public sealed class AchievementClaimAllResponseDto
{
    /// <summary>
    /// False means the whole claim was rejected; a partial claim can still return true with
    /// failed_ids filled.
    /// </summary>
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }

    /// <summary>
    /// Null on success; set together with ok=false.
    /// </summary>
    [JsonPropertyName("error_message")]
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// 领取后的最新同步数据。
    /// </summary>
    [JsonPropertyName("sync")]
    public AchievementSyncDto? Sync { get; set; }

    /// <summary>本次实际领取成功的成就 ids。</summary>
    [JsonPropertyName("claimed_achievement_ids")]
    public List<string> ClaimedAchievementIds { get; set; } = new();

    /// <summary>本次实际领取成功的 milestone ids。</summary>
    [JsonPropertyName("claimed_milestone_ids")]
    public List<string> ClaimedMilestoneIds { get; set; } = new();

    /// <summary>
    /// 领取失败的 ids, 客户端 debug 时可读此字段。
    /// </summary>
    [JsonPropertyName("failed_ids")]
    public List<string> FailedIds { get; set; } = new();
}
