/*
 * Equip request with the character id and the item's bag page and slot index, under snake_case
 * JSON names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>装备道具请求：仅携带坐标</summary>
public sealed class EquipItemRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("page_index")]
    public int PageIndex { get; set; }

    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }
}
