/*
 * Inlay request: the bag page and slot of the equipment and of the gem, four ints under snake_case
 * JSON names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>镶嵌宝石</summary>
public sealed class GemInlayRequestDto
{
    [JsonPropertyName("equip_page")]
    public int EquipPage { get; set; }

    [JsonPropertyName("equip_slot")]
    public int EquipSlot { get; set; }

    [JsonPropertyName("gem_page")]
    public int GemPage { get; set; }

    [JsonPropertyName("gem_slot")]
    public int GemSlot { get; set; }
}
