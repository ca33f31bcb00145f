/*
 * Describes a push naming a source map, a target map and a gate, with the gate's NPC name and
 * model, dialogue lines and an unlock hint. Every field has an explicit snake_case JSON name, and
 * each string defaults to empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class PassTicketGateBlockedPushDto
{
    [JsonPropertyName("from_map_id")]
    public int FromMapId { get; set; }

    [JsonPropertyName("target_map_id")]
    public int TargetMapId { get; set; }

    [JsonPropertyName("gate_id")]
    public string GateId { get; set; } = string.Empty;

    [JsonPropertyName("gate_name")]
    public string GateName { get; set; } = string.Empty;

    [JsonPropertyName("npc_name")]
    public string NpcName { get; set; } = string.Empty;

    [JsonPropertyName("npc_model")]
    public string NpcModel { get; set; } = string.Empty;

    /// <summary>
    /// Initialized empty so Lines is non-null when the payload omits it.
    /// </summary>
    [JsonPropertyName("lines")]
    public List<string> Lines { get; set; } = new();

    [JsonPropertyName("unlock_hint")]
    public string UnlockHint { get; set; } = string.Empty;
}
