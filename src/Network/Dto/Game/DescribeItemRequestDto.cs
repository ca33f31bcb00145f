/*
 * Request that names one item by its integer id.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class DescribeItemRequestDto
{
    [JsonPropertyName("item_id")]
    public int ItemId { get; set; }
}
