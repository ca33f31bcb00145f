/*
 * Three nested view types carry a quest: QuestViewDto holds stages, each stage holds objectives,
 * and each objective holds a done flag and progress counts. The lists start empty, so an omitted
 * field leaves an empty list rather than null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
/// 任务查看态（服务器 → 客户端），QuestSyncDto 的列表项；追踪区 BBCode 由 QuestTrackerTextFormatter 构建。
/// </summary>
[Serializable]
public class QuestViewDto
{
    /// <summary>追踪提示；为空时追踪区使用 Desc。</summary>
    [JsonPropertyName("tracker_prompt")]
    public string? TrackerPrompt { get; set; }

    [JsonPropertyName("desc")]
    public string? Desc { get; set; }

    [JsonPropertyName("stages")]
    public List<QuestStageViewDto> Stages { get; set; } = new List<QuestStageViewDto>();
}

[Serializable]
public class QuestStageViewDto
{
    /// <summary>只有当前阶段的目标进入追踪区。</summary>
    [JsonPropertyName("is_current")]
    public bool IsCurrent { get; set; }

    [JsonPropertyName("objectives")]
    public List<QuestObjectiveViewDto> Objectives { get; set; } = new List<QuestObjectiveViewDto>();
}

[Serializable]
public class QuestObjectiveViewDto
{
    /// <summary>目标文案；为空时追踪区使用 Type。</summary>
    [JsonPropertyName("desc")]
    public string? Desc { get; set; }

    [JsonPropertyName("type")]
    public string? Type { get; set; }

    [JsonPropertyName("done")]
    public bool Done { get; set; }

    /// <summary>
    /// Progress counts, for example Current 3 of Required 5; nothing in this type ties them to
    /// Done.
    /// </summary>
    [JsonPropertyName("required")]
    public int Required { get; set; }

    [JsonPropertyName("current")]
    public int Current { get; set; }
}
