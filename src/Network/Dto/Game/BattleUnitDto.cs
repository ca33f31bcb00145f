/*
 * Minimal serializable battle unit identity: a numeric unit_id plus a unit_type string that starts
 * empty.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Server-authoritative battle unit.
/// </summary>
[Serializable]
public class BattleUnitDto
{
    [JsonPropertyName("unit_id")]
    public long UnitId { get; set; }

    [JsonPropertyName("unit_type")]
    public string UnitType { get; set; } = "";
}
