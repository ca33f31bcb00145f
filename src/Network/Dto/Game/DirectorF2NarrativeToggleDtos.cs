/*
 * Request and response for the director narrative switches. Request fields are nullable, so a
 * request can leave a switch out, which is distinct from false; the response reports every switch
 * as a concrete value plus a message.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 导演专场 F2 / GM5 — 通行令 / 野外战演开关 RPC 载体。
/// </summary>
public sealed class DirectorF2NarrativeToggleRequestDto
{
    [JsonPropertyName("bypass_pass_ticket_gate")]
    public bool? BypassPassTicketGate { get; set; }

    [JsonPropertyName("b17_force_next_wild_narrative")]
    public bool? B17ForceNextWildNarrative { get; set; }

    /// <summary>
    /// 下一次野外挑战指定战演 encounter。
    /// </summary>
    [JsonPropertyName("b17_forced_encounter_id")]
    public string? B17ForcedEncounterId { get; set; }
}

public sealed class DirectorF2NarrativeToggleResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("bypass_pass_ticket_gate")]
    public bool BypassPassTicketGate { get; set; }

    [JsonPropertyName("b17_force_next_wild_narrative")]
    public bool B17ForceNextWildNarrative { get; set; }

    [JsonPropertyName("b17_forced_encounter_id")]
    public string? B17ForcedEncounterId { get; set; }

    /// <summary>
    /// Defaults to an empty string, so the message is never null after deserialization.
    /// </summary>
    [JsonPropertyName("message_zh")]
    public string MessageZh { get; set; } = string.Empty;
}
