/*
 * Carries quest data to sync as two separate lists, one under quests and one under
 * completed_quests; both start empty rather than null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
///     可同步的任务数据
/// </summary>
[Serializable]
public class QuestSyncDto
{
    [JsonPropertyName("quests")]
    public List<QuestViewDto> Quests { get; set; } = new List<QuestViewDto>();

    [JsonPropertyName("completed_quests")]
    public List<QuestViewDto> CompletedQuests { get; set; } = new List<QuestViewDto>();
}
