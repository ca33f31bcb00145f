using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Quest;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// Starts at 1, so a default value of 0 is not a valid category.
/// </summary>
public enum QuestCategory
{
    Main = 1,
    Side = 2,
    Adventure = 3,
    Daily = 4,
    Weekly = 5,
    Dungeon = 6
}

/// <summary>
/// Zero is NotStarted, so an uninitialized status reads as not started.
/// </summary>
public enum QuestStatus
{
    NotStarted = 0,
    InProgress = 1,
    Completed = 2,
    Failed = 3
}

/// <summary>
/// 任务派发轨道：普通 / 日常站环 / 玩法控制 / 叙事推进。
/// </summary>
public enum QuestTrackKind
{
    Standard = 0,
    LoopChain = 1,
    Gameplay = 2,
    NarrativeContent = 3
}

/// <summary>
/// Only Ok means success; every other value is a reason for rejection.
/// </summary>
public enum QuestOpResult
{
    Ok = 0,
    UnknownQuest = 1,
    NotAvailable = 2,
    AlreadyAccepted = 3,
    NotInProgress = 4,
    ObjectivesIncomplete = 5,
    AlreadyCompleted = 6,
    InvalidStage = 7
}

/// <summary>统一任务访问/状态查询契约（由各任务系统在启动时登记）。</summary>
public interface IQuestState
{
    /// <summary>
    /// Keyed by int quest id, unlike the lifecycle contract, which uses string quest keys.
    /// </summary>
    QuestStatus GetStatus(int questId);
    int GetStep(int questId);
    int GetObjectiveCurrent(int questId, string objId);
    bool HasDynamicTargets(int questId, int? stageId = null);
}

/// <summary>
/// 将任务系统聚合结果推送给客户端缓存（登录全量 + 增量变更）。
/// 实现方通常组合各 Provider 的 <see cref="IQuestTrackerProvider"/> 输出最终 <see cref="QuestSyncDto"/>。
/// </summary>
public interface IQuestSyncDispatcher
{
    /// <summary>登录鉴权成功后的全量快照（含 hidden/available/inProgress/completed 分桶）。</summary>
    ValueTask<QuestSyncDto> BuildFullSnapshotAsync(long accountId,
        string sessionId = null,
        CancellationToken ct = default);

    /// <summary>主动推送全量/增量（WS 下行）。</summary>
    ValueTask PushToAccountAsync(long accountId, CancellationToken ct = default);
    /// <summary>
    /// Targets a single session, while PushToAccountAsync targets the whole account.
    /// </summary>
    ValueTask PushToSessionAsync(string sessionId, long accountId, CancellationToken ct = default);
}

/// <summary>
/// 任务系统统一接口：将 Main / Side / LoopChain 三大轨道的快照暴露为同一种形状，
/// 由 <see cref="IQuestSyncDispatcher"/> 负责聚合与下行。
/// </summary>
public interface IQuestTrackerProvider
{
    /// <summary>与 DTO questKind / 轨道语义对齐（如 main / side / loop）。</summary>
    string ProviderKey { get; }

    /// <summary>
    /// A null sessionId builds the snapshot for the account alone.
    /// </summary>
    ValueTask<QuestProviderSnapshot> BuildSnapshotAsync(long accountId,
        string sessionId = null,
        CancellationToken ct = default);

    /// <summary>
    /// Takes both questKey and questId, so callers must pass a matching pair.
    /// </summary>
    ValueTask<QuestProviderCancelResult> TryCancelAsync(long accountId,
        string questKey,
        int questId,
        CancellationToken ct = default);
}
