/*
 * Market wire payloads: listing a pet for a price in a coin type, retrieving a listing by id, a
 * closed request with no fields and its reply, and a push naming one category number;
 * JsonPropertyName fixes each snake_case key.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{

    public class MarketListPetRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("coin")]
        public int Coin { get; set; }

        [JsonPropertyName("price")]
        public long Price { get; set; }
    }

    public class MarketRetrieveRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("listing_id")]
        public long ListingId { get; set; }
    }

    public class MarketClosedRequestDto
    {
    }

    public class MarketClosedResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; } = true;
    }

    // MARKET_UPDATE 推送：某个分类的列表内容变了
    public class MarketUpdatePushDto
    {
        [JsonPropertyName("category")]
        public int Category { get; set; }
    }
}
