/*
 * Carries a request to open a dialogue, serialized to JSON with snake_case keys: a scene id, an
 * NPC id and an optional instance number.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Dialogue;

[Serializable]
public class DialogueOpenRequestDto
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("npc_id")]
    public int NpcId { get; set; }

    [JsonPropertyName("instance")]
    public long? Instance { get; set; }
}
