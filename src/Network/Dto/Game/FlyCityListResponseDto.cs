/*
 * Empty city-list request, paired with a response whose cities list starts empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class FlyCityListRequestDto
{
}

public sealed class FlyCityListResponseDto
{
    [JsonPropertyName("cities")]
    public List<FlyCityDto> Cities { get; set; } = new();
}
