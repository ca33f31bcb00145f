/*
 * Describes the weekly wish feature. A state message lists tracks, each track offers slot options
 * to choose one from, and the query and lock calls return that state wrapped with a success flag
 * and a message. No property carries JsonPropertyName, so keys follow the serializer's naming.
 * Strings start empty, and lists and nested states start as new instances, so missing data reads
 * as empty rather than null.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>周常许愿选项（三选一槽位）。</summary>
public sealed class WishTrackOptionDto
{
    public string GameplayId { get; set; } = string.Empty;

    /// <summary>入口标题。</summary>
    public string TrackTitleZh { get; set; } = string.Empty;

    /// <summary>副标题。</summary>
    public string SubtitleZh { get; set; } = string.Empty;
    public string NpcLocationZh { get; set; } = string.Empty;
    public string DescriptionZh { get; set; } = string.Empty;
    public string RewardSummaryZh { get; set; } = string.Empty;
    /// <summary>
    /// Defaults of 2 for the quota and 30 for rings apply when the payload omits them;
    /// WeeklyUsedCount and CurrentRing start at 0.
    /// </summary>
    public int WeeklyMaxQuota { get; set; } = 2;
    public int WeeklyUsedCount { get; set; }
    public int MaxRings { get; set; } = 30;
    public bool IsActiveRun { get; set; }
    public int CurrentRing { get; set; }

    /// <summary>三选一的可选槽位清单。</summary>
    public List<WishSlotOptionDto> Slots { get; set; } = new();

    /// <summary>已锁定槽位标识（未锁定则为空）。</summary>
    public string LockedSlotKey { get; set; } = string.Empty;
    /// <summary>
    /// Paired with LockedSlotKey; empty along with it when nothing is locked.
    /// </summary>
    public string LockedSlotTitleZh { get; set; } = string.Empty;
}

public sealed class WishSlotOptionDto
{
    /// <summary>槽位标识。</summary>
    public string SlotKey { get; set; } = string.Empty;
    public string TitleZh { get; set; } = string.Empty;
    public string DetailZh { get; set; } = string.Empty;
}

/// <summary>
/// Has no fields; it serializes as an empty object.
/// </summary>
public sealed class WishQueryRequestDto
{
}

public sealed class WishQueryResponseDto
{
    public bool Success { get; set; }
    public string MessageZh { get; set; } = string.Empty;
    public WishStatePushDto State { get; set; } = new();
}

/// <summary>许愿锁定请求：从三选一里选定一项。</summary>
public sealed class WishLockRequestDto
{
    public string GameplayId { get; set; } = string.Empty;
    public string SlotKey { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to true, so a lock request that omits it also asks to start the run.
    /// </summary>
    public bool AutoStartRun { get; set; } = true;
}

/// <summary>
/// Same shape as WishQueryResponseDto: a success flag, a message and the full state.
/// </summary>
public sealed class WishActionResponseDto
{
    public bool Success { get; set; }
    public string MessageZh { get; set; } = string.Empty;
    public WishStatePushDto State { get; set; } = new();
}

public sealed class WishStatePushDto
{
    public bool AutoOpenModal { get; set; }

    /// <summary>当前锁定的许愿（无则空）。</summary>
    public string ActiveGameplayId { get; set; } = string.Empty;
    public string ActiveTrackTitleZh { get; set; } = string.Empty;
    public string ActiveLockedSlotTitleZh { get; set; } = string.Empty;

    public List<WishTrackOptionDto> Tracks { get; set; } = new();

    public string StatusBannerZh { get; set; } = string.Empty;

    /// <summary>
    /// Has a fixed Chinese default text that stays in place whenever the payload does not supply
    /// one.
    /// </summary>
    public string PolicyHintZh { get; set; } =
        "周常许愿三选一（装备书铁 / 灵兽修炼 / 上古玉魄）锁定后立即生效。";
}
