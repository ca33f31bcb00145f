/*
 * Defines the JSON request and response shapes for listing, equipping, unequipping and cultivating
 * fabao and lingbao items, the aura replenish result, and the fly-city list and teleport messages.
 * Each property is tied to a snake_case key with JsonPropertyName, so renaming a C# property
 * leaves the wire format unchanged, while editing an attribute string changes it. Every
 * fabao/lingbao response carries success and reason, then the fabao slot list, the lingbao slot
 * list and the item list, so each result arrives with the full slot and item state. Strings and
 * lists start non-null; the Reason fields are the exception and stay null when the key is absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// One owned fabao or lingbao item as sent to the client, with its identity, kind flag,
/// progression, equip state and the costs of its next steps.
/// </summary>
public sealed class FaBaoLingBaoItemDto
{
    /// <summary>
    /// The long key that the equip, unequip and cultivate requests send back in their Uid field to
    /// pick this item.
    /// </summary>
    [JsonPropertyName("uid")]
    public long Uid { get; set; }

    [JsonPropertyName("item_id")]
    public int ItemId { get; set; }

    /// <summary>
    /// Tells the two kinds apart within the single shared Items list.
    /// </summary>
    [JsonPropertyName("is_lingbao")]
    public bool IsLingBao { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("desc")]
    public string Desc { get; set; } = string.Empty;

    [JsonPropertyName("tier")]
    public int Tier { get; set; }

    [JsonPropertyName("is_passive")]
    public bool IsPassive { get; set; }

    /// <summary>
    /// Level runs up to MaxLevel, and Aura runs up to MaxAura further down.
    /// </summary>
    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("max_level")]
    public int MaxLevel { get; set; }

    [JsonPropertyName("realm")]
    public int Realm { get; set; }

    [JsonPropertyName("aura")]
    public int Aura { get; set; }

    [JsonPropertyName("max_aura")]
    public int MaxAura { get; set; }

    [JsonPropertyName("realm_name")]
    public string RealmName { get; set; } = string.Empty;

    [JsonPropertyName("source")]
    public string Source { get; set; } = string.Empty;

    [JsonPropertyName("school_limit")]
    public string SchoolLimit { get; set; } = string.Empty;

    /// <summary>
    /// IsEquipped and EquippedSlot travel together; EquippedSlot is an int, so an unequipped item
    /// still carries a number (0 if the payload omits it).
    /// </summary>
    [JsonPropertyName("is_equipped")]
    public bool IsEquipped { get; set; }

    [JsonPropertyName("equipped_slot")]
    public int EquippedSlot { get; set; }

    [JsonPropertyName("required_char_level")]
    public int RequiredCharLevel { get; set; }

    /// <summary>
    /// The costs are long, the same as the long CharacterExp and AccountSilver balances in the list
    /// response, so the costs can be checked against those balances without narrowing.
    /// </summary>
    [JsonPropertyName("upgrade_exp_cost")]
    public long UpgradeExpCost { get; set; }

    [JsonPropertyName("upgrade_silver_cost")]
    public long UpgradeSilverCost { get; set; }

    /// <summary>
    /// Price of a single aura point, kept as a long like the other silver amounts.
    /// </summary>
    [JsonPropertyName("replenish_silver_per_aura")]
    public long ReplenishSilverPerAura { get; set; }

    /// <summary>被动数值摘要（展示给玩家的文案）。</summary>
    [JsonPropertyName("passive_stat_summary")]
    public string PassiveStatSummary { get; set; } = string.Empty;
}

/// <summary>
/// Only the character id is sent; the list response returns the whole collection in one message.
/// </summary>
public sealed class GetFaBaoLingBaoListRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}

/// <summary>
/// Besides the slots and items, it carries the character's exp and the account's silver, which the
/// items' upgrade costs can be set against.
/// </summary>
public sealed class GetFaBaoLingBaoListResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    /// <summary>
    /// Has no initializer, so it is null unless the payload includes the key.
    /// </summary>
    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("character_exp")]
    public long CharacterExp { get; set; }

    [JsonPropertyName("account_silver")]
    public long AccountSilver { get; set; }

    [JsonPropertyName("fabao_slots")]
    public List<FaBaoLingBaoSlotDto> FaBaoSlots { get; set; } = new();

    [JsonPropertyName("lingbao_slots")]
    public List<FaBaoLingBaoSlotDto> LingBaoSlots { get; set; } = new();

    [JsonPropertyName("items")]
    public List<FaBaoLingBaoItemDto> Items { get; set; } = new();
}

/// <summary>
/// Names the item by Uid and the target Slot.
/// </summary>
public sealed class EquipFaBaoLingBaoRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("uid")]
    public long Uid { get; set; }

    [JsonPropertyName("slot")]
    public int Slot { get; set; }

    /// <summary>
    /// Nullable, so a request can leave the kind unset (null) instead of sending false.
    /// </summary>
    [JsonPropertyName("is_lingbao")]
    public bool? IsLingBao { get; set; }
}

/// <summary>
/// Echoes the slot and kind the item ended up in, followed by the refreshed lists.
/// </summary>
public sealed class EquipFaBaoLingBaoResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("equipped_slot")]
    public int EquippedSlot { get; set; }

    [JsonPropertyName("is_lingbao")]
    public bool IsLingBao { get; set; }

    [JsonPropertyName("fabao_slots")]
    public List<FaBaoLingBaoSlotDto> FaBaoSlots { get; set; } = new();

    [JsonPropertyName("lingbao_slots")]
    public List<FaBaoLingBaoSlotDto> LingBaoSlots { get; set; } = new();

    [JsonPropertyName("items")]
    public List<FaBaoLingBaoItemDto> Items { get; set; } = new();
}

/// <summary>
/// Mirrors the equip request with the roles swapped: here Slot and IsLingBao are plain values and
/// Uid is the optional one.
/// </summary>
public sealed class UnequipFaBaoLingBaoRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("slot")]
    public int Slot { get; set; }

    [JsonPropertyName("is_lingbao")]
    public bool IsLingBao { get; set; }

    [JsonPropertyName("uid")]
    public long? Uid { get; set; }
}

public sealed class UnequipFaBaoLingBaoResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("fabao_slots")]
    public List<FaBaoLingBaoSlotDto> FaBaoSlots { get; set; } = new();

    [JsonPropertyName("lingbao_slots")]
    public List<FaBaoLingBaoSlotDto> LingBaoSlots { get; set; } = new();

    [JsonPropertyName("items")]
    public List<FaBaoLingBaoItemDto> Items { get; set; } = new();
}

public sealed class CultivateFaBaoLingBaoRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("uid")]
    public long Uid { get; set; }

    /// <summary>
    /// Defaults to 1, so a payload without levels asks for one level.
    /// </summary>
    [JsonPropertyName("levels")]
    public int Levels { get; set; } = 1;

    /// <summary>
    /// OperationId and ExpectedLevel are optional and are null when not sent.
    /// </summary>
    [JsonPropertyName("operation_id")]
    public string? OperationId { get; set; }

    [JsonPropertyName("expected_level")]
    public int? ExpectedLevel { get; set; }
}

/// <summary>
/// Reports the new level and realm, the exp and silver spent and left, and the updated item, which
/// is nullable and may be absent.
/// </summary>
public sealed class CultivateFaBaoLingBaoResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("item")]
    public FaBaoLingBaoItemDto? Item { get; set; }

    [JsonPropertyName("new_level")]
    public int NewLevel { get; set; }

    [JsonPropertyName("new_realm")]
    public int NewRealm { get; set; }

    [JsonPropertyName("exp_spent")]
    public long ExpSpent { get; set; }

    [JsonPropertyName("silver_spent")]
    public long SilverSpent { get; set; }

    [JsonPropertyName("remaining_exp")]
    public long RemainingExp { get; set; }

    [JsonPropertyName("remaining_silver")]
    public long RemainingSilver { get; set; }

    [JsonPropertyName("fabao_slots")]
    public List<FaBaoLingBaoSlotDto> FaBaoSlots { get; set; } = new();

    [JsonPropertyName("lingbao_slots")]
    public List<FaBaoLingBaoSlotDto> LingBaoSlots { get; set; } = new();

    [JsonPropertyName("items")]
    public List<FaBaoLingBaoItemDto> Items { get; set; } = new();
}

/// <summary>
/// Reports the aura gained, the new aura total, and the silver spent and remaining; like the
/// cultivate response, its Item may be null.
/// </summary>
public sealed class ReplenishFaBaoAuraResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("item")]
    public FaBaoLingBaoItemDto? Item { get; set; }

    [JsonPropertyName("aura_gained")]
    public int AuraGained { get; set; }

    [JsonPropertyName("new_aura")]
    public int NewAura { get; set; }

    [JsonPropertyName("silver_spent")]
    public long SilverSpent { get; set; }

    [JsonPropertyName("remaining_silver")]
    public long RemainingSilver { get; set; }

    [JsonPropertyName("fabao_slots")]
    public List<FaBaoLingBaoSlotDto> FaBaoSlots { get; set; } = new();

    [JsonPropertyName("lingbao_slots")]
    public List<FaBaoLingBaoSlotDto> LingBaoSlots { get; set; } = new();

    [JsonPropertyName("items")]
    public List<FaBaoLingBaoItemDto> Items { get; set; } = new();
}

/// <summary>
/// Has no fields, so it serializes as an empty JSON object.
/// </summary>
public sealed class FlyCityListRequestDto
{
}

public sealed class FlyCityListResponseDto
{
    [JsonPropertyName("cities")]
    public List<FlyCityDto> Cities { get; set; } = new();
}

/// <summary>
/// Slot starts as a new ItemSlotRefDto instead of null, so a request built without it still has a
/// slot object to serialize.
/// </summary>
public sealed class FlyTalismanTeleportRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();

    [JsonPropertyName("city_index")]
    public int CityIndex { get; set; }
}
