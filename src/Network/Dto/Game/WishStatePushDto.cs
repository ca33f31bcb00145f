/*
 * Weekly wish messages. Each track carries its gameplay id, display text, weekly use against a
 * quota, ring progress, a locked slot and its slot options. The full state bundles the active
 * track, banner and hint text with the track list. Query, lock and action messages carry this
 * state, and each response starts with Success false, an empty message and a new default state. No
 * property has a JsonPropertyName, so wire names follow the serializer's naming policy.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class WishSlotOptionDto
{
    public string SlotKey { get; set; } = string.Empty;

    public string TitleZh { get; set; } = string.Empty;

    public string DetailZh { get; set; } = string.Empty;
}

public sealed class WishTrackOptionDto
{
    public string GameplayId { get; set; } = string.Empty;

    public string TrackTitleZh { get; set; } = string.Empty;

    public string SubtitleZh { get; set; } = string.Empty;

    public string NpcLocationZh { get; set; } = string.Empty;

    public string DescriptionZh { get; set; } = string.Empty;

    public string RewardSummaryZh { get; set; } = string.Empty;

    public int WeeklyUsedCount { get; set; }

    /// <summary>
    /// Weekly quota defaults to 2 and the ring count to 30.
    /// </summary>
    public int WeeklyMaxQuota { get; set; } = 2;

    public int MaxRings { get; set; } = 30;

    public bool IsActiveRun { get; set; }

    public int CurrentRing { get; set; }

    /// <summary>本周已锁选的孔位标识；空串 = 未锁</summary>
    public string LockedSlotKey { get; set; } = string.Empty;

    public string LockedSlotTitleZh { get; set; } = string.Empty;

    public List<WishSlotOptionDto> Slots { get; set; } = new();
}

/// <summary>周常许愿整包 UI 状态</summary>
public sealed class WishStatePushDto
{
    public string ActiveGameplayId { get; set; } = string.Empty;

    public string ActiveTrackTitleZh { get; set; } = string.Empty;

    public string ActiveLockedSlotTitleZh { get; set; } = string.Empty;

    public string StatusBannerZh { get; set; } = string.Empty;

    /// <summary>策划限定提示文案</summary>
    public string PolicyHintZh { get; set; } = "周常许愿三选一（装备书铁 / 灵兽修炼 / 上古玉魄）锁定后立即生效。";

    public bool AutoOpenModal { get; set; }

    public List<WishTrackOptionDto> Tracks { get; set; } = new();
}

public sealed class WishQueryRequestDto
{
}

public sealed class WishQueryResponseDto
{
    public bool Success { get; set; }

    public string MessageZh { get; set; } = string.Empty;

    public WishStatePushDto State { get; set; } = new();
}

/// <summary>
/// Names a track by gameplay id and a slot key. AutoStartRun defaults to true, so it stays on
/// unless the sender clears it.
/// </summary>
public sealed class WishLockRequestDto
{
    public string GameplayId { get; set; } = string.Empty;

    public string SlotKey { get; set; } = string.Empty;

    public bool AutoStartRun { get; set; } = true;
}

public sealed class WishActionResponseDto
{
    public bool Success { get; set; }

    public string MessageZh { get; set; } = string.Empty;

    public WishStatePushDto State { get; set; } = new();
}
