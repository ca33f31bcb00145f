/*
 * Sends the party as one ordered array of character ids, plus the count of active members.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

public sealed class PartyRosterSyncDto
{
    [JsonPropertyName("ordered_character_ids")]
    public long[] OrderedCharacterIds { get; set; } = Array.Empty<long>();

    [JsonPropertyName("active_member_count")]
    public int ActiveMemberCount { get; set; }
}
