/*
 * Adapter contract for each quest track. TrackKind names the track, lifecycle metadata is read per
 * account, cancellation is tried by quest key, and telemetry records are built from event fields.
 */
namespace Lordemex.SharedLogic.QuestProcess
{
    /// <summary>
    /// 任务系统生命周期适配器统一契约：
    /// 适用于 Main / Side / LoopChain 三类任务的生命周期行为抽象。
    /// </summary>
    public interface IQuestLifecycleContract
    {
        QuestTrackKind TrackKind { get; }

        ValueTask<IReadOnlyList<QuestLifecycleMetadata>> GetLifecycleMetadataAsync(
            long accountId,
            CancellationToken ct = default);

        /// <summary>
        /// The outcome comes back as a result value rather than a bool or exception, and reason is
        /// optional.
        /// </summary>
        ValueTask<QuestAtomicCancelResult> TryAtomicCancelAsync(
            long accountId,
            string questKey,
            string reason = null,
            CancellationToken ct = default);

        /// <summary>
        /// This member is synchronous, unlike the others. Leaving timestampUnixSec null leaves the
        /// time choice to the implementation.
        /// </summary>
        QuestTelemetryRecord BuildTelemetryRecord(
            string eventName,
            long accountId,
            string questKey,
            string category,
            string detailTag = null,
            long? timestampUnixSec = null);
    }
}
