/*
 * Escort activity messages: an empty query request, a response, and the full state snapshot that
 * the response wraps. The response holds a success flag, a Chinese message and a state object that
 * is created as a new default instance. None of these properties has a JsonPropertyName attribute,
 * so their wire names follow the serializer's naming policy.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>镖行万里 · 查询请求</summary>
public sealed class EscortQueryRequestDto
{
}

/// <summary>
/// Starts with Success false, an empty message and a freshly built default state.
/// </summary>
public sealed class EscortQueryResponseDto
{
    public bool Success { get; set; }

    public string MessageZh { get; set; } = string.Empty;

    public EscortStatePushDto State { get; set; } = new();
}

/// <summary>镖行万里 · 侧栏/HUD 整包状态</summary>
public sealed class EscortStatePushDto
{
    /// <summary>全局玩法键约定</summary>
    public string GameplayId { get; set; } = "gp.daily.yabiao";

    public bool Active { get; set; }

    public string RunId { get; set; } = string.Empty;

    public string TitleZh { get; set; } = "镖行万里 · 护航警戒";

    public string TargetNpcNameZh { get; set; } = "待领镖";

    public string SilverGradeKey { get; set; } = "precious";

    public string SilverGradeZh { get; set; } = "珍品官银镖";

    /// <summary>预估劳金展示</summary>
    public string RewardEstimateZh { get; set; } = string.Empty;

    /// <summary>
    /// Ring count and daily quota default to 5, the ambush threshold to 200 steps and the ambush
    /// cap to 4. The progress counters start at zero.
    /// </summary>
    public int MaxRings { get; set; } = 5;

    public int CurrentRing { get; set; }

    public int DailyMaxQuota { get; set; } = 5;

    public int TodayCompletedRuns { get; set; }

    public int AmbushThresholdSteps { get; set; } = 200;

    public int MaxAmbushes { get; set; } = 4;

    public bool ForbidTeleport { get; set; }

    public bool ForbidFly { get; set; }

    /// <summary>
    /// Of the three forbid flags, only this one defaults to true.
    /// </summary>
    public bool ForbidEscapeInAmbush { get; set; } = true;

    public bool GuardActive { get; set; }

    public int AccumulatedSteps { get; set; }

    public int TriggeredAmbushes { get; set; }

    public bool AmbushPendingBattle { get; set; }

    /// <summary>截镖警示横幅</summary>
    public string AmbushBannerZh { get; set; } = string.Empty;

    /// <summary>侧栏追踪短句</summary>
    public string TrackerTextZh { get; set; } = string.Empty;

    /// <summary>状态切换 Toast 摘要</summary>
    public string StatusNoticeZh { get; set; } = string.Empty;

    public bool AutoOpenHud { get; set; }

    public int AbandonMeritPenalty { get; set; } = 1;
}
