/*
 * Identify request that addresses one bag item by page and slot index.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>代保管物鉴定</summary>
public sealed class IdentifyItemRequestDto
{
    [JsonPropertyName("page_index")]
    public int PageIndex { get; set; }

    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }
}
