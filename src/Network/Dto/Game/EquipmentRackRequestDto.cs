/*
 * Rack request: an operation named by a string, the set, part and target set indices, and a bag
 * page and slot.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>挂甲架请求</summary>
public sealed class EquipmentRackRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("operation")]
    public string Operation { get; set; } = "query";

    [JsonPropertyName("set_index")]
    public int SetIndex { get; set; }

    [JsonPropertyName("part")]
    public int Part { get; set; }

    [JsonPropertyName("target_set_index")]
    public int TargetSetIndex { get; set; }

    /// <summary>
    /// Page and slot default to -1 instead of 0, which keeps them apart from the other index
    /// fields' zero default.
    /// </summary>
    [JsonPropertyName("page")]
    public int Page { get; set; } = -1;

    [JsonPropertyName("slot")]
    public int Slot { get; set; } = -1;
}
