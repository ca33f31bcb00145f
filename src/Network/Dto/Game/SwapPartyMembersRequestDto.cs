/*
 * Asks to swap two party members, who are named by the character ids A and B.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public class SwapPartyMembersRequestDto
{
    [JsonPropertyName("character_id_a")] public long CharacterIdA { get; set; }
    [JsonPropertyName("character_id_b")] public long CharacterIdB { get; set; }
}
