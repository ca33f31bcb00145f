/*
 * Carries the escort feature's wire types: a full state push, an action request, and an empty
 * query whose response wraps the state with a success flag and a message. Defaults fill in the
 * gameplay id, titles, grade and limits, so a newly built state already holds values before any
 * data arrives.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>押镖护航状态推送体。</summary>
public sealed class EscortStatePushDto
{
    public bool Active { get; set; }
    public bool AutoOpenHud { get; set; }

    public string RunId { get; set; } = string.Empty;
    public string GameplayId { get; set; } = "gp.daily.yabiao";
    public string TitleZh { get; set; } = "镖行万里 · 护航警戒";
    public string TargetNpcNameZh { get; set; } = "待领镖";
    public string SilverGradeKey { get; set; } = "precious";
    public string SilverGradeZh { get; set; } = "珍品官银镖";
    public string RewardEstimateZh { get; set; } = string.Empty;

    public int CurrentRing { get; set; }
    public int TodayCompletedRuns { get; set; }
    /// <summary>
    /// Default limits are 5 rings, 5 daily runs, 200 steps and 4 ambushes. ForbidEscapeInAmbush
    /// starts true, while the teleport and fly bans start false.
    /// </summary>
    public int MaxRings { get; set; } = 5;
    public int DailyMaxQuota { get; set; } = 5;
    public int AmbushThresholdSteps { get; set; } = 200;
    public int MaxAmbushes { get; set; } = 4;
    public bool ForbidTeleport { get; set; }
    public bool ForbidFly { get; set; }
    public bool ForbidEscapeInAmbush { get; set; } = true;

    /// <summary>
    /// The progress counters and flags start at zero or false in a new state.
    /// </summary>
    public int AccumulatedSteps { get; set; }
    public bool GuardActive { get; set; }
    public int TriggeredAmbushes { get; set; }
    public bool AmbushPendingBattle { get; set; }

    public string AmbushBannerZh { get; set; } = string.Empty;
    public string TrackerTextZh { get; set; } = string.Empty;
    public string StatusNoticeZh { get; set; } = string.Empty;
    public int AbandonMeritPenalty { get; set; } = 1;
}

/// <summary>押镖动作请求。</summary>
public sealed class EscortActionRequestDto
{
    /// <summary>
    /// A free-form string with no default. SilverGradeKey below defaults to the same key as the
    /// state's default grade.
    /// </summary>
    public string Action { get; set; } = string.Empty;

    /// <summary>接镖时的镖银等级。</summary>
    public string SilverGradeKey { get; set; } = "precious";

    /// <summary>护航推进步数。</summary>
    public int StepDelta { get; set; } = 50;
}

public sealed class EscortQueryRequestDto
{
}

public sealed class EscortQueryResponseDto
{
    public bool Success { get; set; }
    public string MessageZh { get; set; } = string.Empty;
    /// <summary>
    /// Starts as a new state, so the response never carries a null State unless the payload sets
    /// one.
    /// </summary>
    public EscortStatePushDto State { get; set; } = new();
}
