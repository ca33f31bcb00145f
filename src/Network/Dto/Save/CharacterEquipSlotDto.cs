/*
 * Records one equipment slot of a character by a free-form slot type string. EquipResourceId and
 * EquippedAt are nullable, so a slot record can exist with no item and no time set.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class CharacterEquipSlotDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("slot_type")]
    public string SlotType { get; set; } = "";

    [JsonPropertyName("equip_resource_id")]
    public long? EquipResourceId { get; set; }

    [JsonPropertyName("equipped_at")]
    public DateTime? EquippedAt { get; set; }
}
