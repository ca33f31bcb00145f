/*
 * Defines the JSON wire shapes for a character record and for several character requests and one
 * response. JsonPropertyName fixes every key to snake_case, so C# names can differ from keys, for
 * example OfficialWardrobeJson is sent as "official_wardrobe". CharacterDto carries identity,
 * appearance, progression, party and map placement, plus nested stats, equipment and skill lists
 * from the Save namespace. GainExpResponseDto embeds a CharacterDto so one reply can return both
 * the exp figures and the updated record. Initializer defaults survive deserialization when a key
 * is absent, because System.Text.Json only sets properties whose keys appear.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// SerializableAttribute is for runtime serializers; System.Text.Json does not read it, so key
/// names come only from JsonPropertyName.
/// </summary>
[Serializable]
public class CharacterDto
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("account_id")] public long AccountId { get; set; }
    /// <summary>
    /// Non-nullable strings start as "", so a payload missing these keys yields empty strings
    /// rather than null.
    /// </summary>
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("model")] public string Model { get; set; } = "";
    [JsonPropertyName("race")] public string Race { get; set; } = "";
    [JsonPropertyName("class")] public string Class { get; set; } = "";
    [JsonPropertyName("gender")] public string Gender { get; set; } = "";
    /// <summary>
    /// These nullable strings stay null when the key is absent or sent as null.
    /// </summary>
    [JsonPropertyName("active_title_id")] public string? ActiveTitleId { get; set; }
    [JsonPropertyName("active_title_name")] public string? ActiveTitleName { get; set; }
    [JsonPropertyName("faction")] public string? Faction { get; set; }
    [JsonPropertyName("cute_pet_shape_id")] public int CutePetShapeId { get; set; }
    [JsonPropertyName("cute_pet_visible")] public bool CutePetVisible { get; set; }
    [JsonPropertyName("equipped_base_weapon")] public string? EquippedBaseWeapon { get; set; }
    [JsonPropertyName("equipped_base_weapon2")] public string? EquippedBaseWeapon2 { get; set; }
    /// <summary>
    /// Holds a JSON document as a plain string, not a nested object; the "{}" default is an empty
    /// object, so a reader can parse it without a null check.
    /// </summary>
    [JsonPropertyName("official_wardrobe")] public string OfficialWardrobeJson { get; set; } = "{}";
    [JsonPropertyName("cute_pet_name")] public string CutePetName { get; set; } = "";
    /// <summary>
    /// Pet level 1 and stamina 100 apply only when the keys are missing; an explicit 0 in the
    /// payload overwrites them.
    /// </summary>
    [JsonPropertyName("cute_pet_level")] public int CutePetLevel { get; set; } = 1;
    [JsonPropertyName("cute_pet_stamina")] public int CutePetStamina { get; set; } = 100;
    [JsonPropertyName("level")] public int Level { get; set; }
    [JsonPropertyName("exp")] public long Exp { get; set; }
    [JsonPropertyName("popularity")] public int Popularity { get; set; }
    [JsonPropertyName("level_up_exp")] public long LevelUpExp { get; set; }
    [JsonPropertyName("is_active")] public bool IsActive { get; set; }
    /// <summary>
    /// Nullable, so an absent or null value stays distinguishable from position 0.
    /// </summary>
    [JsonPropertyName("position_in_party")] public int? PositionInParty { get; set; }
    [JsonPropertyName("active_pet_id")] public long? ActivePetId { get; set; }
    [JsonPropertyName("map_id")] public int MapId { get; set; }
    [JsonPropertyName("pos_x")] public int PosX { get; set; }
    [JsonPropertyName("pos_y")] public int PosY { get; set; }
    /// <summary>
    /// CreatedAt and UpdatedAt become default(DateTime) when absent, while UnlockedAt can be null.
    /// </summary>
    [JsonPropertyName("created_at")] public DateTime CreatedAt { get; set; }
    [JsonPropertyName("unlocked_at")] public DateTime? UnlockedAt { get; set; }
    [JsonPropertyName("updated_at")] public DateTime UpdatedAt { get; set; }
    [JsonPropertyName("stats")] public Save.CharacterStatsDto? Stats { get; set; }
    [JsonPropertyName("derived")] public Save.CharacterDerivedDto? Derived { get; set; }
    [JsonPropertyName("equip_slots")] public List<Save.CharacterEquipSlotDto>? EquipSlots { get; set; }
    /// <summary>
    /// Integer keys travel as JSON property-name strings, e.g. {"3": {...}} maps back to key 3;
    /// JsonElement keeps each slot's value unparsed so callers choose how to read it.
    /// </summary>
    [JsonPropertyName("equipment_slots")] public Dictionary<int, JsonElement>? EquipmentSlots { get; set; }
    /// <summary>
    /// Keyed by the same integer slot numbers as EquipmentSlots, but each value is a long.
    /// </summary>
    [JsonPropertyName("equipment_slot_uids")] public Dictionary<int, long>? EquipmentSlotUids { get; set; }
    [JsonPropertyName("combat")] public List<Save.CharacterSkillCombatDto>? Combat { get; set; }
    [JsonPropertyName("assist")] public List<Save.CharacterSkillAssistDto>? Assist { get; set; }
    [JsonPropertyName("cultivation")] public List<Save.CharacterSkillCultivationDto>? Cultivation { get; set; }
    [JsonPropertyName("hotbar")] public List<Save.CharacterSkillHotbarDto>? Hotbar { get; set; }
    /// <summary>
    /// WhenWritingNull leaves "model_view" out of the output entirely when ModelView is null,
    /// instead of writing "model_view": null.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }
}

public class GainExpResponseDto
{
    [JsonPropertyName("success")] public bool Success { get; set; }
    [JsonPropertyName("current_exp")] public long CurrentExp { get; set; }
    [JsonPropertyName("max_exp")] public long MaxExp { get; set; }
    [JsonPropertyName("can_level_up")] public bool CanLevelUp { get; set; }
    /// <summary>
    /// Null when the reply carries no character record.
    /// </summary>
    [JsonPropertyName("character")] public CharacterDto? Character { get; set; }
}

public class LevelUpRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
    /// <summary>
    /// Levels defaults to 1 and NoExpCost to false, so a request naming only character_id asks for
    /// a single level.
    /// </summary>
    [JsonPropertyName("levels")] public int Levels { get; set; } = 1;
    [JsonPropertyName("no_exp_cost")] public bool NoExpCost { get; set; } = false;
}

public class RenameRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
    [JsonPropertyName("new_name")] public string NewName { get; set; } = "";
}

public class EquipTestItemRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
}

public class SwitchLeaderRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
}

public class GetCharacterFullRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
}

public sealed class SaveOfficialWardrobeRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
    /// <summary>
    /// Like OfficialWardrobeJson, the selection is a JSON document carried as a string, defaulting
    /// to an empty object.
    /// </summary>
    [JsonPropertyName("selection_json")] public string SelectionJson { get; set; } = "{}";
}

public class ResetCharacterRequestDto
{
    [JsonPropertyName("target_account_id")] public long TargetAccountId { get; set; }
}

public class SetFormationRequestDto
{
    /// <summary>
    /// Uses the same default literal as BattleSessionUnitDto.Formation.
    /// </summary>
    [JsonPropertyName("formation")] public string Formation { get; set; } = "普通";
}

public class SetFollowTeammatesRequestDto
{
    /// <summary>
    /// Defaults to true, so a request sent without the key turns following on.
    /// </summary>
    [JsonPropertyName("follow")] public bool Follow { get; set; } = true;
}
