/*
 * Carries one character id, serialized under the explicit name character_id.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class GetPerformEffectCatalogRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}
