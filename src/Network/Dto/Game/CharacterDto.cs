/*
 * Carries a full character record as JSON, with each property bound to a snake_case name through
 * JsonPropertyName so the wire format does not follow the C# names. It holds identity, appearance,
 * pet, progression, party, position and timestamp fields, followed by nested stats, derived
 * values, equipment, skill lists and model data built from other DTO types. Property initializers
 * supply the values that remain after deserialization whenever the JSON leaves a key out.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;


namespace Lordemex.SharedLogic.Network.Dto.Game;

[Serializable]
public class CharacterDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("account_id")]
    public long AccountId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("model")]
    public string Model { get; set; } = "";

    [JsonPropertyName("race")]
    public string Race { get; set; } = "";

    [JsonPropertyName("class")]
    public string Class { get; set; } = "";

    [JsonPropertyName("gender")]
    public string Gender { get; set; } = "";

    /// <summary>
    /// Holds JSON text as a plain string rather than a nested object, so it is written as a quoted
    /// JSON string and must arrive as one; the "{}" default keeps it parseable as an empty object
    /// when the key is missing.
    /// </summary>
    [JsonPropertyName("official_wardrobe")]
    public string OfficialWardrobeJson { get; set; } = "{}";

    [JsonPropertyName("active_title_id")]
    public string ActiveTitleId { get; set; }

    [JsonPropertyName("active_title_name")]
    public string ActiveTitleName { get; set; }

    [JsonPropertyName("faction")]
    public string Faction { get; set; }

    /// <summary>
    /// Also JSON carried as a string, but with no initializer it stays null when the key is absent,
    /// so readers must check for null before parsing it.
    /// </summary>
    [JsonPropertyName("cultivation_ext_json")]
    public string CultivationExtJson { get; set; }

    [JsonPropertyName("cute_pet_shape_id")]
    public int CutePetShapeId { get; set; }

    [JsonPropertyName("cute_pet_name")]
    public string CutePetName { get; set; } = "";

    /// <summary>
    /// The defaults of level 1, and stamina 100 below, apply only when the key is absent; any value
    /// in the payload, including 0, replaces them.
    /// </summary>
    [JsonPropertyName("cute_pet_level")]
    public int CutePetLevel { get; set; } = 1;

    [JsonPropertyName("cute_pet_visible")]
    public bool CutePetVisible { get; set; }

    [JsonPropertyName("cute_pet_stamina")]
    public int CutePetStamina { get; set; } = 100;

    [JsonPropertyName("equipped_base_weapon")]
    public string EquippedBaseWeapon { get; set; }

    [JsonPropertyName("equipped_base_weapon2")]
    public string EquippedBaseWeapon2 { get; set; }

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("exp")]
    public long Exp { get; set; }

    [JsonPropertyName("popularity")]
    public int Popularity { get; set; }

    [JsonPropertyName("level_up_exp")]
    public long LevelUpExp { get; set; }

    [JsonPropertyName("life_stamina")]
    public int LifeStamina { get; set; }

    [JsonPropertyName("max_life_stamina")]
    public int MaxLifeStamina { get; set; }

    [JsonPropertyName("life_vitality")]
    public int LifeVitality { get; set; }

    [JsonPropertyName("max_life_vitality")]
    public int MaxLifeVitality { get; set; }

    [JsonPropertyName("is_active")]
    public bool IsActive { get; set; }

    /// <summary>
    /// Nullable so that a missing or null position stays distinct from position 0; ActivePetId and
    /// UnlockedAt follow the same rule.
    /// </summary>
    [JsonPropertyName("position_in_party")]
    public int? PositionInParty { get; set; }

    [JsonPropertyName("pet_carry_limit")]
    public int PetCarryLimit { get; set; } = 3;

    [JsonPropertyName("active_pet_id")]
    public long? ActivePetId { get; set; }

    [JsonPropertyName("pet_carry_expand_count")]
    public int PetCarryExpandCount { get; set; }

    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    [JsonPropertyName("pos_x")]
    public int PosX { get; set; }

    [JsonPropertyName("pos_y")]
    public int PosY { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("unlocked_at")]
    public DateTime? UnlockedAt { get; set; }

    [JsonPropertyName("updated_at")]
    public DateTime UpdatedAt { get; set; }

    [JsonPropertyName("stats")]
    public CharacterStatsDto Stats { get; set; }

    [JsonPropertyName("derived")]
    public CharacterDerivedDto Derived { get; set; }

    [JsonPropertyName("equip_slots")]
    public List<CharacterEquipSlotDto> EquipSlots { get; set; }

    /// <summary>
    /// JSON object keys are strings, so System.Text.Json writes slot 2 as "2" and parses it back to
    /// the int key; each value is kept as a raw JsonElement for the caller to interpret.
    /// </summary>
    [JsonPropertyName("equipment_slots")]
    public Dictionary<int, JsonElement> EquipmentSlots { get; set; }

    [JsonPropertyName("equipment_slot_uids")]
    public Dictionary<int, long> EquipmentSlotUids { get; set; }

    [JsonPropertyName("combat")]
    public List<CharacterSkillCombatDto> Combat { get; set; }

    [JsonPropertyName("assist")]
    public List<CharacterSkillAssistDto> Assist { get; set; }

    [JsonPropertyName("cultivation")]
    public List<CharacterSkillCultivationDto> Cultivation { get; set; }

    [JsonPropertyName("hotbar")]
    public List<CharacterSkillHotbarDto> Hotbar { get; set; }

    /// <summary>
    /// Left out of the output when null, and this applies to ModelBindings below as well; on read,
    /// a missing key leaves the property null.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto ModelView { get; set; }

    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto> ModelBindings { get; set; }

    [JsonPropertyName("snapshot_version")]
    public long SnapshotVersion { get; set; }

}
