/*
 * Request body naming one item by id, serialized under the snake_case key item_id.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class DescribeItemRequestDto
    {
        [JsonPropertyName("item_id")]
        public int ItemId { get; set; }
    }
}
