/*
 * Two city-flag requests that both name the flag item by slot; the teleport request adds
 * point_index to pick a waypoint.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 拉取城市旗一键传送的可选航点列表。
    /// </summary>
    public sealed class CityFlagPointsRequestDto
    {
        [JsonPropertyName("slot")]
        public ItemSlotRefDto Slot { get; set; } = new();
    }

    public sealed class CityFlagTeleportRequestDto
    {
        [JsonPropertyName("slot")]
        public ItemSlotRefDto Slot { get; set; } = new();

        /// <summary>
        /// Index into the waypoint list; it is 0 when the JSON omits it.
        /// </summary>
        [JsonPropertyName("point_index")]
        public int PointIndex { get; set; }
    }
}
