/*
 * Sends the active party as an ordered array of character ids with a member count; the array
 * defaults to empty, not null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

/// <summary>Server-authoritative active party roster.</summary>
public sealed class PartyRosterSyncDto
{
    [JsonPropertyName("active_member_count")]
    public int ActiveMemberCount { get; set; }

    [JsonPropertyName("ordered_character_ids")]
    public long[] OrderedCharacterIds { get; set; } = System.Array.Empty<long>();
}
