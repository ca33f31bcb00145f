using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Filter for one market page. Zero-valued min/max bounds are sent as-is; how the server reads
    /// a zero bound is not shown here.
    /// </summary>
    public class MarketBrowseRequestDto
    {
        [JsonPropertyName("category")]
        public int Category { get; set; }

        [JsonPropertyName("page")]
        public int Page { get; set; }

        [JsonPropertyName("name_like")]
        public string NameLike { get; set; }

        [JsonPropertyName("level_min")]
        public int LevelMin { get; set; }

        [JsonPropertyName("level_max")]
        public int LevelMax { get; set; }

        [JsonPropertyName("price_min")]
        public long PriceMin { get; set; }

        [JsonPropertyName("price_max")]
        public long PriceMax { get; set; }

        [JsonPropertyName("slots_min")]
        public int SlotsMin { get; set; }

        [JsonPropertyName("slots_max")]
        public int SlotsMax { get; set; }

        [JsonPropertyName("skillnum_min")]
        public int SkillNumMin { get; set; }

        [JsonPropertyName("skillnum_max")]
        public int SkillNumMax { get; set; }

        /// <summary>
        /// ItemKind and CoinFilter default to -1 rather than 0, so a request that never sets them
        /// differs on the wire from one asking for kind or coin 0.
        /// </summary>
        [JsonPropertyName("item_kind")]
        public int ItemKind { get; set; } = -1;

        [JsonPropertyName("coin_filter")]
        public int CoinFilter { get; set; } = -1;
    }

    /// <summary>
    /// Puts a character's pet up for sale at Price in the currency picked by Coin.
    /// </summary>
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

    /// <summary>
    /// Takes back a listing by id for the given character.
    /// </summary>
    public class MarketRetrieveRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("listing_id")]
        public long ListingId { get; set; }
    }

    /// <summary>
    /// Empty on purpose: the message type alone carries the request.
    /// </summary>
    public class MarketClosedRequestDto
    {
    }

    public class MarketClosedResponseDto
    {
        /// <summary>
        /// Defaults to true, so a response built without touching this field reports success.
        /// </summary>
        [JsonPropertyName("success")]
        public bool Success { get; set; } = true;
    }

    // MARKET_UPDATE 推送：某个分类的列表内容变了
    public class MarketUpdatePushDto
    {
        /// <summary>
        /// Only the category is sent, so the client must fetch that category again to see what
        /// changed.
        /// </summary>
        [JsonPropertyName("category")]
        public int Category { get; set; }
    }
}
