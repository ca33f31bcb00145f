using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
/// Client request for NPC marker synchronization when a scene is entered or player progress changes.
/// </summary>
[System.Serializable]
public class NpcQuestMarkersQueryRequestDto
{
    /// <summary>Numeric identifier for the current scene (resolved from scene key on the client).</summary>
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }
}
