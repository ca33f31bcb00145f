/*
 * Two small JSON shapes: a unit id and type pair, and a request naming one battle unit by its
 * number.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

[Serializable]
public class BattleUnitDto
{
    [JsonPropertyName("unit_id")] public long UnitId { get; set; }
    [JsonPropertyName("unit_type")] public string UnitType { get; set; } = "";
}

public sealed class BattleUnitDumpRequestDto
{
    [JsonPropertyName("unit_number")] public int UnitNumber { get; set; }
}
