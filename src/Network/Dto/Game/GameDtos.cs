/*
 * Plain data carriers for game requests and responses, serialized with System.Text.Json under the
 * snake_case keys given by each JsonPropertyName attribute. They hold no logic: each request class
 * is filled in by a caller and serialized, and each response class is populated from received
 * JSON. One group covers a catalog of perform effects and equipping them into cast and attack
 * slots. The rest covers pet operations such as using items and skill books, unlocking slots,
 * locking skills, cultivation ops, granting and listing pets. When a key is missing, a property
 * keeps its initializer, so defaults below decide what "absent" looks like.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// One catalog entry; its string and list properties start as "" or an empty list, so a payload
/// that omits them leaves no null to check, unless the JSON explicitly sends null.
/// </summary>
public sealed class PerformEffectItemDto
{
    [JsonPropertyName("sid")]
    public int Sid { get; set; }
    [JsonPropertyName("base_sid")]
    public int BaseSid { get; set; }
    [JsonPropertyName("name")]
    public string Name { get; set; } = "";
    [JsonPropertyName("item_id")]
    public int ItemId { get; set; }
    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [JsonPropertyName("icon50_sha256")]
    public string Icon50Sha256 { get; set; } = "";

    [JsonPropertyName("icon120_sha256")]
    public string Icon120Sha256 { get; set; } = "";

    [JsonPropertyName("follow_parent")]
    public bool FollowParent { get; set; }
    /// <summary>
    /// Related entries are referenced by sid rather than nested, so a reader resolves them against
    /// the other items in the same catalog lists.
    /// </summary>
    [JsonPropertyName("children_sids")]
    public List<int> ChildrenSids { get; set; } = new();

    /// <summary>
    /// Three separate layer lists are kept; an entry may fill any subset, and each omitted list
    /// stays empty rather than null.
    /// </summary>
    [JsonPropertyName("layers")]
    public List<PerformEffectLayerDto> Layers { get; set; } = new();

    [JsonPropertyName("enemy_layers")]
    public List<PerformEffectLayerDto> EnemyLayers { get; set; } = new();

    [JsonPropertyName("allied_layers")]
    public List<PerformEffectLayerDto> AlliedLayers { get; set; } = new();

    /// <summary>
    /// Unlike the other strings here, DuoGroup and DuoRole have no initializer and remain null when
    /// the keys are absent.
    /// </summary>
    [JsonPropertyName("duo_group")]
    public string DuoGroup { get; set; }
    [JsonPropertyName("duo_role")]
    public string DuoRole { get; set; }
    [JsonPropertyName("is_new")]
    public bool IsNew { get; set; }
    [JsonPropertyName("early_ticks")]
    public int EarlyTicks { get; set; }
}

/// <summary>
/// Catalog reply. Reason is null unless sent, and both equipped slots are null when the server
/// omits them, so callers must check before reading Sid, Hue or HsIndex.
/// </summary>
public sealed class GetPerformEffectCatalogResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("reason")]
    public string Reason { get; set; }
    [JsonPropertyName("equipped_cast")]
    public EquippedPerformEffectSlotDto EquippedCast { get; set; }
    [JsonPropertyName("equipped_attack")]
    public EquippedPerformEffectSlotDto EquippedAttack { get; set; }
    [JsonPropertyName("saturation_levels")]
    public List<PerformEffectSaturationLevelDto> SaturationLevels { get; set; } = new();
    [JsonPropertyName("cast_effects")]
    public List<PerformEffectItemDto> CastEffects { get; set; } = new();
    [JsonPropertyName("attack_effects")]
    public List<PerformEffectItemDto> AttackEffects { get; set; } = new();
}

/// <summary>
/// Hue and HsIndex default to 0 like Sid, so a slot object received without them reads the same as
/// an explicit zero.
/// </summary>
public sealed class EquippedPerformEffectSlotDto
{
    [JsonPropertyName("sid")]
    public int Sid { get; set; }
    [JsonPropertyName("hue")]
    public int Hue { get; set; }
    [JsonPropertyName("hs_index")]
    public int HsIndex { get; set; }
}

/// <summary>
/// Slot is a free string matched against slot names elsewhere, and it defaults to "".
/// </summary>
public sealed class SetPerformEffectEquipRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    [JsonPropertyName("slot")]
    public string Slot { get; set; } = "";
    /// <summary>
    /// Nullable so a request can carry no sid at all, which is distinct from sending sid 0.
    /// </summary>
    [JsonPropertyName("sid")]
    public int? Sid { get; set; }
    [JsonPropertyName("hue")]
    public int Hue { get; set; }
    [JsonPropertyName("hs_index")]
    public int HsIndex { get; set; }
}

public sealed class PetCatalogRequestDto
{
    /// <summary>
    /// Nullable and unset by default, so a request can omit any previously held hash.
    /// </summary>
    [JsonPropertyName("client_hash")]
    public string? ClientHash { get; set; }
}

public class UseSkillBookRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    [JsonPropertyName("book_page")]
    public int BookPage { get; set; }
    [JsonPropertyName("book_slot")]
    public int BookSlot { get; set; }
    /// <summary>
    /// No initializer, so it is null unless the caller sets it.
    /// </summary>
    [JsonPropertyName("designated_replace")]
    public string DesignatedReplace { get; set; }
}

public class UnlockSlotRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    [JsonPropertyName("soul_page")]
    public int SoulPage { get; set; }
    [JsonPropertyName("soul_slot")]
    public int SoulSlot { get; set; }
}

public class GoldWaterRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    [JsonPropertyName("water_page")]
    public int WaterPage { get; set; }
    [JsonPropertyName("water_slot")]
    public int WaterSlot { get; set; }
}

/// <summary>
/// Used for item use on a pet, and possibly re-sent after a response asks for a pick or a conflict
/// confirmation.
/// </summary>
public class PetUseItemRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    /// <summary>
    /// Page and slot default to -1 rather than 0, so an unset coordinate cannot be mistaken for
    /// page 0, slot 0.
    /// </summary>
    [JsonPropertyName("item_page")]
    public int ItemPage { get; set; } = -1;
    [JsonPropertyName("item_slot")]
    public int ItemSlot { get; set; } = -1;
    /// <summary>
    /// Both expectations are nullable so the caller may send either, both or neither alongside the
    /// bag coordinates.
    /// </summary>
    [JsonPropertyName("expected_uid")]
    public long? ExpectedUid { get; set; }
    [JsonPropertyName("expected_item_id")]
    public int? ExpectedItemId { get; set; }
    [JsonPropertyName("designated_replace")]
    public string DesignatedReplace { get; set; }
    /// <summary>
    /// Null by default, not an empty list, so "not sent" and "sent empty" stay distinguishable.
    /// </summary>
    [JsonPropertyName("target_skills")]
    public List<string> TargetSkills { get; set; }
    [JsonPropertyName("confirm_conflict")]
    public bool ConfirmConflict { get; set; }
    [JsonPropertyName("request_id")]
    public string RequestId { get; set; }
}

/// <summary>
/// When NeedPick or NeedConflictConfirm is true, ConflictWith, SoulName and Locked carry what the
/// caller needs to build the follow-up request with TargetSkills or ConfirmConflict set.
/// </summary>
public class PetUseItemResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("reason")]
    public string Reason { get; set; }
    [JsonPropertyName("need_pick")]
    public bool NeedPick { get; set; }
    [JsonPropertyName("need_conflict_confirm")]
    public bool NeedConflictConfirm { get; set; }
    [JsonPropertyName("conflict_with")]
    public string ConflictWith { get; set; }
    [JsonPropertyName("soul_name")]
    public string SoulName { get; set; }
    [JsonPropertyName("pet_destroyed")]
    public bool PetDestroyed { get; set; }
    [JsonPropertyName("pet_changed")]
    public bool PetChanged { get; set; }
    /// <summary>
    /// Locked stays null when absent, while Skills below starts empty.
    /// </summary>
    [JsonPropertyName("locked")]
    public List<string> Locked { get; set; }
    [JsonPropertyName("sfx")]
    public string Sfx { get; set; }
    [JsonPropertyName("inventory")]
    public Lordemex.SharedLogic.Network.Dto.Save.InventoryDto Inventory { get; set; }
    [JsonPropertyName("skills")]
    public List<string> Skills { get; set; } = new();
}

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
/// Op selects the operation and defaults to ""; the nullable fields that follow are optional
/// extras, and each one is left null when a request does not set it.
/// </summary>
public class PetCultivateExOpRequestDto
{
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    [JsonPropertyName("op")]
    public string Op { get; set; } = "";
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    /// <summary>
    /// Same -1 default as PetUseItemRequestDto so an unset bag coordinate is not read as slot 0.
    /// </summary>
    [JsonPropertyName("item_page")]
    public int ItemPage { get; set; } = -1;
    [JsonPropertyName("item_slot")]
    public int ItemSlot { get; set; } = -1;
    [JsonPropertyName("replace")]
    public bool Replace { get; set; }
    [JsonPropertyName("school")]
    public string? School { get; set; }
    [JsonPropertyName("model")]
    public string? Model { get; set; }
    [JsonPropertyName("growth_path")]
    public List<int>? GrowthPath { get; set; }
    [JsonPropertyName("book_slots")]
    public List<BagSlotCoordDto>? BookSlots { get; set; }
    [JsonPropertyName("inner_pill_name")]
    public string? InnerPillName { get; set; }
    [JsonPropertyName("inner_pill_tier")]
    public string? InnerPillTier { get; set; }
    /// <summary>
    /// Nullable so that index 0 can be sent as a real choice while null means no index was given.
    /// </summary>
    [JsonPropertyName("replace_slot_index")]
    public int? ReplaceSlotIndex { get; set; }
}

/// <summary>
/// All optional reference fields are nullable and default to null, so callers must null-check
/// Inventory, Skills and the rest for the op that was run.
/// </summary>
public class PetCultivateExOpResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
    [JsonPropertyName("op")]
    public string? Op { get; set; }
    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
    [JsonPropertyName("inventory")]
    public Lordemex.SharedLogic.Network.Dto.Save.InventoryDto? Inventory { get; set; }

    [JsonPropertyName("model")]
    public string? Model { get; set; }
    [JsonPropertyName("granted_item_json")]
    public string? GrantedItemJson { get; set; }

    [JsonPropertyName("trait")]
    public string? Trait { get; set; }
    /// <summary>
    /// Chances are plain ints and read 0 when absent, which cannot be told apart from an explicit
    /// 0.
    /// </summary>
    [JsonPropertyName("trait_chance")]
    public int TraitChance { get; set; }
    [JsonPropertyName("pending_trait")]
    public string? PendingTrait { get; set; }
    [JsonPropertyName("pending_trait_chance")]
    public int PendingTraitChance { get; set; }
    [JsonPropertyName("tier")]
    public string? Tier { get; set; }
    [JsonPropertyName("strength_band")]
    public string? StrengthBand { get; set; }

    [JsonPropertyName("skills")]
    public List<string>? Skills { get; set; }

    [JsonPropertyName("inner_pill_name")]
    public string? InnerPillName { get; set; }
    [JsonPropertyName("inner_pill_tier")]
    public string? InnerPillTier { get; set; }

    [JsonPropertyName("advance_spirit")]
    public int AdvanceSpirit { get; set; }
    [JsonPropertyName("advance_elixir_count")]
    public int AdvanceElixirCount { get; set; }
    [JsonPropertyName("advance_yijingdan_count")]
    public int AdvanceYiJingDanCount { get; set; }
    /// <summary>
    /// Inner pill data arrives as a raw JSON string that the caller must parse separately.
    /// </summary>
    [JsonPropertyName("inner_pills_json")]
    public string? InnerPillsJson { get; set; }
    [JsonPropertyName("is_advanced")]
    public bool IsAdvanced { get; set; }
}

public class GrantPetRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    [JsonPropertyName("model")]
    public string Model { get; set; } = "";
    /// <summary>
    /// Kind is pre-filled with a fixed non-empty literal, so a grant request sends that value
    /// unless the caller overwrites it.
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
    /// False by default, so a request lists without storage unless this is set.
    /// </summary>
    [JsonPropertyName("include_storage")]
    public bool IncludeStorage { get; set; }
}
