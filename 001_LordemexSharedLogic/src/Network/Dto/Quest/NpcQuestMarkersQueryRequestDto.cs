/*
 * Asks for the NPC quest markers of one scene, named by its id.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

[Serializable]
public class NpcQuestMarkersQueryRequestDto
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }
}
