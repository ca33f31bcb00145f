/*
 * Convert request: the equipment's bag page and slot, plus the target template id and sub class,
 * all sent as ints under snake_case JSON names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>锻造转换装备</summary>
public sealed class ConvertEquipRequestDto
{
    [JsonPropertyName("page_index")]
    public int PageIndex { get; set; }

    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }

    [JsonPropertyName("target_template_id")]
    public int TargetTemplateId { get; set; }

    [JsonPropertyName("sub_class")]
    public int SubClass { get; set; }
}
