/*
 * Groups the markers of one scene under its id; Markers starts as an empty list rather than null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

[Serializable]
public class NpcQuestMarkersSyncDto
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("markers")]
    public List<NpcQuestMarkerDto> Markers { get; set; } = new();
}
