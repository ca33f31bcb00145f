using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>任务数据传输对象（服务器 → 客户端）</summary>
[Serializable]
public class QuestSyncDto
{
    /// <summary>进行中的任务列表</summary>
    [JsonPropertyName("quests")]
    public List<QuestViewDto> Quests { get; set; } = new();

    /// <summary>已完成的任务列表</summary>
    [JsonPropertyName("completed_quests")]
    public List<QuestViewDto> CompletedQuests { get; set; } = new();
}
