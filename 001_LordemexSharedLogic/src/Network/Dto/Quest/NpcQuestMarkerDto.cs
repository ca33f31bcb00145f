/*
 * Holds one NPC's quest marker within a scene, serialized to JSON under the snake_case names given
 * by each attribute.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

[Serializable]
public class NpcQuestMarkerDto
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("npc_id")]
    public int NpcId { get; set; }

    [JsonPropertyName("npc_key")]
    public string NpcKey { get; set; } = string.Empty;

    [JsonPropertyName("tier")]
    public NpcQuestMarkerTier Tier { get; set; }

    /// <summary>
    /// Nullable, unlike NpcKey, which defaults to empty.
    /// </summary>
    [JsonPropertyName("quest_key")]
    public string? QuestKey { get; set; }
}
