/*
 * Describes one owned piece of equipment: its owner account, which character and slot hold it if
 * any, its type, its levels, its binding state and its suffixes.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class EquipResourceDto
{
    [JsonPropertyName("id")] public long Id { get; set; }

    [JsonPropertyName("account_id")] public long AccountId { get; set; }

    /// <summary>
    /// Null means no character holds it; the two equip fields are independent properties, so
    /// nothing here keeps them null together.
    /// </summary>
    [JsonPropertyName("equipped_by_character_id")]
    public long? EquippedByCharacterId { get; set; }

    [JsonPropertyName("equipped_slot_type")]
    public string? EquippedSlotType { get; set; }

    [JsonPropertyName("equip_type_id")] public int EquipTypeId { get; set; }

    [JsonPropertyName("level")] public int Level { get; set; }

    [JsonPropertyName("refine_level")] public int RefineLevel { get; set; }

    /// <summary>
    /// Kept as a raw JsonElement, so suffix data passes through without a fixed C# shape.
    /// </summary>
    [JsonPropertyName("suffixes")] public JsonElement? Suffixes { get; set; }

    [JsonPropertyName("is_bound")] public bool IsBound { get; set; }

    [JsonPropertyName("bound_at")] public DateTime? BoundAt { get; set; }

    [JsonPropertyName("binding_type")] public string? BindingType { get; set; }

    [JsonPropertyName("gender_required")] public string? GenderRequired { get; set; }

    [JsonPropertyName("acquired_at")] public DateTime AcquiredAt { get; set; }
}
