/*
 * Settles world boss damage and ranks each account's contribution for cooperative raids. Two paths
 * deduct reported damage from boss HP: a pure calculation on an HP snapshot, and a lock-free
 * compare-and-swap loop on a shared long. Both clamp the deduction so HP never goes below zero,
 * and both flag the blow that lands the kill. Each run's raw damage is scaled by a level fairness
 * multiplier and a turn penalty. The leaderboard groups runs by trimmed account id, sums only each
 * account's top-N effective runs, ranks the accounts and maps each one to a reward tier through
 * ResolveContributionTier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lordemex.SharedLogic.CoopRaidProcess;

public static class WorldBossContributionCalculator
{
    /// <summary>
    /// 原子性 CAS 减伤计算 - 防止并发战报超伤
    /// </summary>
    /// <param name="currentRemainingHp">当前剩余 HP（CAS 快照）</param>
    /// <param name="rawReportedDamage">原始上报伤害</param>
    /// <returns>CAS 减伤结果</returns>
    public static CasDamageDeductionResult ComputeCasDamageDeduction(long currentRemainingHp, long rawReportedDamage)
    {
        // 输入校验
        var safeRemaining = Math.Max(0L, currentRemainingHp);
        // A negative report counts as zero damage, so it can never raise the boss's HP.
        var safeRaw = Math.Max(0L, rawReportedDamage);

        // A negative snapshot also lands here. IsFinalBlow stays false, so a report that arrives
        // after the kill can never claim it.
        if (safeRemaining == 0L)
        {
            // 已击杀，无剩余伤害可扣除
            return new CasDamageDeductionResult(
                PreviousRemainingHp: 0L,
                RawReportedDamage: safeRaw,
                ActualDeductedDamage: 0L,
                NewRemainingHp: 0L,
                IsFinalBlow: false,
                WasAlreadyDead: true);
        }

        // Clamp 到剩余 HP（不能超伤）
        var deducted = Math.Min(safeRemaining, safeRaw);
        // Example: with 450000 remaining, a 500000 report deducts 450000 and leaves 0, which is a
        // final blow. A 100000 report deducts 100000 and leaves 350000.
        var updated = safeRemaining - deducted;

        // 判断是否击杀（最后一刀）
        var isKill = deducted > 0 && updated == 0;

        return new CasDamageDeductionResult(
            PreviousRemainingHp: safeRemaining,
            RawReportedDamage: safeRaw,
            ActualDeductedDamage: deducted,
            NewRemainingHp: updated,
            IsFinalBlow: isKill,
            WasAlreadyDead: false);
    }

    /// <summary>
    /// 原子性 CAS 更新 - 线程安全的伤害结算
    /// </summary>
    /// <param name="sharedRemainingHpLocation">共享 HP 存储位置（支持 long）</param>
    /// <param name="rawReportedDamage">原始上报伤害</param>
    /// <returns>CAS 减伤结果（包含事务层面的 Compare-And-Swap 语义）</returns>
    /// <remarks>
    /// 此方法使用 Compare-And-Swap 模式确保多线程安全：
    /// 1. 从共享存储读取当前值
    /// 2. 执行计算逻辑
    /// 3. 使用 CAS 写回（Interlocked.CompareExchange）
    /// 
    /// 示例用法：
    /// <code>
    /// long bossHp = 450000;
    /// var result = WorldBossContributionCalculator.TryAtomicCasDeduct(ref bossHp, 100000);
    /// </code>
    /// </remarks>
    public static CasDamageDeductionResult TryAtomicCasDeduct(ref long sharedRemainingHpLocation, long rawReportedDamage)
    {
        // Same raw-damage rule as ComputeCasDamageDeduction, applied once outside the loop because
        // the reported damage does not change between retries.
        var safeRaw = Math.Max(0L, rawReportedDamage);

        // CAS loop
        while (true)
        {
            // Read current snapshot
            var snapshot = Interlocked.Read(ref sharedRemainingHpLocation);

            // Zero or negative stored HP returns at once and leaves the shared location unwritten.
            if (snapshot <= 0)
            {
                // Already dead
                return new CasDamageDeductionResult(
                    PreviousRemainingHp: 0L,
                    RawReportedDamage: safeRaw,
                    ActualDeductedDamage: 0L,
                    NewRemainingHp: 0L,
                    IsFinalBlow: false,
                    WasAlreadyDead: true);
            }

            // Calculate deduction
            var deducted = Math.Min(snapshot, safeRaw);
            // Computed from this iteration's snapshot only. If the swap fails, both values are
            // recomputed against the fresh HP.
            var desired = snapshot - deducted;

            // CAS: try to swap if still equals snapshot
            var previous = Interlocked.CompareExchange(ref sharedRemainingHpLocation, desired, snapshot);

            // CompareExchange returns the value it found. A match means this write landed;
            // otherwise another writer changed HP between the read and the swap, and the loop
            // retries. This lets concurrent reports each deduct against the latest HP, and only
            // the report that takes HP to zero gets IsFinalBlow. A zero report swaps in the same
            // value and returns a zero deduction.
            if (previous == snapshot)
            {
                // Successfully claimed the damage
                return new CasDamageDeductionResult(
                    PreviousRemainingHp: snapshot,
                    RawReportedDamage: safeRaw,
                    ActualDeductedDamage: deducted,
                    NewRemainingHp: desired,
                    IsFinalBlow: deducted > 0 && desired == 0,
                    WasAlreadyDead: false);
            }

            // Another thread modified it, retry
        }
    }

    /// <summary>
    /// Brackets are checked in list order, and the first one whose inclusive MinLevel..MaxLevel
    /// range holds the level wins. Configured multipliers are clamped to 0.1..5.0.
    /// </summary>
    public static double ResolveLevelFairnessMultiplier(
        int teamAvgLevel,
        IReadOnlyList<WorldBossLevelBracketConfig>? brackets = null)
    {
        if (brackets is { Count: > 0 })
        {
            foreach (var bracket in brackets)
            {
                if (teamAvgLevel < bracket.MinLevel || teamAvgLevel > bracket.MaxLevel)
                {
                    continue;
                }

                return Math.Clamp(bracket.DamageFairnessMultiplier, 0.1d, 5.0d);
            }

            // Reached only when no bracket matched. A level below the smallest MinLevel takes that
            // bracket. A level above all brackets, or in a gap between them, takes the bracket
            // with the largest MinLevel.
            var ordered = brackets.OrderBy(b => b.MinLevel).ToList();
            if (teamAvgLevel < ordered[0].MinLevel)
            {
                return Math.Clamp(ordered[0].DamageFairnessMultiplier, 0.1d, 5.0d);
            }

            return Math.Clamp(ordered[^1].DamageFairnessMultiplier, 0.1d, 5.0d);
        }

        // Built-in table used when brackets is null or empty. For example, level 75 gets 1.25, and
        // levels 136 and above get 1.0.
        return teamAvgLevel switch
        {
            <= 69 => 1.45d,
            <= 89 => 1.25d,
            <= 109 => 1.1d,
            <= 135 => 1.05d,
            _ => 1.0d
        };
    }

    public static (long EffectiveDamage, double FairnessMultiplier, int TurnsElapsed) EvaluateSingleRunDamage(
        long rawDamage,
        int teamAvgLevel,
        int turnsElapsed,
        int maxTurnsPerRun = 12,
        IReadOnlyList<WorldBossLevelBracketConfig>? brackets = null)
    {
        // Caller-supplied caps outside 1..50 are pulled into that range before use.
        var cappedTurns = Math.Clamp(maxTurnsPerRun, 1, 50);
        // The clamped turn count is only reported back and does not affect the damage. Zero or
        // negative turns count as 1.
        var boundedTurns = Math.Clamp(turnsElapsed <= 0 ? 1 : turnsElapsed, 1, cappedTurns);
        var rawSafe = Math.Max(0L, rawDamage);
        var fairness = ResolveLevelFairnessMultiplier(teamAvgLevel, brackets);
        // Runs longer than the cap are scaled down in proportion. With a cap of 12 and 16 turns,
        // alpha is 0.75. A 200000 raw run at level 75 under the default table gives 200000 × 0.75
        // × 1.25 = 187500.
        var turnAlpha = turnsElapsed > cappedTurns && turnsElapsed > 0
            ? (double)cappedTurns / turnsElapsed
            : 1.0d;
        // Every factor is non-negative, so rounding away from zero only settles .5 cases upward.
        var effective = (long)Math.Round(rawSafe * turnAlpha * fairness, MidpointRounding.AwayFromZero);

        return (Math.Max(0L, effective), fairness, boundedTurns);
    }

    /// <summary>
    /// Ids of zero or below are skipped as empty slots. If either list is empty, the method returns
    /// true at once. When it returns false, duplicateRoleId holds the first offending candidate;
    /// otherwise it stays 0.
    /// </summary>
    public static bool ValidateDistinctRosterAcrossEchelons(
        IReadOnlyList<int> existingRoleIds,
        IReadOnlyList<int> candidateRoleIds,
        out int duplicateRoleId)
    {
        duplicateRoleId = 0;
        if (existingRoleIds.Count == 0 || candidateRoleIds.Count == 0)
        {
            return true;
        }

        var existing = new HashSet<int>(existingRoleIds.Where(id => id > 0));
        foreach (var candidate in candidateRoleIds)
        {
            if (candidate <= 0)
            {
                continue;
            }

            // Candidates are added to the same set, so this catches an id already in an existing
            // echelon as well as one repeated earlier in the candidate list.
            if (!existing.Add(candidate))
            {
                duplicateRoleId = candidate;
                return false;
            }
        }

        return true;
    }

    public static IReadOnlyList<WorldBossAccountContributionSummary> AggregateMultiEchelonLeaderboard(
        IEnumerable<WorldBossDamageRunInput> allRuns,
        WorldBossConfigSection config,
        string? finalBlowAccountId = null)
    {
        ArgumentNullException.ThrowIfNull(allRuns);
        ArgumentNullException.ThrowIfNull(config);

        // Config values are clamped: turns to 1..50, and counted runs per account to 1..10.
        var maxTurns = Math.Clamp(config.MaxTurnsPerRun, 1, 50);
        var topN = Math.Clamp(config.CountedRunsPerAccount, 1, 10);

        // Runs with a blank account id are dropped. Grouping uses the trimmed id with ordinal
        // comparison, so ids that differ only in case stay separate accounts.
        var grouped = allRuns
            .Where(r => !string.IsNullOrWhiteSpace(r.AccountId))
            .GroupBy(r => r.AccountId.Trim(), StringComparer.Ordinal);

        var provisional = new List<(string AccountId, long TotalEffective, long TotalRaw, int RunCount, int CountedCount, List<WorldBossEvaluatedRun> Runs)>();

        foreach (var group in grouped)
        {
            // Sorting by report time, then by RunId, fixes the order of each account's Runs list
            // in the output.
            var orderedRuns = group
                .OrderBy(r => r.ReportedAtUtc)
                .ThenBy(r => r.RunId, StringComparer.Ordinal)
                .ToList();

            var evaluated = orderedRuns
                .Select(r =>
                {
                    var (effective, fairness, turns) = EvaluateSingleRunDamage(
                        r.RawDamage,
                        r.TeamAvgLevel,
                        r.TurnsElapsed,
                        maxTurns,
                        config.LevelFairnessBrackets);

                    return (Run: r, Effective: effective, Fairness: fairness, Turns: turns);
                })
                .ToList();

            // Picks the top-N runs by effective damage. Ties go to the earlier report, then the
            // lower RunId in ordinal order.
            var topRunIds = evaluated
                .OrderByDescending(x => x.Effective)
                .ThenBy(x => x.Run.ReportedAtUtc)
                .ThenBy(x => x.Run.RunId, StringComparer.Ordinal)
                .Take(topN)
                .Select(x => x.Run.RunId)
                .ToHashSet(StringComparer.Ordinal);

            // Stored raw damage is clamped to zero, so TotalRaw never falls because of a negative
            // report.
            var runRecords = evaluated
                .Select(x => new WorldBossEvaluatedRun(
                    RunId: x.Run.RunId,
                    AccountId: group.Key,
                    TeamId: x.Run.TeamId,
                    EchelonIndex: x.Run.EchelonIndex,
                    TeamAvgLevel: x.Run.TeamAvgLevel,
                    RawDamage: Math.Max(0L, x.Run.RawDamage),
                    EffectiveDamage: x.Effective,
                    ClampedTurns: x.Turns,
                    FairnessMultiplier: x.Fairness,
                    CountedInTopN: topRunIds.Contains(x.Run.RunId),
                    RoleIdsUsed: x.Run.RoleIdsUsed ?? Array.Empty<int>()))
                .ToList();

            // Effective damage sums only the counted runs, while raw damage sums all of them. With
            // topN 3 and effective runs of 500, 400, 300 and 200, the total is 1200 and
            // CountedRuns is 3.
            var totalEffective = runRecords.Where(r => r.CountedInTopN).Sum(r => r.EffectiveDamage);
            var totalRaw = runRecords.Sum(r => r.RawDamage);
            var countedRuns = runRecords.Count(r => r.CountedInTopN);
            provisional.Add((group.Key, totalEffective, totalRaw, runRecords.Count, countedRuns, runRecords));
        }

        // Accounts are ordered by effective total, then raw total, then ordinal account id, so
        // every account gets a distinct rank.
        var ranked = provisional
            .OrderByDescending(x => x.TotalEffective)
            .ThenByDescending(x => x.TotalRaw)
            .ThenBy(x => x.AccountId, StringComparer.Ordinal)
            .ToList();

        var result = new List<WorldBossAccountContributionSummary>(ranked.Count);
        for (var i = 0; i < ranked.Count; i++)
        {
            var entry = ranked[i];
            var rank = i + 1;
            // The rank passed here is 1-based and feeds the rank limits on the Apex and Elite
            // tiers.
            var (tier, tierDisplay, rewardTableId, badge) = ResolveContributionTier(entry.TotalEffective, rank, config.ContributionTiers);
            // Matched against the trimmed final-blow id by exact ordinal comparison. An account
            // with no runs has no entry, so no entry carries the flag for it.
            var isFinalBlow = !string.IsNullOrWhiteSpace(finalBlowAccountId)
                && string.Equals(entry.AccountId, finalBlowAccountId.Trim(), StringComparison.Ordinal);

            result.Add(new WorldBossAccountContributionSummary(
                AccountId: entry.AccountId,
                Rank: rank,
                TotalEffectiveDamage: entry.TotalEffective,
                TotalRawDamage: entry.TotalRaw,
                TotalRuns: entry.RunCount,
                CountedRuns: entry.CountedCount,
                Tier: tier,
                TierDisplayName: tierDisplay,
                RewardTableId: rewardTableId,
                HonorBadge: badge,
                HasFinalBlow: isFinalBlow,
                Runs: entry.Runs));
        }

        return result;
    }

    /// <summary>
    /// Zero or negative damage always yields None. With configs, Apex and then Elite each need both
    /// the minimum damage and the rank limit. A configured Guaranteed tier is then returned
    /// regardless of damage or rank, and blank fields fall back to the built-in strings. TierId
    /// lookup ignores case and uses the first match.
    /// </summary>
    public static (WorldBossRewardTier Tier, string DisplayName, string RewardTableId, string Badge) ResolveContributionTier(
        long totalEffectiveDamage,
        int rank,
        IReadOnlyList<WorldBossContributionTierConfig>? tierConfigs)
    {
        if (totalEffectiveDamage <= 0L)
        {
            return (WorldBossRewardTier.None, "未达标", string.Empty, string.Empty);
        }

        if (tierConfigs is { Count: > 0 })
        {
            var apexCfg = tierConfigs.FirstOrDefault(t => string.Equals(t.TierId, "Apex", StringComparison.OrdinalIgnoreCase));
            if (apexCfg is not null && totalEffectiveDamage >= apexCfg.MinEffectiveDamage && rank <= apexCfg.MaxRankInclusive)
            {
                return (
                    WorldBossRewardTier.Apex,
                    string.IsNullOrWhiteSpace(apexCfg.DisplayName) ? "巅峰弑神档·三界魁首" : apexCfg.DisplayName,
                    string.IsNullOrWhiteSpace(apexCfg.RewardTableId) ? "rt_worldboss_tier3_apex" : apexCfg.RewardTableId,
                    string.IsNullOrWhiteSpace(apexCfg.HonorBadge) ? "弑神至尊" : apexCfg.HonorBadge);
            }

            var eliteCfg = tierConfigs.FirstOrDefault(t => string.Equals(t.TierId, "Elite", StringComparison.OrdinalIgnoreCase));
            if (eliteCfg is not null && totalEffectiveDamage >= eliteCfg.MinEffectiveDamage && rank <= eliteCfg.MaxRankInclusive)
            {
                return (
                    WorldBossRewardTier.Elite,
                    string.IsNullOrWhiteSpace(eliteCfg.DisplayName) ? "精锐先锋档·斩魔中坚" : eliteCfg.DisplayName,
                    string.IsNullOrWhiteSpace(eliteCfg.RewardTableId) ? "rt_worldboss_tier2_elite" : eliteCfg.RewardTableId,
                    string.IsNullOrWhiteSpace(eliteCfg.HonorBadge) ? "破魔先锋" : eliteCfg.HonorBadge);
            }

            var guaranteedCfg = tierConfigs.FirstOrDefault(t => string.Equals(t.TierId, "Guaranteed", StringComparison.OrdinalIgnoreCase));
            if (guaranteedCfg is not null)
            {
                return (
                    WorldBossRewardTier.Guaranteed,
                    string.IsNullOrWhiteSpace(guaranteedCfg.DisplayName) ? "保底参与档·共御魔劫" : guaranteedCfg.DisplayName,
                    string.IsNullOrWhiteSpace(guaranteedCfg.RewardTableId) ? "rt_worldboss_tier1_guaranteed" : guaranteedCfg.RewardTableId,
                    string.IsNullOrWhiteSpace(guaranteedCfg.HonorBadge) ? "讨魔义士" : guaranteedCfg.HonorBadge);
            }
        }

        // Built-in thresholds, reached when no configs are given, or when none of Apex, Elite or
        // Guaranteed matched. For example, 500000 at rank 11 misses Apex on rank and lands in
        // Elite.
        if (totalEffectiveDamage >= 450_000L && rank <= 10)
        {
            return (
                WorldBossRewardTier.Apex,
                "巅峰弑神档·三界魁首",
                "rt_worldboss_tier3_apex",
                "弑神至尊");
        }

        if (totalEffectiveDamage >= 180_000L && rank <= 50)
        {
            return (
                WorldBossRewardTier.Elite,
                "精锐先锋档·斩魔中坚",
                "rt_worldboss_tier2_elite",
                "破魔先锋");
        }

        // Any positive contribution that misses both thresholds still gets the participation tier.
        return (
            WorldBossRewardTier.Guaranteed,
            "保底参与档·共御魔劫",
            "rt_worldboss_tier1_guaranteed",
            "讨魔义士");
    }
}
