/*
 * Repair request with the equipment's bag page and slot plus a pearl's page and slot.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>修理装备</summary>
public sealed class RepairEquipRequestDto
{
    [JsonPropertyName("equip_page")]
    public int EquipPage { get; set; }

    [JsonPropertyName("equip_slot")]
    public int EquipSlot { get; set; }

    /// <summary>
    /// Pearl coordinates default to -1 rather than 0 when they are not set.
    /// </summary>
    [JsonPropertyName("pearl_page")]
    public int PearlPage { get; set; } = -1;

    [JsonPropertyName("pearl_slot")]
    public int PearlSlot { get; set; } = -1;
}
