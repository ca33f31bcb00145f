/*
 * Request carrying an optional client_hash string, nullable so a request can omit it.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class EffectVisualCatalogRequestDto
    {
        [JsonPropertyName("client_hash")]
        public string? ClientHash { get; set; }
    }
}
