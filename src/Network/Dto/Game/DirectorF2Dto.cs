/*
 * Director F2 narrative contracts: a jump request to a scene key, with an optional entry id, and a
 * toggle request and response for the pass-ticket gate bypass and the B17 forced wild narrative
 * settings. The response gives those settings as plain bools, a nullable encounter id and a
 * message string.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class DirectorF2NarrativeJumpRequestDto
    {
        [JsonPropertyName("entry_id")]
        public string? EntryId { get; set; }

        [JsonPropertyName("scene_key")]
        public string SceneKey { get; set; } = string.Empty;

        /// <summary>
        /// Both flags default to true, so a request that omits them starts the flow and grants
        /// prerequisite flags.
        /// </summary>
        [JsonPropertyName("auto_start_flow")]
        public bool AutoStartFlow { get; set; } = true;

        [JsonPropertyName("grant_prerequisite_flags")]
        public bool GrantPrerequisiteFlags { get; set; } = true;
    }

    public sealed class DirectorF2NarrativeToggleRequestDto
    {
        /// <summary>
        /// Nullable so each setting can be left out of a request and told apart from false; the
        /// response uses non-nullable bools.
        /// </summary>
        [JsonPropertyName("bypass_pass_ticket_gate")]
        public bool? BypassPassTicketGate { get; set; }

        [JsonPropertyName("b17_force_next_wild_narrative")]
        public bool? B17ForceNextWildNarrative { get; set; }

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
        /// Starts empty rather than null.
        /// </summary>
        [JsonPropertyName("message_zh")]
        public string MessageZh { get; set; } = string.Empty;
    }
}
