/*
 * Declares the JSON request and response shapes exchanged for pet actions: using items on a pet,
 * appraising, taming, locking skills, granting, listing, activating, levelling, editing skills,
 * releasing, refining, equipping, fusing and acquiring. Every property carries a JsonPropertyName
 * attribute, so System.Text.Json reads and writes snake_case keys while the C# side keeps
 * PascalCase names. Requests mostly name a pet or character by a long id and point at bag items by
 * a page and slot pair. Responses report success and reason and return updated state, such as
 * inventory or equipment JSON strings, in the same message. The types hold only data, with no
 * methods or shared state.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

// ------------------------------------------------------------------
// Pet System DTOs (Phase 1)
// ------------------------------------------------------------------

public class PetUseItemRequestDto
{
    /// <summary>
    /// Pet ids are long values; a request that omits the key deserializes to 0 rather than failing.
    /// </summary>
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    /// <summary>
    /// The item is located by its page and slot pair; both are ints, so a missing key addresses
    /// page 0 slot 0.
    /// </summary>
    [JsonPropertyName("item_page")]
    public int ItemPage { get; set; }

    [JsonPropertyName("item_slot")]
    public int ItemSlot { get; set; }

    /// <summary>
    /// Has no initializer, so it stays null when the key is absent from the JSON.
    /// </summary>
    [JsonPropertyName("designated_replace")]
    public string DesignatedReplace { get; set; }

    /// <summary>
    /// Client-supplied list of target skills for multi-skill draw items.
    /// </summary>
    [JsonPropertyName("target_skills")]
    public List<string> TargetSkills { get; set; }

    /// <summary>
    /// Defaults to false, so a request that leaves the key out carries no confirmation.
    /// </summary>
    [JsonPropertyName("confirm_conflict")]
    public bool ConfirmConflict { get; set; }
}

/// <summary>
/// Besides the outcome flags, the response can return the pet's skill list and the inventory, so
/// one reply covers the item use.
/// </summary>
public class PetUseItemResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    /// <summary>
    /// True when the server wants the client to drive a pick dialog.
    /// </summary>
    [JsonPropertyName("need_pick")]
    public bool NeedPick { get; set; }

    /// <summary>True when a conflict confirmation is required.</summary>
    [JsonPropertyName("need_conflict_confirm")]
    public bool NeedConflictConfirm { get; set; }

    /// <summary>For conflict prompts, which skill will be replaced.</summary>
    [JsonPropertyName("conflict_with")]
    public string ConflictWith { get; set; }

    /// <summary>The soul-name actually rolled by the server.</summary>
    [JsonPropertyName("soul_name")]
    public string SoulName { get; set; }

    /// <summary>
    /// Plain bools default to false, so a reply that omits these keys reads as "not destroyed" and
    /// "not changed".
    /// </summary>
    [JsonPropertyName("pet_destroyed")]
    public bool PetDestroyed { get; set; }

    [JsonPropertyName("pet_changed")]
    public bool PetChanged { get; set; }

    /// <summary>
    /// Unlike Skills below, this list has no initializer and is null until the server fills it.
    /// </summary>
    [JsonPropertyName("locked")]
    public List<string> Locked { get; set; }

    [JsonPropertyName("sfx")]
    public string Sfx { get; set; }

    /// <summary>
    /// Starts as an empty list, so a freshly built response serializes [] rather than null; an
    /// explicit JSON null still overwrites it.
    /// </summary>
    [JsonPropertyName("skills")]
    public List<string> Skills { get; set; } = new();

    /// <summary>
    /// Nullable reference; with default serializer options a null inventory is written as a JSON
    /// null, not omitted.
    /// </summary>
    [JsonPropertyName("inventory")]
    public Network.Dto.Save.InventoryDto? Inventory { get; set; }
}

/// <summary>
/// Holds only the pet id, so the pet is the whole input for this request.
/// </summary>
public class PetAppraiseRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
}

public class PetTameRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
}

/// <summary>
/// The water page and slot locate a bag item in the same page and slot pattern as the other
/// requests; SkillName starts as an empty string, not null.
/// </summary>
public class LockSkillRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    [JsonPropertyName("water_page")]
    public int WaterPage { get; set; }

    [JsonPropertyName("water_slot")]
    public int WaterSlot { get; set; }

    [JsonPropertyName("skill_name")]
    public string SkillName { get; set; } = "";
}

/// <summary>
/// Builds a pet for the given character id; every max_* and build flag defaults to false, so only
/// the flags sent as true take effect.
/// </summary>
public class GrantPetRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("model")]
    public string Model { get; set; } = "";

    /// <summary>
    /// Kind starts as this fixed string when the JSON leaves it out, whereas Model starts empty.
    /// </summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "宝宝";

    [JsonPropertyName("max_apt")]
    public bool MaxApt { get; set; }

    [JsonPropertyName("max_skill")]
    public bool MaxSkill { get; set; }

    [JsonPropertyName("max_growth")]
    public bool MaxGrowth { get; set; }

    [JsonPropertyName("magic_build")]
    public bool MagicBuild { get; set; }

    [JsonPropertyName("advanced")]
    public bool Advanced { get; set; }

    [JsonPropertyName("set_active")]
    public bool SetActive { get; set; }
}

public class ListPetsRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Defaults to false when omitted.
    /// </summary>
    [JsonPropertyName("include_storage")]
    public bool IncludeStorage { get; set; }
}

/// <summary>
/// One pet's full snapshot as the list sends it: identity, flags, appearance indices, potentials,
/// stats, slots, experience, skills, element and equipment JSON.
/// </summary>
public class PetListItemDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("model")]
    public string Model { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// Has no initializer, unlike Name and Kind, so it is null when the key is absent.
    /// </summary>
    [JsonPropertyName("shen_shou_rarity")]
    public string ShenShouRarity { get; set; }

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "";

    [JsonPropertyName("auth_code")]
    public string AuthCode { get; set; } = "";

    [JsonPropertyName("star_level")]
    public int StarLevel { get; set; }

    /// <summary>
    /// Also left uninitialized and null when absent.
    /// </summary>
    [JsonPropertyName("category")]
    public string Category { get; set; }

    [JsonPropertyName("is_lianyao")]
    public bool IsLianYao { get; set; }

    [JsonPropertyName("is_locked")]
    public bool IsLocked { get; set; }

    [JsonPropertyName("is_on_market")]
    public bool IsOnMarket { get; set; }

    [JsonPropertyName("is_mutated")]
    public bool IsMutated { get; set; }

    [JsonPropertyName("is_advanced")]
    public bool IsAdvanced { get; set; }

    [JsonPropertyName("color_scheme")]
    public int ColorScheme { get; set; }

    [JsonPropertyName("elixir_eaten")]
    public int ElixirEaten { get; set; }

    [JsonPropertyName("lian_shou_jing_used")]
    public int LianShouJingUsed { get; set; }

    [JsonPropertyName("has_inner_pills")]
    public bool HasInnerPills { get; set; }

    /// <summary>
    /// This and the next two fields are nullable, so a JSON null stays distinct from the value 0.
    /// </summary>
    [JsonPropertyName("mount_control_id")]
    public long? MountControlId { get; set; }

    [JsonPropertyName("active_status")]
    public int? ActiveStatus { get; set; }

    [JsonPropertyName("active_by_character_id")]
    public long? ActiveByCharacterId { get; set; }

    [JsonPropertyName("variant_color_index")]
    public int VariantColorIndex { get; set; }

    [JsonPropertyName("mengying_theme_id")]
    public int MengyingThemeId { get; set; }

    [JsonPropertyName("child_jinyi_shape_id")]
    public int ChildJinyiShapeId { get; set; }

    [JsonPropertyName("has_accessory")]
    public bool HasAccessory { get; set; }

    [JsonPropertyName("accessory_color_index")]
    public int AccessoryColorIndex { get; set; }

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("attack_potential")]
    public int AttackPotential { get; set; }

    [JsonPropertyName("defense_potential")]
    public int DefensePotential { get; set; }

    [JsonPropertyName("hp_potential")]
    public int HpPotential { get; set; }

    [JsonPropertyName("mp_potential")]
    public int MpPotential { get; set; }

    [JsonPropertyName("speed_potential")]
    public int SpeedPotential { get; set; }

    [JsonPropertyName("dodge_potential")]
    public int DodgePotential { get; set; }

    /// <summary>
    /// Growth is the only floating-point value in the stats; the other numeric stats are ints.
    /// </summary>
    [JsonPropertyName("growth")]
    public double Growth { get; set; }

    [JsonPropertyName("constitution")]
    public int Constitution { get; set; }

    [JsonPropertyName("magic")]
    public int Magic { get; set; }

    [JsonPropertyName("strength")]
    public int Strength { get; set; }

    [JsonPropertyName("stamina")]
    public int Stamina { get; set; }

    [JsonPropertyName("agility")]
    public int Agility { get; set; }

    [JsonPropertyName("max_hp")]
    public int MaxHp { get; set; }

    [JsonPropertyName("max_mp")]
    public int MaxMp { get; set; }

    [JsonPropertyName("current_hp")]
    public int CurrentHp { get; set; }

    [JsonPropertyName("current_mp")]
    public int CurrentMp { get; set; }

    [JsonPropertyName("damage")]
    public int Damage { get; set; }

    [JsonPropertyName("defense")]
    public int Defense { get; set; }

    [JsonPropertyName("magic_power")]
    public int MagicPower { get; set; }

    [JsonPropertyName("magic_damage")]
    public int MagicDamage { get; set; }

    [JsonPropertyName("magic_defense")]
    public int MagicDefense { get; set; }

    [JsonPropertyName("speed")]
    public int Speed { get; set; }

    [JsonPropertyName("battle_speed")]
    public int BattleSpeed { get; set; }

    [JsonPropertyName("potential")]
    public int Potential { get; set; }

    [JsonPropertyName("loyalty")]
    public int Loyalty { get; set; }

    [JsonPropertyName("lifespan")]
    public int Lifespan { get; set; }

    /// <summary>
    /// Number of skill slots currently unlocked on the pet.
    /// </summary>
    [JsonPropertyName("unlocked_slots")]
    public int UnlockedSlots { get; set; }

    /// <summary>
    /// Upper limit of skill slots for the pet's active model.
    /// </summary>
    [JsonPropertyName("skill_slot_hard_cap")]
    public int SkillSlotHardCap { get; set; }

    /// <summary>
    /// Experience values are long, unlike the int stats around them.
    /// </summary>
    [JsonPropertyName("current_exp")]
    public long CurrentExp { get; set; }

    [JsonPropertyName("max_exp")]
    public long MaxExp { get; set; }

    /// <summary>
    /// Both lists start empty, so a listed pet without skills serializes [] rather than null.
    /// </summary>
    [JsonPropertyName("skills")]
    public List<string> Skills { get; set; } = new();

    [JsonPropertyName("locked_skills")]
    public List<string> LockedSkills { get; set; } = new();

    /// <summary>
    /// Starts as an empty string.
    /// </summary>
    [JsonPropertyName("element")]
    public string Element { get; set; } = "";

    /// <summary>
    /// Catalog reference for the pet's model. Omitted from the JSON when null.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }

    /// <summary>
    /// Equipment slot assignments, carried as a JSON string in
    /// {"column":"name", ...} format.
    /// </summary>
    [JsonPropertyName("equip_slots")]
    public string EquipSlotsJson { get; set; } = "{}";

    /// <summary>
    /// Equipment items (full attribute data), carried as a JSON string.
    /// </summary>
    [JsonPropertyName("equip_items")]
    public string EquipItemsJson { get; set; } = "{}";
}

/// <summary>
/// Names both the pet and the character, with one bool for the active state; it defaults to false
/// when omitted.
/// </summary>
public class SetActivePetRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("set_active")]
    public bool SetActive { get; set; }
}

/// <summary>
/// Levels defaults to 1, so a request without the key asks for a single level.
/// </summary>
public class LevelUpPetRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }

    [JsonPropertyName("levels")]
    public int Levels { get; set; } = 1;
}

/// <summary>
/// Add defaults to false and SkillName to an empty string when the keys are absent.
/// </summary>
public class PetSkillRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("add")]
    public bool Add { get; set; }

    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }

    [JsonPropertyName("skill_name")]
    public string SkillName { get; set; } = "";
}

public class ReleasePetRequestDto
{
    /// <summary>
    /// Identifier of the pet being released.
    /// </summary>
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
}

/// <summary>
/// The stone is located by page and slot, in the same pattern as the item fields of
/// PetUseItemRequestDto.
/// </summary>
public class PetRefineRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    [JsonPropertyName("stone_page")]
    public int StonePage { get; set; }

    [JsonPropertyName("stone_slot")]
    public int StoneSlot { get; set; }
}

// ------------------------------------------------------------------
// Pet equipment
// ------------------------------------------------------------------

/// <summary>
/// Equip an item from the bag onto the pet.
/// </summary>
public class PetEquipRequestDto
{
    /// <summary>Pet the equip targets.</summary>
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    /// <summary>Bag page the picked item comes from.</summary>
    [JsonPropertyName("bag_page")]
    public int BagPage { get; set; }

    /// <summary>Slot inside the page.</summary>
    [JsonPropertyName("bag_slot")]
    public int BagSlot { get; set; }
}

/// <summary>
/// Server returns updated equip_slots + equip_items JSON and the
/// player's bag so the client can re-render without a follow-up round-trip.
/// </summary>
public class PetEquipResponseDto
{
    /// <summary>
    /// Success is false by default, and Reason is null unless set.
    /// </summary>
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    /// <summary>
    /// Echoes the pet id so the reply names which pet the JSON strings below belong to.
    /// </summary>
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    /// <summary>Updated equip_slots JSON.</summary>
    [JsonPropertyName("equip_slots")]
    public string EquipSlotsJson { get; set; }

    /// <summary>Updated equip_items JSON.</summary>
    [JsonPropertyName("equip_items")]
    public string EquipItemsJson { get; set; }

    /// <summary>
    /// These two share their JSON names and types with the matching fields of PetListItemDto.
    /// </summary>
    [JsonPropertyName("has_accessory")]
    public bool HasAccessory { get; set; }

    [JsonPropertyName("accessory_color_index")]
    public int AccessoryColorIndex { get; set; }

    /// <summary>Inventory after the equip.</summary>
    [JsonPropertyName("inventory")]
    public Network.Dto.Save.InventoryDto? Inventory { get; set; }
}

/// <summary>
/// Remove an equipped item from the pet and drop it back into the player's bag.
/// </summary>
public class PetUnequipRequestDto
{
    /// <summary>
    /// Points at an equipment slot number on the pet rather than at a bag page and slot.
    /// </summary>
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    [JsonPropertyName("slot_no")]
    public int SlotNo { get; set; }
}

/// <summary>
/// Response — same shape as PetEquipResponseDto.
/// </summary>
public class PetUnequipResponseDto
{
    /// <summary>
    /// Has the same properties as PetEquipResponseDto but is a separate class, so changing one does
    /// not change the other.
    /// </summary>
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    /// <summary>
    /// Unlike PetListItemDto, these JSON string fields have no "{}" default and are null unless
    /// set.
    /// </summary>
    [JsonPropertyName("equip_slots")]
    public string EquipSlotsJson { get; set; }

    [JsonPropertyName("equip_items")]
    public string EquipItemsJson { get; set; }

    [JsonPropertyName("has_accessory")]
    public bool HasAccessory { get; set; }

    [JsonPropertyName("accessory_color_index")]
    public int AccessoryColorIndex { get; set; }

    /// <summary>
    /// Nullable inventory, as in the equip response.
    /// </summary>
    [JsonPropertyName("inventory")]
    public Network.Dto.Save.InventoryDto? Inventory { get; set; }
}

// ------------------------------------------------------------------
// Pet fusion
// ------------------------------------------------------------------

public class PetFusionRequestDto
{
    /// <summary>Main pet (becomes the fusion target)</summary>
    [JsonPropertyName("main_pet_id")]
    public long MainPetId { get; set; }

    /// <summary>Sub pet (consumed)</summary>
    [JsonPropertyName("sub_pet_id")]
    public long SubPetId { get; set; }
    /// <summary>
    /// Skills the player chose to keep.
    /// </summary>
    [JsonPropertyName("chosen_skills")]
    public List<string> ChosenSkills { get; set; } = new();
}

/// <summary>
/// Preview fusion before committing.
/// </summary>
public class PetFusionPreviewRequestDto
{
    /// <summary>
    /// Takes the same two pet ids as PetFusionRequestDto but carries no chosen skills list.
    /// </summary>
    [JsonPropertyName("main_pet_id")]
    public long MainPetId { get; set; }

    [JsonPropertyName("sub_pet_id")]
    public long SubPetId { get; set; }

    /// <summary>
    /// True if the result goes onto the main pet.
    /// </summary>
    [JsonPropertyName("result_is_main")]
    public bool ResultIsMain { get; set; } = true;
}

/// <summary>
/// The skill lists in this response start empty, so a preview that fills none of them still
/// serializes [] values; Reason and ProbText stay null unless set.
/// </summary>
public class PetFusionPreviewResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    /// <summary>Preview text shown to the player.</summary>
    [JsonPropertyName("prob_text")]
    public string ProbText { get; set; }

    /// <summary>
    /// Both flags default to false.
    /// </summary>
    [JsonPropertyName("max_attr")]
    public bool MaxAttr { get; set; }

    [JsonPropertyName("guaranteed_overflow")]
    public bool GuaranteedOverflow { get; set; }

    [JsonPropertyName("guaranteed")]
    public List<string> Guaranteed { get; set; } = new();

    [JsonPropertyName("must_have")]
    public List<string> MustHave { get; set; } = new();

    [JsonPropertyName("locked")]
    public List<string> Locked { get; set; } = new();

    /// <summary>
    /// Each conflicting pair is a ConflictPairDto.
    /// </summary>
    [JsonPropertyName("conflicts")]
    public List<ConflictPairDto> Conflicts { get; set; } = new();

    [JsonPropertyName("rest")]
    public List<string> Rest { get; set; } = new();
}

/// <summary>
/// One pair of skill names; A and B start as empty strings.
/// </summary>
public class ConflictPairDto
{
    [JsonPropertyName("a")]
    public string A { get; set; } = "";

    [JsonPropertyName("b")]
    public string B { get; set; } = "";

    /// <summary>
    /// Winner is the only nullable field here, so a pair can be sent with no winner set.
    /// </summary>
    [JsonPropertyName("winner")]
    public string? Winner { get; set; }
}

// ------------------------------------------------------------------
// Pet acquisition (Phase 1)
// ------------------------------------------------------------------

public class PetAcquireRequestDto
{
    /// <summary>
    /// The bag item is addressed by page and slot; both are 0 when the keys are missing.
    /// </summary>
    [JsonPropertyName("bag_page")]
    public int BagPage { get; set; }

    /// <summary>
    /// ChosenModel and Build below have no initializers and stay null when the client does not send
    /// them.
    /// </summary>
    [JsonPropertyName("bag_slot")]
    public int BagSlot { get; set; }

    /// <summary>
    /// Client-chosen model name from the card pick UI.
    /// </summary>
    [JsonPropertyName("chosen_model")]
    public string ChosenModel { get; set; }

    /// <summary>
    /// Build filter for the acquired pet.
    /// </summary>
    [JsonPropertyName("build")]
    public string Build { get; set; }
}
