/*
 * Teleport request with a city index and an item slot reference, which starts as a new instance.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class FlyTalismanTeleportRequestDto
{
    [JsonPropertyName("city_index")]
    public int CityIndex { get; set; }

    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new ItemSlotRefDto();
}
