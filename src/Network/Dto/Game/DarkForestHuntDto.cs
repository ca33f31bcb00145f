/*
 * Data shapes for the hunt feature: a state push the server sends with stage, timers, boss
 * location and an optional model snapshot, plus an activate request and an empty query request.
 * Seal tiers travel as the plain strings xuan, di and tian. SilhouetteHuntSealTiers.Normalize
 * folds any raw input into one of these three, and DisplayTitleZh normalizes first, so every input
 * gets exactly one of three titles.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 断头台密令状态推送包。
/// </summary>
public sealed class SilhouetteHuntStatePushDto
{
    public bool Active { get; set; }

    /// <summary>玄字 / 地字 / 天字。</summary>
    public string SealTier { get; set; } = SilhouetteHuntSealTiers.Xuan;

    public string SealTitleZh { get; set; } = "玄字密令";

    public string HuntId { get; set; } = string.Empty;

    /// <summary>none / terrain / status / darkmine / beheading。</summary>
    public string Stage { get; set; } = "none";

    /// <summary>本次目标的模型名。</summary>
    public string TargetModelKey { get; set; } = string.Empty;

    public string TerrainClueZh { get; set; } = string.Empty;

    public string StatusNoticeZh { get; set; } = string.Empty;

    public int RemainingSeconds { get; set; }

    /// <summary>
    /// Defaults to 900 seconds, which is fifteen minutes.
    /// </summary>
    public int TotalSeconds { get; set; } = 900;

    public long StartedAtUnixMs { get; set; }

    public long ExpiresAtUnixMs { get; set; }

    /// <summary>黑风矿窟已完成场数，供 UI 写进度条。</summary>
    public int DarkMineBattleCount { get; set; }

    /// <summary>
    /// Defaults to 6. Together with DarkMineBattleCount it lets the UI show progress such as 2 of
    /// 6.
    /// </summary>
    public int PityThreshold { get; set; } = 6;

    public int BossMapId { get; set; }

    public int BossX { get; set; }

    public int BossY { get; set; }

    public string BossMapNameZh { get; set; } = string.Empty;

    /// <summary>
    /// true 时客户端应自动弹出断头台缉令羊皮卷。
    /// </summary>
    public bool AutoOpenScroll { get; set; }

    /// <summary>
    /// BOSS 召唤兽形象快照；为 null 时不序列化。
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }

    /// <summary>
    /// Left out of the JSON when null, in the same way as ModelView.
    /// </summary>
    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }
}

/// <summary>断头台密令主动施放请求。</summary>
public sealed class SilhouetteHuntActivateRequestDto
{
    public int? BagPageIndex { get; set; }

    public int? BagSlotIndex { get; set; }

    /// <summary>
    /// 随包携带的 boss 召唤兽目标模型键（可空）。
    /// </summary>
    public string? ForcedTargetModel { get; set; }

    /// <summary>
    /// A raw tier string; Normalize turns unknown or blank values into xuan.
    /// </summary>
    public string SealTier { get; set; } = SilhouetteHuntSealTiers.Xuan;
}

/// <summary>断头台密令状态查询。</summary>
public sealed class SilhouetteHuntQueryRequestDto
{
}

/// <summary>断头台密令「玄/地/天」三阶（机器值为 xuan/di/tian）。</summary>
public static class SilhouetteHuntSealTiers
{
    public const string Xuan = "xuan";
    public const string Di = "di";
    public const string Tian = "tian";

    public static string Normalize(string? raw)
    {
        // Null, empty or whitespace-only input falls back to the lowest tier.
        if (string.IsNullOrWhiteSpace(raw)) return Xuan;
        // Trimming and lowercasing let " DI " become "di" and match Di.
        string key = raw.Trim().ToLowerInvariant();
        // Di is checked before Tian, so a string that contains both 地字 and 天字 normalizes to Di.
        if (key == Di || key.Contains("地字")) return Di;
        if (key == Tian || key.Contains("天字")) return Tian;
        // Any other text, including "xuan" itself, lands here.
        return Xuan;
    }

    public static string DisplayTitleZh(string? tier)
    {
        // Normalize only returns the three constants, so the discard arm covers exactly Xuan.
        return Normalize(tier) switch
        {
            Di => "地字密令",
            Tian => "天字血书",
            _ => "玄字密令",
        };
    }
}
