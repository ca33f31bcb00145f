/*
 * Full rack state: a set count that defaults to 6, and a flat list of filled slots that starts
 * empty. Each slot is keyed by set index and part and carries an item id, a uid, a bound flag and
 * raw instance JSON.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>挂甲架亮槽</summary>
public sealed class EquipmentRackSlotDto
{
    [JsonPropertyName("set_index")]
    public int SetIndex { get; set; }

    [JsonPropertyName("part")]
    public int Part { get; set; }

    [JsonPropertyName("item_id")]
    public int ItemId { get; set; }

    [JsonPropertyName("uid")]
    public long Uid { get; set; }

    [JsonPropertyName("bound")]
    public bool Bound { get; set; }

    /// <summary>
    /// Kept as an unparsed JsonElement; if never set, its ValueKind is Undefined.
    /// </summary>
    [JsonPropertyName("instance_data")]
    public JsonElement InstanceData { get; set; }
}

/// <summary>挂甲架全量状态</summary>
public sealed class EquipmentRackStateDto
{
    [JsonPropertyName("set_count")]
    public int SetCount { get; set; } = 6;

    [JsonPropertyName("slots")]
    public List<EquipmentRackSlotDto> Slots { get; set; } = new();
}
