/*
 * Holds three groups of wire types: the result of an extended equipment crafting operation, the
 * equipment rack request, slot and state messages, and a flat block of extended combat stats. The
 * crafting and rack types map each property to a snake_case key through JsonPropertyName.
 * ExtendedCombatStatsDto has no attributes and goes out under names set by the serializer options.
 * The rack request starts as a query with Page and Slot at -1 and every Expected* field null, so a
 * caller sets only what an operation uses.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Inventory, Wallet and LifeForge are nullable types from the save DTO namespace and may be
/// absent; Reason, ErrorCode, AffixType and ResultInstanceData have no initializer and stay null
/// when not sent.
/// </summary>
public sealed class EquipCraftExOpResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("destroyed")]
    public bool Destroyed { get; set; }

    [JsonPropertyName("hit_blue_affix")]
    public bool HitBlueAffix { get; set; }

    [JsonPropertyName("proficiency_delta")]
    public int ProficiencyDelta { get; set; }

    [JsonPropertyName("cost_silver")]
    public long CostSilver { get; set; }

    [JsonPropertyName("result_item_id")]
    public int ResultItemId { get; set; }

    [JsonPropertyName("result_instance_data")]
    public string ResultInstanceData { get; set; }

    [JsonPropertyName("affix_type")]
    public string AffixType { get; set; }

    [JsonPropertyName("affix_value")]
    public int AffixValue { get; set; }

    [JsonPropertyName("affix_tier")]
    public int AffixTier { get; set; }

    [JsonPropertyName("inventory")]
    public InventoryDto? Inventory { get; set; }

    [JsonPropertyName("wallet")]
    public WalletDto? Wallet { get; set; }

    [JsonPropertyName("life_forge")]
    public LifeForgeDto? LifeForge { get; set; }

    [JsonPropertyName("error_code")]
    public string ErrorCode { get; set; }

    /// <summary>
    /// Nullable, unlike ResultItemId, so a missing uid reads as null instead of 0.
    /// </summary>
    [JsonPropertyName("result_item_uid")]
    public long? ResultItemUid { get; set; }
}

/// <summary>装备架协议：请求体。</summary>
public sealed class EquipmentRackRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Defaults to the string "query"; other operations are plain strings with no enum check in
    /// this type.
    /// </summary>
    [JsonPropertyName("operation")]
    public string Operation { get; set; } = "query";

    /// <summary>
    /// Page and Slot default to -1 rather than 0, so an unset value is distinct from index 0.
    /// </summary>
    [JsonPropertyName("page")]
    public int Page { get; set; } = -1;

    [JsonPropertyName("slot")]
    public int Slot { get; set; } = -1;

    [JsonPropertyName("set_index")]
    public int SetIndex { get; set; }

    [JsonPropertyName("part")]
    public int Part { get; set; }

    [JsonPropertyName("target_set_index")]
    public int TargetSetIndex { get; set; }

    /// <summary>
    /// The Expected* fields come in three groups (worn, rack, target rack), each with a uid, an
    /// item id and an empty flag; all are nullable, so any the caller does not set stay null.
    /// </summary>
    [JsonPropertyName("expected_uid")]
    public long? ExpectedUid { get; set; }

    [JsonPropertyName("expected_item_id")]
    public int? ExpectedItemId { get; set; }

    [JsonPropertyName("expected_worn_empty")]
    public bool? ExpectedWornEmpty { get; set; }

    [JsonPropertyName("expected_rack_uid")]
    public long? ExpectedRackUid { get; set; }

    [JsonPropertyName("expected_rack_item_id")]
    public int? ExpectedRackItemId { get; set; }

    [JsonPropertyName("expected_rack_empty")]
    public bool? ExpectedRackEmpty { get; set; }

    [JsonPropertyName("expected_target_rack_uid")]
    public long? ExpectedTargetRackUid { get; set; }

    [JsonPropertyName("expected_target_rack_item_id")]
    public int? ExpectedTargetRackItemId { get; set; }

    [JsonPropertyName("expected_target_rack_empty")]
    public bool? ExpectedTargetRackEmpty { get; set; }

    /// <summary>
    /// Optional; stays null unless the caller supplies one.
    /// </summary>
    [JsonPropertyName("request_id")]
    public string? RequestId { get; set; }
}

/// <summary>装备架协议：响应中单槽位数据。</summary>
public sealed class EquipmentRackSlotDto
{
    [JsonPropertyName("set_index")]
    public int SetIndex { get; set; }

    [JsonPropertyName("part")]
    public int Part { get; set; }

    [JsonPropertyName("item_id")]
    public int ItemId { get; set; } = 0;

    [JsonPropertyName("uid")]
    public long Uid { get; set; }

    [JsonPropertyName("bound")]
    public bool Bound { get; set; }

    /// <summary>
    /// Kept as a raw JsonElement, so the instance payload passes through without a typed shape.
    /// </summary>
    [JsonPropertyName("instance_data")]
    public System.Text.Json.JsonElement InstanceData { get; set; }
}

/// <summary>装备架协议：响应状态体。</summary>
public sealed class EquipmentRackStateDto
{
    /// <summary>
    /// SetCount is 6 when the key is absent, and Slots starts as an empty list through the
    /// collection expression.
    /// </summary>
    [JsonPropertyName("set_count")]
    public int SetCount { get; set; } = 6;

    [JsonPropertyName("slots")]
    public List<EquipmentRackSlotDto> Slots { get; set; } = [];

    [JsonPropertyName("snapshot_version")]
    public long SnapshotVersion { get; set; }
}

/// <summary>
/// All eighteen fields are int and carry no JsonPropertyName, so their JSON keys follow the
/// serializer's naming policy rather than fixed strings.
/// </summary>
public sealed class ExtendedCombatStatsDto
{
    public int PiercingLevel { get; set; }
    public int FrenzyLevel { get; set; }
    public int PhysicalCritLevel { get; set; }
    public int SpellCritLevel { get; set; }
    public int AntiPhysicalCritLevel { get; set; }
    public int AntiMagicCritLevel { get; set; }
    public int BlockValue { get; set; }
    public int FixedDamage { get; set; }
    public int SpellDamageResult { get; set; }
    public int SealHitLevel { get; set; }
    public int SealResistLevel { get; set; }
    public int HealingPower { get; set; }
    public int HpRecoverEffect { get; set; }
    public int WeaponDamage { get; set; }
    public int AttackCultivation { get; set; }
    public int MagicCultivation { get; set; }
    public int PhysicalDefenseCultivation { get; set; }
    public int MagicDefenseCultivation { get; set; }
}
