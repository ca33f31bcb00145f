/*
 * Debug dump exchange for one battle unit. The request names a unit by number, and the response
 * echoes that number with the unit's name and a list of labelled numeric fields.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class BattleUnitDumpFieldDto
{
    /// <summary>
    /// Every dumped value is a double, so integer stats also arrive as doubles.
    /// </summary>
    [JsonPropertyName("value")]
    public double Value { get; set; }

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;
}

public sealed class BattleUnitDumpRequestDto
{
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }
}

public sealed class BattleUnitDumpResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("unit_name")]
    public string UnitName { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty, so a failed response still serializes an empty array rather than null.
    /// </summary>
    [JsonPropertyName("fields")]
    public List<BattleUnitDumpFieldDto> Fields { get; set; } = [];
}
