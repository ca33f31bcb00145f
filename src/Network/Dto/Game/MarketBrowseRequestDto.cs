/*
 * Holds the filters of a market browse request: a category and a page, a name fragment, and
 * minimum and maximum bounds for level, price, slot count and skill count. ItemKind and CoinFilter
 * default to -1, and every other number defaults to 0.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public class MarketBrowseRequestDto
    {
        [JsonPropertyName("category")]
        public int Category { get; set; }

        [JsonPropertyName("page")]
        public int Page { get; set; }

        /// <summary>
        /// Has no initializer, so it is null unless set, and it is then written as null because no
        /// ignore condition applies.
        /// </summary>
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

        [JsonPropertyName("item_kind")]
        public int ItemKind { get; set; } = -1;

        [JsonPropertyName("coin_filter")]
        public int CoinFilter { get; set; } = -1;
    }
}
