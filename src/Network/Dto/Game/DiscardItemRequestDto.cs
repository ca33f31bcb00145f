/*
 * Discard request with a character id, a worn flag, a bag page and slot, and an equipment slot.
 * All five fields are always serialized, so any coordinates left unset still go out as zero.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>丢弃道具</summary>
public sealed class DiscardItemRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("is_worn")]
    public bool IsWorn { get; set; }

    [JsonPropertyName("page_index")]
    public int PageIndex { get; set; }

    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }

    [JsonPropertyName("equip_slot")]
    public int EquipSlot { get; set; }
}
