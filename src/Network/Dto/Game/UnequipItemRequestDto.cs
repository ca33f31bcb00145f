/*
 * Unequip request naming the character, the equipment slot, and a target bag page and slot.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>卸下装备</summary>
public sealed class UnequipItemRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("equip_slot")]
    public int EquipSlot { get; set; }

    /// <summary>
    /// Target page and slot default to -1 when the sender leaves them unset.
    /// </summary>
    [JsonPropertyName("target_page")]
    public int TargetPage { get; set; } = -1;

    [JsonPropertyName("target_slot")]
    public int TargetSlot { get; set; } = -1;
}
