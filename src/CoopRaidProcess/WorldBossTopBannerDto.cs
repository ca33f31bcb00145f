using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// Snapshot（公告位 Banner）：TitleBanner 聚合资讯、Boss ID、贡献排行榜等。
/// </summary>
public sealed record WorldBossTopBannerDto(
    string SessionId,
    string BossId,
    string BossDisplayName,
    string EncounterId,
    WorldBossSessionStatus Status,
    long TotalHp,
    long RemainingHp,
    double HpPercentage,
    int RemainingSeconds,
    int ParticipantAccountsCount,
    int TotalRunsCount,
    string FinalBlowAccountId,
    string TitleBanner,
    IReadOnlyList<WorldBossAccountContributionSummary> LeaderboardTop,
    DateTimeOffset SnapshotAtUtc);
