/*
 * Defines the JSON shapes of pet messages: a full pet record for listings, and request and
 * response bodies for activation, levelling, skills, release, refining, equip and unequip,
 * attribute preview, fusion and acquisition. Each property is bound to a fixed snake_case key
 * through JsonPropertyName, so a C# property can be renamed freely, but changing a key string
 * changes the wire format on both ends. The classes hold no logic. Property initializers decide
 * what a receiver sees when a key is absent, and nullable value types keep an omitted value apart
 * from zero. Equipment state travels as strings holding JSON text, which need a second parse after
 * the outer message is read.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Flat snapshot of one pet, covering identity, flags, equipment, location, potentials, base
    /// attributes, derived combat stats, experience and skill slots, all in one object per pet.
    /// </summary>
    public class PetListItemDto
    {
        [JsonPropertyName("id")] public long Id { get; set; }

        /// <summary>
        /// Strings with an initializer read as empty text when their key is missing.
        /// ShenShouRarity, Category, PendingTrait and ChildSchool have no initializer and stay null
        /// in that case, so readers must handle both empty and null.
        /// </summary>
        [JsonPropertyName("model")] public string Model { get; set; } = "";
        [JsonPropertyName("name")] public string Name { get; set; } = "";
        [JsonPropertyName("kind")] public string Kind { get; set; } = "";
        [JsonPropertyName("shen_shou_rarity")] public string ShenShouRarity { get; set; }
        /// <summary>
        /// Unlike the other initialized strings, Trait defaults to a fixed non-empty text, so a
        /// payload without the key does not leave it blank.
        /// </summary>
        [JsonPropertyName("trait")] public string Trait { get; set; } = "无";
        [JsonPropertyName("star_level")] public int StarLevel { get; set; }
        [JsonPropertyName("category")] public string Category { get; set; }

        [JsonPropertyName("is_lianyao")] public bool IsLianYao { get; set; }
        [JsonPropertyName("is_locked")] public bool IsLocked { get; set; }
        [JsonPropertyName("is_on_market")] public bool IsOnMarket { get; set; }
        [JsonPropertyName("is_mutated")] public bool IsMutated { get; set; }
        [JsonPropertyName("is_advanced")] public bool IsAdvanced { get; set; }

        [JsonPropertyName("spirit")] public int Spirit { get; set; }
        [JsonPropertyName("trait_chance")] public int TraitChance { get; set; }
        [JsonPropertyName("pending_trait")] public string PendingTrait { get; set; }
        [JsonPropertyName("pending_trait_chance")] public int PendingTraitChance { get; set; }

        [JsonPropertyName("child_school")] public string ChildSchool { get; set; }
        /// <summary>
        /// "{}" is a valid empty JSON object, so parsing this string still succeeds when the key
        /// was absent, where an empty string would fail to parse.
        /// </summary>
        [JsonPropertyName("child_growth_path_json")] public string ChildGrowthPathJson { get; set; } = "{}";

        [JsonPropertyName("auth_code")] public string AuthCode { get; set; } = "";

        [JsonPropertyName("color_scheme")] public int ColorScheme { get; set; }
        [JsonPropertyName("elixir_eaten")] public int ElixirEaten { get; set; }
        [JsonPropertyName("lian_shou_jing_used")] public int LianShouJingUsed { get; set; }
        [JsonPropertyName("has_inner_pills")] public bool HasInnerPills { get; set; }

        [JsonPropertyName("element")] public string Element { get; set; } = "";
        /// <summary>
        /// The list is created up front, so a payload without this key yields an empty list. If the
        /// key is present with JSON null, the deserializer calls the setter and stores null
        /// instead.
        /// </summary>
        [JsonPropertyName("skills")] public List<string> Skills { get; set; } = new();
        [JsonPropertyName("locked_skills")] public List<string> LockedSkills { get; set; } = new();

        [JsonPropertyName("super_bless")] public List<string> SuperBless { get; set; } = new();
        [JsonPropertyName("temp_bless")] public List<string> TempBless { get; set; } = new();
        /// <summary>
        /// Unlike the string lists above, this holds booleans, but the same empty-by-default rule
        /// applies.
        /// </summary>
        [JsonPropertyName("bless_locks")] public List<bool> BlessLocks { get; set; } = new();

        /// <summary>
        /// The key is "equip_slots" while the property adds a Json suffix, so the key string, not
        /// the property name, must match the sender. These three strings default to "{}" for the
        /// same parse-safety reason as ChildGrowthPathJson.
        /// </summary>
        [JsonPropertyName("equip_slots")] public string EquipSlotsJson { get; set; } = "{}";
        [JsonPropertyName("equip_items")] public string EquipItemsJson { get; set; } = "{}";
        [JsonPropertyName("equip_uid_refs")] public string EquipUidRefsJson { get; set; } = "{}";

        /// <summary>
        /// Nullable so that an omitted key stays null and is not confused with an id or status of
        /// 0.
        /// </summary>
        [JsonPropertyName("mount_control_id")] public long? MountControlId { get; set; }
        [JsonPropertyName("active_status")] public int? ActiveStatus { get; set; }
        [JsonPropertyName("variant_color_index")] public int VariantColorIndex { get; set; }
        [JsonPropertyName("mengying_theme_id")] public int MengyingThemeId { get; set; }
        [JsonPropertyName("child_jinyi_shape_id")] public int ChildJinyiShapeId { get; set; }
        [JsonPropertyName("has_accessory")] public bool HasAccessory { get; set; }
        [JsonPropertyName("accessory_color_index")] public int AccessoryColorIndex { get; set; }

        [JsonPropertyName("level")] public int Level { get; set; }
        /// <summary>
        /// Non-nullable, so an omitted value reads as 0. In contrast, ActiveByCharacterId below is
        /// nullable and reads as null.
        /// </summary>
        [JsonPropertyName("carried_by_character_id")] public long CarriedByCharacterId { get; set; }
        [JsonPropertyName("storage_page_index")] public int StoragePageIndex { get; set; }
        [JsonPropertyName("active_by_character_id")] public long? ActiveByCharacterId { get; set; }

        [JsonPropertyName("attack_potential")] public int AttackPotential { get; set; }
        [JsonPropertyName("defense_potential")] public int DefensePotential { get; set; }
        [JsonPropertyName("hp_potential")] public int HpPotential { get; set; }
        [JsonPropertyName("mp_potential")] public int MpPotential { get; set; }
        [JsonPropertyName("speed_potential")] public int SpeedPotential { get; set; }
        [JsonPropertyName("dodge_potential")] public int DodgePotential { get; set; }

        [JsonPropertyName("growth")] public double Growth { get; set; }

        [JsonPropertyName("constitution")] public int Constitution { get; set; }
        [JsonPropertyName("magic")] public int Magic { get; set; }
        [JsonPropertyName("strength")] public int Strength { get; set; }
        [JsonPropertyName("stamina")] public int Stamina { get; set; }
        [JsonPropertyName("agility")] public int Agility { get; set; }

        [JsonPropertyName("max_hp")] public int MaxHp { get; set; }
        [JsonPropertyName("max_mp")] public int MaxMp { get; set; }
        [JsonPropertyName("current_hp")] public int CurrentHp { get; set; }
        [JsonPropertyName("current_mp")] public int CurrentMp { get; set; }
        [JsonPropertyName("damage")] public int Damage { get; set; }
        [JsonPropertyName("defense")] public int Defense { get; set; }
        [JsonPropertyName("magic_power")] public int MagicPower { get; set; }
        [JsonPropertyName("magic_damage")] public int MagicDamage { get; set; }
        [JsonPropertyName("magic_defense")] public int MagicDefense { get; set; }
        [JsonPropertyName("speed")] public int Speed { get; set; }
        [JsonPropertyName("battle_speed")] public int BattleSpeed { get; set; }

        [JsonPropertyName("potential")] public int Potential { get; set; }
        [JsonPropertyName("loyalty")] public int Loyalty { get; set; }
        [JsonPropertyName("lifespan")] public int Lifespan { get; set; }

        [JsonPropertyName("current_exp")] public long CurrentExp { get; set; }
        [JsonPropertyName("max_exp")] public long MaxExp { get; set; }

        [JsonPropertyName("unlocked_slots")] public int UnlockedSlots { get; set; }
        [JsonPropertyName("skill_slot_hard_cap")] public int SkillSlotHardCap { get; set; }

        /// <summary>
        /// WhenWritingNull drops the "model_view" key from serialized output whenever no view is
        /// attached, keeping payloads without one smaller. Reading still accepts the key when it is
        /// present.
        /// </summary>
        [JsonPropertyName("model_view")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ModelEntityViewDto? ModelView { get; set; }
    }

    /// <summary>
    /// SetActive chooses the direction of the change, so one request type serves both setting and
    /// clearing the flag for the given pet and character.
    /// </summary>
    public class SetActivePetRequestDto
    {
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("set_active")] public bool SetActive { get; set; }
    }

    public class LevelUpPetRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("target_account_id")] public long TargetAccountId { get; set; }
        /// <summary>
        /// Defaults to 1, so a request that omits "levels" asks for a single level rather than
        /// zero.
        /// </summary>
        [JsonPropertyName("levels")] public int Levels { get; set; } = 1;
    }

    public class PetSkillRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("skill_id")] public int SkillId { get; set; }
        [JsonPropertyName("skill_name")] public string SkillName { get; set; } = "";
        /// <summary>
        /// Add selects adding versus removing, so one shape covers both operations. SourceType has
        /// no default and is null when omitted, unlike SkillName, which is empty.
        /// </summary>
        [JsonPropertyName("source_type")] public string SourceType { get; set; }
        [JsonPropertyName("add")] public bool Add { get; set; }
        [JsonPropertyName("target_account_id")] public long TargetAccountId { get; set; }
    }

    public class ReleasePetRequestDto
    {
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
    }

    public class PetRefineRequestDto
    {
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        /// <summary>
        /// -1 is the default for both page and slot, so an omitted value is distinct from 0.
        /// </summary>
        [JsonPropertyName("stone_page")] public int StonePage { get; set; } = -1;
        [JsonPropertyName("stone_slot")] public int StoneSlot { get; set; } = -1;
    }

    public class PetEquipRequestDto
    {
        [JsonPropertyName("pet_id")] public long PetId { get; set; }

        /// <summary>
        /// Same -1 default as the refine request, so a missing bag position does not silently read
        /// as page 0, slot 0.
        /// </summary>
        [JsonPropertyName("bag_page")] public int BagPage { get; set; } = -1;
        [JsonPropertyName("bag_slot")] public int BagSlot { get; set; } = -1;

        /// <summary>
        /// Nullable, so a sender may leave these out entirely and the receiver sees null rather
        /// than 0.
        /// </summary>
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
    }

    /// <summary>
    /// Besides the outcome and Reason, the response repeats the pet's equipment strings, accessory
    /// fields and an InventoryDto. This lets the receiver refresh both the pet and the bag from one
    /// message.
    /// </summary>
    public class PetEquipResponseDto
    {
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")] public string Reason { get; set; }
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        /// <summary>
        /// These equipment strings have no "{}" initializer here, so they are null when the
        /// response omits them. Parse them with a null check, unlike the fields of PetListItemDto.
        /// </summary>
        [JsonPropertyName("equip_slots")] public string EquipSlotsJson { get; set; }
        [JsonPropertyName("equip_items")] public string EquipItemsJson { get; set; }
        [JsonPropertyName("equip_uid_refs")] public string EquipUidRefsJson { get; set; }
        [JsonPropertyName("has_accessory")] public bool HasAccessory { get; set; }
        [JsonPropertyName("accessory_color_index")] public int AccessoryColorIndex { get; set; }
        [JsonPropertyName("inventory")] public InventoryDto Inventory { get; set; }
    }

    public class PetUnequipRequestDto
    {
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        [JsonPropertyName("slot_no")] public int SlotNo { get; set; }
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
    }

    /// <summary>
    /// Carries the same keys and types as PetEquipResponseDto, but as a separate class. A field
    /// added to one is not added to the other.
    /// </summary>
    public class PetUnequipResponseDto
    {
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")] public string Reason { get; set; }
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        [JsonPropertyName("equip_slots")] public string EquipSlotsJson { get; set; }
        [JsonPropertyName("equip_items")] public string EquipItemsJson { get; set; }
        [JsonPropertyName("equip_uid_refs")] public string EquipUidRefsJson { get; set; }
        [JsonPropertyName("has_accessory")] public bool HasAccessory { get; set; }
        [JsonPropertyName("accessory_color_index")] public int AccessoryColorIndex { get; set; }
        [JsonPropertyName("inventory")] public InventoryDto Inventory { get; set; }
    }

    /// <summary>
    /// Sealed and logic-free. Success and Reason report the outcome, and PotentialRemaining is sent
    /// beside the two attribute blocks.
    /// </summary>
    public sealed class PreviewPetAttrResponseDto
    {
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")] public string Reason { get; set; }
        [JsonPropertyName("request_seq")] public long RequestSeq { get; set; }
        [JsonPropertyName("pet_id")] public long PetId { get; set; }
        [JsonPropertyName("potential_remaining")] public int PotentialRemaining { get; set; }

        /// <summary>
        /// Base and Preview share one type, so the two can be compared field by field.
        /// </summary>
        [JsonPropertyName("base")] public PreviewPetDerivedDto Base { get; set; }
        [JsonPropertyName("preview")] public PreviewPetDerivedDto Preview { get; set; }
    }

    public class PetFusionRequestDto
    {
        [JsonPropertyName("main_pet_id")] public long MainPetId { get; set; }
        [JsonPropertyName("sub_pet_id")] public long SubPetId { get; set; }
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        /// <summary>
        /// Initialized empty, so a fusion request without "chosen_skills" carries an empty list
        /// rather than null.
        /// </summary>
        [JsonPropertyName("chosen_skills")] public List<string> ChosenSkills { get; set; } = new();
    }

    public class PetFusionPreviewRequestDto
    {
        [JsonPropertyName("main_pet_id")] public long MainPetId { get; set; }
        [JsonPropertyName("sub_pet_id")] public long SubPetId { get; set; }
        /// <summary>
        /// Defaults to true, so a preview request that omits "result_is_main" is read as if the
        /// flag were set.
        /// </summary>
        [JsonPropertyName("result_is_main")] public bool ResultIsMain { get; set; } = true;
    }

    public class PetFusionPreviewResponseDto
    {
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")] public string Reason { get; set; }
        [JsonPropertyName("prob_text")] public string ProbText { get; set; }
        [JsonPropertyName("max_attr")] public bool MaxAttr { get; set; }
        [JsonPropertyName("guaranteed_overflow")] public bool GuaranteedOverflow { get; set; }

        /// <summary>
        /// Every list in this response starts empty, so a reply that leaves out any of these keys
        /// still iterates safely. Conflicts holds pairs with an optional winner.
        /// </summary>
        [JsonPropertyName("guaranteed")] public List<string> Guaranteed { get; set; } = new();
        [JsonPropertyName("must_have")] public List<string> MustHave { get; set; } = new();
        [JsonPropertyName("locked")] public List<string> Locked { get; set; } = new();
        [JsonPropertyName("conflicts")] public List<ConflictPairDto> Conflicts { get; set; } = new();
        [JsonPropertyName("rest")] public List<string> Rest { get; set; } = new();
    }

    public class ConflictPairDto
    {
        [JsonPropertyName("a")] public string A { get; set; } = "";
        [JsonPropertyName("b")] public string B { get; set; } = "";
        /// <summary>
        /// No initializer, so Winner is null when the key is missing, while A and B fall back to
        /// empty text.
        /// </summary>
        [JsonPropertyName("winner")] public string Winner { get; set; }
    }

    /// <summary>
    /// Combines a chosen model and build with a bag position, which defaults to -1, and optional
    /// expected item values, which stay null when omitted.
    /// </summary>
    public class PetAcquireRequestDto
    {
        [JsonPropertyName("chosen_model")] public string ChosenModel { get; set; }
        [JsonPropertyName("build")] public string Build { get; set; }

        [JsonPropertyName("bag_page")] public int BagPage { get; set; } = -1;
        [JsonPropertyName("bag_slot")] public int BagSlot { get; set; } = -1;

        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }

        /// <summary>
        /// Free-form string with no default, so it is null when the sender does not include it.
        /// </summary>
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }
}
