/*
 * Immutable records for world boss results: one per evaluated run, and one per account that
 * carries rank, damage totals, reward tier and that account's runs.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// Keeps raw and effective damage alongside FairnessMultiplier, and CountedInTopN flags whether the
/// run was counted.
/// </summary>
public sealed record WorldBossEvaluatedRun(
    string RunId,
    string AccountId,
    string TeamId,
    int EchelonIndex,
    int TeamAvgLevel,
    long RawDamage,
    long EffectiveDamage,
    double FairnessMultiplier,
    int ClampedTurns,
    bool CountedInTopN,
    IReadOnlyList<int> RoleIdsUsed
);

/// <summary>
/// TotalRuns and CountedRuns are separate counts, and Runs holds the account's per-run records.
/// </summary>
public sealed record WorldBossAccountContributionSummary(
    string AccountId,
    int Rank,
    long TotalEffectiveDamage,
    long TotalRawDamage,
    int TotalRuns,
    int CountedRuns,
    WorldBossRewardTier Tier,
    string TierDisplayName,
    string RewardTableId,
    string HonorBadge,
    bool HasFinalBlow,
    IReadOnlyList<WorldBossEvaluatedRun> Runs
);
