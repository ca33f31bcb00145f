/*
 * Carries one quest's selectable reward options, naming the quest by numeric id, key and display
 * name; the choice list starts empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

[System.Serializable]
public class QuestRewardChoicePromptDto
{
    [JsonPropertyName("quest_id")]
    public int QuestId { get; set; }

    [JsonPropertyName("quest_key")]
    public string QuestKey { get; set; } = string.Empty;

    [JsonPropertyName("quest_name")]
    public string QuestName { get; set; } = string.Empty;

    [JsonPropertyName("choices")]
    public List<QuestRewardChoiceOptionDto> Choices { get; set; } = new();
}
