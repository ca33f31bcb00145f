/*
 * Names the quest telemetry event types as lowercase string constants and declares the sink that
 * receives telemetry records. TryEnqueue reports acceptance as a bool instead of throwing, and the
 * sink exposes running counts of dropped and flushed records for monitoring.
 */
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.QuestProcess;

namespace Lordemex.SharedLogic.Interoperability
{
    public static class QuestTelemetryEventTypes
    {
        /// <summary>
        /// The types cover a quest from acceptance through completion, abandonment, failure or
        /// expiry, plus flow choices and reward grants.
        /// </summary>
        public const string QuestAccepted = "quest_accepted";
        public const string StageAdvanced = "stage_advanced";
        public const string ObjectiveUpdated = "objective_updated";
        public const string QuestReady = "quest_ready";
        public const string QuestCompleted = "quest_completed";
        public const string QuestAbandoned = "quest_abandoned";
        public const string QuestFailed = "quest_failed";
        public const string QuestExpired = "quest_expired";
        public const string FlowChoiceSelected = "flow_choice_selected";
        public const string RewardGranted = "reward_granted";
    }

    /// <summary> 任务遥测记录服务端Sink。 </summary>
    public interface IQuestTelemetrySink
    {
        /// <summary> 成功入队为 true，否则为 false。 </summary>
        bool TryEnqueue(QuestTelemetryRecord record);

        /// <summary> 丢弃数计数（用于 Ops 监控健康度）。 </summary>
        long DroppedCount { get; }

        /// <summary> 已刷出成功数计数。 </summary>
        long FlushedCount { get; }
    }
}
