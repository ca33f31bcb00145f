/*
 * Trait operation request: an operation named by op, an equipment source string, the equipment's
 * page, slot and equipped slot key, a material's page and slot, and an overwrite confirmation
 * flag.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>灵饰词条操作请求</summary>
public sealed class LingShiTraitOpRequestDto
{
    [JsonPropertyName("op")]
    public string Op { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to "bag" when not set; op defaults to an empty string.
    /// </summary>
    [JsonPropertyName("equip_source")]
    public string EquipSource { get; set; } = "bag";

    [JsonPropertyName("equip_page")]
    public int EquipPage { get; set; }

    [JsonPropertyName("equip_slot")]
    public int EquipSlot { get; set; }

    [JsonPropertyName("equipped_slot_key")]
    public int EquippedSlotKey { get; set; }

    [JsonPropertyName("mat_page")]
    public int MatPage { get; set; }

    [JsonPropertyName("mat_slot")]
    public int MatSlot { get; set; }

    [JsonPropertyName("confirm_overwrite")]
    public bool ConfirmOverwrite { get; set; }
}
