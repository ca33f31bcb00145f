/*
 * Move or swap request: a source page and slot and a destination page and slot, all ints under
 * snake_case names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>移动/交换道具</summary>
public sealed class MoveItemRequestDto
{
    [JsonPropertyName("from_page")]
    public int FromPage { get; set; }

    [JsonPropertyName("from_slot")]
    public int FromSlot { get; set; }

    [JsonPropertyName("to_page")]
    public int ToPage { get; set; }

    [JsonPropertyName("to_slot")]
    public int ToSlot { get; set; }
}
