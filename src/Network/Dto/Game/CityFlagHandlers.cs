/*
 * Both city flag requests point at their item through an ItemSlotRefDto that is pre-created, so
 * Slot is never null after construction; the teleport request adds a point_index.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>CityFlagPoints 请求</summary>
public sealed class CityFlagPointsRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new ItemSlotRefDto();
}

/// <summary>CityFlagTeleport 请求</summary>
public sealed class CityFlagTeleportRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new ItemSlotRefDto();

    [JsonPropertyName("point_index")]
    public int PointIndex { get; set; }
}
