using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
/// Full scene-scoped NPC marker synchronization for a player.
/// </summary>
[System.Serializable]
public class NpcQuestMarkersSyncDto
{
    /// <summary>Numeric identifier for the scene these markers apply to.</summary>
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    /// <summary>Current NPC markers for this scene.</summary>
    [JsonPropertyName("markers")]
    public List<NpcQuestMarkerDto> Markers { get; set; } = new();
}
