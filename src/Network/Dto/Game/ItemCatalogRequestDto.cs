/*
 * Request body with a single nullable string field, serialized as client_hash.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class ItemCatalogRequestDto
{
    [JsonPropertyName("client_hash")]
    public string? ClientHash { get; set; }
}
