using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
/// Server-authoritative NPC marker for quest givers and turn-in NPCs.
/// </summary>
[System.Serializable]
public class NpcQuestMarkerDto
{
    /// <summary>Numeric scene identifier (resolved from scene key on the server).</summary>
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    /// <summary>Numeric NPC identifier (resolved from NPC key on the server).</summary>
    [JsonPropertyName("npc_id")]
    public int NpcId { get; set; }

    /// <summary>Marker tier: Available (gold) or TurnInReady (silver).</summary>
    [JsonPropertyName("tier")]
    public NpcQuestMarkerTier Tier { get; set; }

    /// <summary>The quest key associated with this marker.</summary>
    [JsonPropertyName("quest_key")]
    public string? QuestKey { get; set; }

    /// <summary>Human-readable NPC key for debugging.</summary>
    [JsonPropertyName("npc_key")]
    public string NpcKey { get; set; } = string.Empty;
}
