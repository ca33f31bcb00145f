/*
 * Offers a choice of rewards for one quest, which is identified both by numeric id and by string
 * key, along with its display name.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

[Serializable]
public class QuestRewardChoicePromptDto
{
    [JsonPropertyName("quest_id")]
    public int QuestId { get; set; }

    [JsonPropertyName("quest_key")]
    public string QuestKey { get; set; } = string.Empty;

    [JsonPropertyName("quest_name")]
    public string QuestName { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    [JsonPropertyName("choices")]
    public List<QuestRewardChoiceOptionDto> Choices { get; set; } = new();
}
