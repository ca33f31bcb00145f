/*
 * Maps an instant to a lock-bucket key and to the UTC time that bucket ends, for daily, four-day,
 * weekly, monthly, reincarnation, permanent and event cycles. Both methods shift the instant to a
 * fixed UTC+8 offset and take its calendar date before choosing the granularity, so a key and its
 * expiry describe the same window. They share only the fixed offset and the four-day epoch, and
 * keep no state between calls.
 */
using System.Globalization;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 活动全局锁（每日/四日/周/月/每次轮回/永久/事件周期）的纯逻辑内核。
/// 循环粒度一律按游戏时区（统一钉死 UTC+8）的日历日计算，**绝不用构建机本地时区**。
/// </summary>
public static class CycleLockoutLogic
{
    /// <summary>
    /// A fixed offset rather than a time zone, so there is no daylight-saving shift; both methods
    /// must use this same value or keys and expiries drift apart.
    /// </summary>
    private static readonly TimeSpan GameTimeOffset = TimeSpan.FromHours(8);

    /// <summary>
    /// 四日循环（Every4Days）bucket 窗口的纪元日期。
    /// </summary>
    private static readonly DateTime EpochDate = new(2026, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

    /// <summary>
    /// 计算当前时间的锁桶 key。bucket 用游戏时区日历日（nowUtc.ToOffset(8)）计算，跨天即换桶：
    /// Daily 为 day:yyyy-MM-dd，Every4Days 为距纪元的四日窗口索引，Weekly 为 ISO 周，Monthly 为 yyyy-MM；
    /// PerReincarnation 按轮回次数；Permanent 单桶；EventCycle 仅来自 activityInstanceId（空则 default）。
    /// </summary>
    public static string ComputeBucketKey(
        CycleGranularity granularity,
        DateTimeOffset nowUtc,
        int reincarnationCount = 0,
        string? activityInstanceId = null)
    {
        // Example: 2026-01-05T17:00Z becomes 2026-01-06 01:00 at +8, so today is 2026-01-06 and
        // the Daily key is day:2026-01-06.
        DateTime today = nowUtc.ToOffset(GameTimeOffset).Date;
        // Every4Days example: 2026-01-06 is 5 days after the epoch, 5/4 = 1.25 floors to 1, giving
        // "4d:1"; Floor keeps dates before the epoch in negative windows. Unknown granularities
        // fall back to the daily key.
        return granularity switch
        {
            CycleGranularity.Daily => $"day:{today:yyyy-MM-dd}",
            CycleGranularity.Every4Days => $"4d:{Math.Floor((today - EpochDate).TotalDays / 4.0):0}",
            CycleGranularity.Weekly => $"wk:{ISOWeek.GetYear(today)}-W{ISOWeek.GetWeekOfYear(today):D2}",
            CycleGranularity.Monthly => $"mo:{today:yyyy-MM}",
            CycleGranularity.PerReincarnation => $"reinc:{Math.Max(0, reincarnationCount)}",
            CycleGranularity.Permanent => "permanent",
            CycleGranularity.EventCycle => "evt:" + (string.IsNullOrWhiteSpace(activityInstanceId) ? "default" : activityInstanceId.Trim()),
            _ => $"day:{today:yyyy-MM-dd}",
        };
    }

    /// <summary>
    /// 当前桶的到期 UTC。EventCycle 返回传入的活动到期时间（转 UTC）；Daily/Every4Days/Weekly/Monthly
    /// 为游戏时区（UTC+8）下一个边界换算 UTC；PerReincarnation/Permanent 无自然边界 → 返回 null。
    /// </summary>
    public static DateTimeOffset? ComputeExpiresAtUtc(
        CycleGranularity granularity,
        DateTimeOffset nowUtc,
        DateTimeOffset? eventExpiresAtUtc = null)
    {
        // The event expiry comes only from the caller; a null stays null.
        if (granularity == CycleGranularity.EventCycle)
        {
            return eventExpiresAtUtc?.ToUniversalTime();
        }

        DateTime today = nowUtc.ToOffset(GameTimeOffset).Date;
        // Weekly example: a Wednesday has DayOfWeek 3, (3+6)%7 = 2, so 7-2 = 5 days to Monday; a
        // Sunday gives 1 day. Every4Days for 2026-01-06: window 1, so the boundary is epoch + 8
        // days = 2026-01-09.
        DateTime nextBoundary = granularity switch
        {
            CycleGranularity.Daily => today.AddDays(1),
            // 与 ComputeBucketKey 的 Every4Days 同窗口公式：下一 4 天桶边界
            CycleGranularity.Every4Days => EpochDate.AddDays(((Math.Floor((today - EpochDate).TotalDays / 4.0)) + 1) * 4),
            // 与 ComputeBucketKey 的 Weekly(ISOWeek) 一致：下一个 ISO 周一
            CycleGranularity.Weekly => today.AddDays(7 - ((int)today.DayOfWeek + 6) % 7),
            CycleGranularity.Monthly => new DateTime(today.Year, today.Month, 1).AddMonths(1),
            _ => default,
        };
        // default marks granularities without a boundary. A boundary of 2026-01-07 00:00 at +8 is
        // returned as 2026-01-06T16:00Z.
        return nextBoundary == default
            ? null
            : new DateTimeOffset(nextBoundary, GameTimeOffset).ToUniversalTime();
    }
}
