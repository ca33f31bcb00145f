/*
 * Request body sending the client's catalog hash under client_hash.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class JingmaiCatalogRequestDto
    {
        [JsonPropertyName("client_hash")]
        public string ClientHash { get; set; }
    }
}
