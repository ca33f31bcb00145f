using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Quest;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 遥测事件快照右值结构。
/// </summary>
/// <param name="EventName">事件名。</param>
/// <param name="AccountId">账号 ID。</param>
/// <param name="QuestKey">任务键/Flow 实例 ID。</param>
/// <param name="TrackKind">任务分类。</param>
/// <param name="Category">事件分类。</param>
/// <param name="DetailTag">附加细节标签。</param>
/// <param name="TimestampUnixSec">UNIX 秒级时间戳。</param>
/// <param name="QuestId">任务逻辑 ID。</param>
/// <param name="StageId">环节 ID。</param>
/// <param name="FlowId">Flow 种类 ID。</param>
/// <param name="StageDurationSec">当前环节耗时（秒）。</param>
/// <param name="TotalDurationSec">整条任务链总耗时（秒）。</param>
/// <param name="ChoiceTag">玩家选分支标签。</param>
/// <param name="FellBackToMail">是否降级为邮件送达。</param>
/// <param name="MetadataJson">序列化后的自定义元数据 JSON。</param>
public sealed record QuestTelemetryRecord(
    string EventName,
    long AccountId,
    string QuestKey,
    QuestTrackKind TrackKind,
    string Category,
    string? DetailTag = null,
    long TimestampUnixSec = 0L,
    int QuestId = 0,
    int StageId = 0,
    string? FlowId = null,
    int? StageDurationSec = null,
    int? TotalDurationSec = null,
    string? ChoiceTag = null,
    bool FellBackToMail = false,
    string? MetadataJson = null);

/// <summary>
/// Provider 快照右值结构。
/// </summary>
/// <param name="ActiveQuests">活跃任务缓存快照。</param>
/// <param name="CompletedQuests">已完成任务缓存快照。</param>
public sealed record QuestProviderSnapshot(
    IReadOnlyList<QuestViewDto> ActiveQuests,
    IReadOnlyList<QuestViewDto> CompletedQuests);

/// <summary>
/// Provider 取消结果结构。
/// Handled=true 但 Success=false 表示该 Provider 认领并处理了取消，但操作失败（如协议未注入、账号离线等）。
/// 调用方不应再让其他 Provider 处理，也不应 fallback 到普通任务。
/// </summary>
/// <param name="Handled">是否被当前 Provider 认领。</param>
/// <param name="Success">是否成功取消。</param>
/// <param name="ErrorMessage">失败原因描述。</param>
public sealed record QuestProviderCancelResult(
    bool Handled,
    bool Success,
    string? ErrorMessage = null);

/// <summary>
/// 累层轮环类任务链配置数据结构定义。
/// </summary>
public sealed class LoopChainDefinition
{
    /// <summary>
    /// 任务链唯一 ID。
    /// </summary>
    [JsonPropertyName("chain_id")]
    public string ChainId { get; set; } = string.Empty;

    /// <summary>
    /// 任务链显示标题。
    /// </summary>
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// 单轮最大环数。
    /// </summary>
    [JsonPropertyName("max_ring_per_round")]
    public int MaxRingPerRound { get; set; } = 10;

    /// <summary>
    /// 单周期最大轮次。
    /// </summary>
    [JsonPropertyName("max_rounds_per_cycle")]
    public int MaxRoundsPerCycle { get; set; } = 2;

    /// <summary>
    /// 锁定粒度（日/周）。
    /// </summary>
    [JsonPropertyName("lock_granularity")]
    public CycleGranularity LockGranularity { get; set; } = CycleGranularity.Daily;

    /// <summary>
    /// 基础经验值。
    /// </summary>
    [JsonPropertyName("base_exp")]
    public int BaseExp { get; set; } = 1000;

    /// <summary>
    /// 基础金钱值。
    /// </summary>
    [JsonPropertyName("base_money")]
    public int BaseMoney { get; set; } = 500;

    /// <summary>
    /// 每环奖励倍率增量（如 0.15 表示倍率增加 15%）。
    /// </summary>
    [JsonPropertyName("ring_multiplier_step")]
    public double RingMultiplierStep { get; set; } = 0.15;

    /// <summary>
    /// 绕城子目标模板页池（存储剔除闭环拼接后的子目标数据）。
    /// </summary>
    [JsonPropertyName("ring_templates")]
    public List<LoopRingObjectiveTemplate> RingTemplates { get; set; } = new();
}

/// <summary>
/// 累层轮环环的单个子目标模板。
/// </summary>
public sealed class LoopRingObjectiveTemplate
{
    /// <summary>
    /// 目标类型：kill/collect/deliver。
    /// </summary>
    [JsonPropertyName("objective_type")]
    public string ObjectiveType { get; set; } = "kill";

    /// <summary>
    /// 目标角色或物品名称。
    /// </summary>
    [JsonPropertyName("target_id")]
    public string TargetId { get; set; } = string.Empty;

    /// <summary>
    /// 显示用名称。
    /// </summary>
    [JsonPropertyName("target_name")]
    public string TargetName { get; set; } = string.Empty;

    /// <summary>
    /// 所在地图 ID。
    /// </summary>
    [JsonPropertyName("map_id")]
    public int MapId { get; set; } = 1001;

    /// <summary>
    /// 所在地图显示名称。
    /// </summary>
    [JsonPropertyName("map_name")]
    public string MapName { get; set; } = "长安城";

    /// <summary>
    /// 目标所在横向地图坐标。
    /// </summary>
    [JsonPropertyName("x")]
    public int X { get; set; } = 100;

    /// <summary>
    /// 目标所在纵向地图坐标。
    /// </summary>
    [JsonPropertyName("y")]
    public int Y { get; set; } = 100;

    /// <summary>
    /// 目标所需击破或上缴数量。
    /// </summary>
    [JsonPropertyName("required_count")]
    public int RequiredCount { get; set; } = 1;

    /// <summary>
    /// 追踪器渲染模板。
    /// </summary>
    [JsonPropertyName("tracker_template")]
    public string TrackerTemplate { get; set; } = "前往{pos:{map_id},{x},{y}|{map}}击败{npc:{target_id}|{target}}（第{ring}/{max_ring}环）";
}
