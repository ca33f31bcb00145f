/*
 * Defines the per-account player statistics contract: metrics named by a string key are counted in
 * four buckets, daily, weekly, per reincarnation and lifetime. Writes add a delta, which defaults
 * to 1, either one metric at a time or as a batch dictionary. Reads return one bucket or a
 * four-bucket snapshot. Each call also takes an optional time and an optional reincarnation
 * sequence override. Subscribers receive change signals through an async handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.QuestProcess;

namespace Lordemex.SharedLogic.Interoperability
{
    /// <summary> 统计分桶类型。 </summary>
    public enum StatBucketType
    {
        Daily = 1,
        Weekly = 2,
        PerReincarnation = 3,
        Lifetime = 4
    }

    /// <summary> 玩家统计服务（按分桶累计指标）。 </summary>
    public interface IPlayerStatsService
    {
        Task<PlayerStatFourBucketSnapshot> IncrementMetricAsync(long accountId, string metricKey, long delta = 1L, DateTimeOffset? occurredAtUtc = null, int? reincarnationSeqOverride = null, CancellationToken ct = default);
        Task IncrementMetricsBatchAsync(long accountId, IReadOnlyDictionary<string, long> metricDeltas, DateTimeOffset? occurredAtUtc = null, int? reincarnationSeqOverride = null, CancellationToken ct = default);
        Task<long> GetMetricAsync(long accountId, string metricKey, StatBucketType bucketType, DateTimeOffset? atUtc = null, int? reincarnationSeqOverride = null, CancellationToken ct = default);
        Task<PlayerStatFourBucketSnapshot> GetMetricSnapshotAsync(long accountId, string metricKey, DateTimeOffset? atUtc = null, int? reincarnationSeqOverride = null, CancellationToken ct = default);
        IDisposable SubscribeStatChanged(Func<PlayerStatChangedSignal, CancellationToken, ValueTask> handler);
    }
}
