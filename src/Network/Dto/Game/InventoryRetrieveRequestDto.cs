/*
 * Request carrying one 64-bit overflow_id, which reads 0 when omitted.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public class InventoryRetrieveRequestDto
{
    [JsonPropertyName("overflow_id")]
    public long OverflowId { get; set; }
}
