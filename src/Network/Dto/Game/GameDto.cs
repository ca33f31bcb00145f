/*
 * Defines the JSON wire contracts for bag, equipment, forging, repair, gem, identification,
 * conversion, trait-transfer and equipment-extension requests, plus two response shapes. Each
 * property is bound to a snake_case JSON name through JsonPropertyName, so C# names can be renamed
 * freely but the string literals must match the other side exactly. The classes hold no logic: a
 * caller fills a request, System.Text.Json turns it into JSON, and replies are read back into the
 * response classes. Many coordinate fields default to -1 and most expected values are nullable, so
 * an omitted value stays distinguishable from zero.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    // ============ 背包/装备管理请求 ============

    public sealed class ClearBagRequestDto { }

    /// <summary>装备穿戴请求</summary>
    public sealed class EquipItemRequestDto
    {
        /// <summary>
        /// CharacterId, PageIndex and SlotIndex have no initializers, so a JSON body that omits
        /// them yields 0. This differs from the -1 defaults used by most later requests, meaning a
        /// missing page or slot here reads as page 0, slot 0.
        /// </summary>
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("page_index")] public int PageIndex { get; set; }
        [JsonPropertyName("slot_index")] public int SlotIndex { get; set; }
        /// <summary>
        /// Both expected values are nullable. When the JSON leaves them out they stay null rather
        /// than 0, which keeps "no expectation stated" apart from an item id or uid of 0.
        /// </summary>
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
    }

    /// <summary>脱装请求</summary>
    public sealed class UnequipItemRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("equip_slot")] public int EquipSlot { get; set; }
        /// <summary>
        /// -1 is what these two coordinates keep when the JSON omits them. Because it is negative,
        /// it never collides with index 0 or any other non-negative index.
        /// </summary>
        [JsonPropertyName("target_page")] public int TargetPage { get; set; } = -1;
        [JsonPropertyName("target_slot")] public int TargetSlot { get; set; } = -1;
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
    }

    /// <summary>扔物品请求</summary>
    public sealed class DiscardItemRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        /// <summary>
        /// The request carries IsWorn alongside both a bag locator (page/slot) and an equipped-slot
        /// locator. EquipSlot defaults to 0 while page and slot default to -1, so an omitted
        /// EquipSlot cannot be told apart from slot 0.
        /// </summary>
        [JsonPropertyName("is_worn")] public bool IsWorn { get; set; }
        [JsonPropertyName("page_index")] public int PageIndex { get; set; } = -1;
        [JsonPropertyName("slot_index")] public int SlotIndex { get; set; } = -1;
        [JsonPropertyName("equip_slot")] public int EquipSlot { get; set; }
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
        /// <summary>
        /// Unlike the equip and unequip requests, discarding can also state an expected quantity.
        /// It is nullable like the other expected values, so a missing count stays null.
        /// </summary>
        [JsonPropertyName("expected_item_count")] public int? ExpectedItemCount { get; set; }
    }

    /// <summary>移动物品请求</summary>
    public sealed class MoveItemRequestDto
    {
        /// <summary>
        /// No character id is carried here. All four coordinates default to 0 rather than -1, so an
        /// omitted coordinate reads as page or slot 0.
        /// </summary>
        [JsonPropertyName("from_page")] public int FromPage { get; set; }
        [JsonPropertyName("from_slot")] public int FromSlot { get; set; }
        [JsonPropertyName("to_page")] public int ToPage { get; set; }
        [JsonPropertyName("to_slot")] public int ToSlot { get; set; }
        /// <summary>
        /// The expectations cover both ends of the move: the source item, and either the item at
        /// the destination or, through ExpectedToEmpty, that the destination is empty. A null
        /// ExpectedToEmpty means nothing was stated, which is distinct from false.
        /// </summary>
        [JsonPropertyName("expected_from_uid")] public long? ExpectedFromUid { get; set; }
        [JsonPropertyName("expected_from_item_id")] public int? ExpectedFromItemId { get; set; }
        [JsonPropertyName("expected_to_uid")] public long? ExpectedToUid { get; set; }
        [JsonPropertyName("expected_to_item_id")] public int? ExpectedToItemId { get; set; }
        [JsonPropertyName("expected_to_empty")] public bool? ExpectedToEmpty { get; set; }
        /// <summary>
        /// RequestId is a plain string with no default, so it is null whenever the JSON omits it.
        /// </summary>
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

    /// <summary>
    /// Result envelope with Success and Reason. Character, Inventory and Wallet are reference types
    /// that stay null when the JSON omits them, so readers must null-check before using them.
    /// </summary>
    public sealed class EquipItemResponseDto
    {
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")]  public string Reason { get; set; }
        [JsonPropertyName("character")] public CharacterDto Character { get; set; }
        [JsonPropertyName("inventory")] public InventoryDto Inventory { get; set; }
        [JsonPropertyName("wallet")] public WalletDto Wallet { get; set; }
        /// <summary>
        /// Gained is a non-nullable long, so an absent value reads as 0. Sfx is a free-form string
        /// that is null when absent.
        /// </summary>
        [JsonPropertyName("gained")] public long Gained { get; set; }
        [JsonPropertyName("sfx")] public string Sfx { get; set; }
    }

    // ============ 锻造请求/响应 ============

    /// <summary>锻造/强化装备请求</summary>
    public sealed class ForgeEquipRequestDto
    {
        /// <summary>
        /// One request type serves both forging and enhancing, selected by the Enhance flag.
        /// TemplateId and SubClass have no sentinel default and read as 0 when omitted.
        /// </summary>
        [JsonPropertyName("enhance")] public bool Enhance { get; set; }
        [JsonPropertyName("template_id")] public int TemplateId { get; set; }
        [JsonPropertyName("sub_class")] public int SubClass { get; set; }
        /// <summary>
        /// Two material cells, a book and an iron, are each located by page/slot with -1 defaults.
        /// Each cell has its own uid and item-id expectation pair.
        /// </summary>
        [JsonPropertyName("book_page")] public int BookPage { get; set; } = -1;
        [JsonPropertyName("book_slot")] public int BookSlot { get; set; } = -1;
        [JsonPropertyName("iron_page")] public int IronPage { get; set; } = -1;
        [JsonPropertyName("iron_slot")] public int IronSlot { get; set; } = -1;
        [JsonPropertyName("expected_book_uid")] public long? ExpectedBookUid { get; set; }
        [JsonPropertyName("expected_book_item_id")] public int? ExpectedBookItemId { get; set; }
        [JsonPropertyName("expected_iron_uid")] public long? ExpectedIronUid { get; set; }
        [JsonPropertyName("expected_iron_item_id")] public int? ExpectedIronItemId { get; set; }
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

    // ============ 修复装备 ============

    /// <summary>修复装备请求。背包定位装备(equip_page/slot) + 宝珠(pearl_page/slot)，expected uid+item_id 双报校验；request_id 幂等。</summary>
    public sealed class RepairEquipRequestDto
    {
        /// <summary>
        /// No character id is carried here, unlike the equip, unequip and discard requests. Any
        /// coordinate left out keeps -1.
        /// </summary>
        [JsonPropertyName("equip_page")] public int EquipPage { get; set; } = -1;
        [JsonPropertyName("equip_slot")] public int EquipSlot { get; set; } = -1;
        [JsonPropertyName("pearl_page")] public int PearlPage { get; set; } = -1;
        [JsonPropertyName("pearl_slot")] public int PearlSlot { get; set; } = -1;
        /// <summary>
        /// Each of the two cells gets its own nullable uid and item-id pair, so either side can be
        /// checked independently or left unstated.
        /// </summary>
        [JsonPropertyName("expected_equip_uid")] public long? ExpectedEquipUid { get; set; }
        [JsonPropertyName("expected_equip_item_id")] public int? ExpectedEquipItemId { get; set; }
        [JsonPropertyName("expected_pearl_uid")] public long? ExpectedPearlUid { get; set; }
        [JsonPropertyName("expected_pearl_item_id")] public int? ExpectedPearlItemId { get; set; }
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

    // ============ 宝石 ============

    /// <summary>宝石合成请求。报两颗宝石格；request_id 幂等。</summary>
    public sealed class GemSynthesizeRequestDto
    {
        /// <summary>
        /// Pairs 1 and 2 locate the two gems. Each coordinate keeps -1 if omitted.
        /// </summary>
        [JsonPropertyName("page1")] public int Page1 { get; set; } = -1;
        [JsonPropertyName("slot1")] public int Slot1 { get; set; } = -1;
        [JsonPropertyName("page2")] public int Page2 { get; set; } = -1;
        [JsonPropertyName("slot2")] public int Slot2 { get; set; } = -1;
        /// <summary>
        /// Only the first gem carries uid and item-id expectations; this contract has no
        /// expectation fields for the second cell.
        /// </summary>
        [JsonPropertyName("expected_uid1")] public long? ExpectedUid1 { get; set; }
        [JsonPropertyName("expected_item_id1")] public int? ExpectedItemId1 { get; set; }
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

    /// <summary>宝石镶嵌请求。装备格 + 宝石格；expected uid+item_id 双报；request_id 幂等。</summary>
    public sealed class GemInlayRequestDto
    {
        /// <summary>
        /// Same layout as the repair request: four -1-defaulted coordinates and two expectation
        /// pairs, with a gem cell in place of the pearl cell.
        /// </summary>
        [JsonPropertyName("equip_page")] public int EquipPage { get; set; } = -1;
        [JsonPropertyName("equip_slot")] public int EquipSlot { get; set; } = -1;
        [JsonPropertyName("gem_page")] public int GemPage { get; set; } = -1;
        [JsonPropertyName("gem_slot")] public int GemSlot { get; set; } = -1;
        [JsonPropertyName("expected_equip_uid")] public long? ExpectedEquipUid { get; set; }
        [JsonPropertyName("expected_equip_item_id")] public int? ExpectedEquipItemId { get; set; }
        [JsonPropertyName("expected_gem_uid")] public long? ExpectedGemUid { get; set; }
        [JsonPropertyName("expected_gem_item_id")] public int? ExpectedGemItemId { get; set; }
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

    // ============ 法宝鉴定 ============

    /// <summary>法宝鉴定请求。(page,slot)=背包中待鉴定的法宝。</summary>
    public sealed class IdentifyItemRequestDto
    {
        [JsonPropertyName("page_index")] public int PageIndex { get; set; } = -1;
        [JsonPropertyName("slot_index")] public int SlotIndex { get; set; } = -1;
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
        /// <summary>
        /// Besides the item, the client may state the stamina cost it expects. Null means no cost
        /// was stated, as opposed to a cost of 0.
        /// </summary>
        [JsonPropertyName("expected_stamina_cost")] public int? ExpectedStaminaCost { get; set; }
    }

    /// <summary>全部法宝鉴定请求。空体 POST。</summary>
    public sealed class IdentifyAllRequestDto { }

    // ============ 法宝转换 ============
    public sealed class ConvertEquipRequestDto
    {
        /// <summary>
        /// The item cell defaults to -1, while TargetTemplateId and SubClass read as 0 when
        /// omitted. Unlike the forge request, no material cells are carried.
        /// </summary>
        [JsonPropertyName("page_index")] public int PageIndex { get; set; } = -1;
        [JsonPropertyName("slot_index")] public int SlotIndex { get; set; } = -1;
        [JsonPropertyName("target_template_id")] public int TargetTemplateId { get; set; }
        [JsonPropertyName("sub_class")] public int SubClass { get; set; }
        [JsonPropertyName("expected_uid")] public long? ExpectedUid { get; set; }
        [JsonPropertyName("expected_item_id")] public int? ExpectedItemId { get; set; }
    }

    // ============ 灵石装备特性转移 ============

    /// <summary>灵石装备特性转移请求。装备格+灵石格 expected uid/item_id 双报；目标已有特性时须 confirm_overwrite=true。</summary>
    public sealed class LingShiTraitOpRequestDto
    {
        /// <summary>
        /// Op defaults to an empty string, so it is non-null after construction. An explicit JSON
        /// null can still set it to null.
        /// </summary>
        [JsonPropertyName("op")] public string Op { get; set; } = string.Empty;
        [JsonPropertyName("equip_page")] public int EquipPage { get; set; }
        [JsonPropertyName("equip_slot")] public int EquipSlot { get; set; }
        /// <summary>
        /// The target is described by EquipSource (a string defaulting to "bag") alongside both a
        /// bag page/slot and EquippedSlotKey. All of these ints default to 0, not -1.
        /// </summary>
        [JsonPropertyName("equipped_slot_key")] public int EquippedSlotKey { get; set; }
        [JsonPropertyName("equip_source")] public string EquipSource { get; set; } = "bag";
        [JsonPropertyName("mat_page")] public int MatPage { get; set; }
        [JsonPropertyName("mat_slot")] public int MatSlot { get; set; }
        /// <summary>
        /// The material side reports only an expected uid with no item id, unlike the target side,
        /// which has both.
        /// </summary>
        [JsonPropertyName("expected_target_uid")] public long? ExpectedTargetUid { get; set; }
        [JsonPropertyName("expected_target_item_id")] public int? ExpectedTargetItemId { get; set; }
        [JsonPropertyName("expected_mat_uid")] public long? ExpectedMatUid { get; set; }
        /// <summary>
        /// ConfirmOverwrite defaults to false. The two existing-trait expectations let a resent
        /// request describe the trait the client saw; the level is nullable, and the type string is
        /// null when absent.
        /// </summary>
        [JsonPropertyName("confirm_overwrite")] public bool ConfirmOverwrite { get; set; }
        [JsonPropertyName("expected_existing_trait_type")] public string ExpectedExistingTraitType { get; set; }
        [JsonPropertyName("expected_existing_trait_level")] public int? ExpectedExistingTraitLevel { get; set; }
    }

    /// <summary>灵石装备特性转移响应。OverwriteRequired=true 时客户端弹确认，重发 confirm_overwrite=true。</summary>
    public sealed class LingShiTraitOpResponseDto
    {
        /// <summary>
        /// The response echoes the target and material identities, the existing trait, and the
        /// resulting trait. When OverwriteRequired is set, the ExistingTrait fields are what a
        /// client can show before resending.
        /// </summary>
        [JsonPropertyName("success")] public bool Success { get; set; }
        [JsonPropertyName("reason")] public string Reason { get; set; }
        [JsonPropertyName("overwrite_required")] public bool OverwriteRequired { get; set; }
        [JsonPropertyName("target_uid")] public long TargetUid { get; set; }
        [JsonPropertyName("target_item_id")] public int TargetItemId { get; set; }
        [JsonPropertyName("mat_uid")] public long MatUid { get; set; }
        [JsonPropertyName("existing_trait_type")] public string ExistingTraitType { get; set; }
        [JsonPropertyName("existing_trait_level")] public int ExistingTraitLevel { get; set; }
        [JsonPropertyName("result_trait_type")] public string ResultTraitType { get; set; }
        [JsonPropertyName("result_trait_level")] public int ResultTraitLevel { get; set; }
        /// <summary>
        /// Costs are split into silver (long) and stamina (int), both 0 when absent. The snapshot
        /// objects that follow stay null when omitted.
        /// </summary>
        [JsonPropertyName("cost_silver")] public long CostSilver { get; set; }
        [JsonPropertyName("cost_stamina")] public int CostStamina { get; set; }
        [JsonPropertyName("character")] public CharacterDto Character { get; set; }
        [JsonPropertyName("inventory")] public InventoryDto Inventory { get; set; }
        [JsonPropertyName("wallet")] public WalletDto Wallet { get; set; }
    }

    // ============ 装备扩展操作 ============

    /// <summary>装备扩展操作请求。</summary>
    public sealed class EquipCraftExOpRequestDto
    {
        /// <summary>
        /// Op is an empty string unless set. The target and material cells default to -1, and
        /// UseSilverFallback defaults to false.
        /// </summary>
        [JsonPropertyName("op")] public string Op { get; set; } = string.Empty;
        [JsonPropertyName("target_page")] public int TargetPage { get; set; } = -1;
        [JsonPropertyName("target_slot")] public int TargetSlot { get; set; } = -1;
        /// <summary>
        /// TargetSlotWearIndex is nullable and sits alongside the -1 target cell; null means it was
        /// not sent.
        /// </summary>
        [JsonPropertyName("target_slot_wear_index")] public int? TargetSlotWearIndex { get; set; }
        [JsonPropertyName("mat_page")] public int MatPage { get; set; } = -1;
        [JsonPropertyName("mat_slot")] public int MatSlot { get; set; } = -1;
        [JsonPropertyName("use_silver_fallback")] public bool UseSilverFallback { get; set; }
        [JsonPropertyName("expected_target_uid")] public long? ExpectedTargetUid { get; set; }
        [JsonPropertyName("expected_target_item_id")] public int? ExpectedTargetItemId { get; set; }
        [JsonPropertyName("expected_mat_uid")] public long? ExpectedMatUid { get; set; }
        [JsonPropertyName("expected_mat_item_id")] public int? ExpectedMatItemId { get; set; }
        /// <summary>
        /// The expected reforge count is nullable like the uid and item-id expectations, so an
        /// absent value differs from 0.
        /// </summary>
        [JsonPropertyName("expected_reforge_count")] public int? ExpectedReforgeCount { get; set; }

        // ----- smelt / enchant / rune / star 字段 -----
        [JsonPropertyName("smelt_stats")] public Dictionary<string, int> SmeltStats { get; set; }
        /// <summary>
        /// SmeltStats maps string keys to int values and is null when omitted. ReplaceExistingSmelt
        /// defaults to false.
        /// </summary>
        [JsonPropertyName("replace_existing_smelt")] public bool ReplaceExistingSmelt { get; set; }
        [JsonPropertyName("enchant_attr")] public string EnchantAttr { get; set; }
        /// <summary>
        /// All enchant fields are optional: EnchantValue is null rather than 0 when absent, and the
        /// two strings are null.
        /// </summary>
        [JsonPropertyName("enchant_value")] public int? EnchantValue { get; set; }
        [JsonPropertyName("enchant_skill_name")] public string EnchantSkillName { get; set; }
        /// <summary>
        /// System.Text.Json reads this from an ISO 8601 date-time string. The property itself does
        /// nothing to force the value to UTC.
        /// </summary>
        [JsonPropertyName("expires_at_utc")] public DateTime? ExpiresAtUtc { get; set; }
        [JsonPropertyName("hole_count")] public int? HoleCount { get; set; }
        [JsonPropertyName("rune_stone_name")] public string RuneStoneName { get; set; }
        [JsonPropertyName("rune_stone_color")] public string RuneStoneColor { get; set; }
        [JsonPropertyName("rune_stone_level")] public int? RuneStoneLevel { get; set; }
        /// <summary>
        /// Rune level and slot index are nullable, so index 0 can be sent explicitly and still be
        /// told apart from an omitted index.
        /// </summary>
        [JsonPropertyName("rune_slot_index")] public int? RuneSlotIndex { get; set; }
        [JsonPropertyName("preferred_combo_name")] public string PreferredComboName { get; set; }
        /// <summary>
        /// StarPositionActivated is a nullable bool, allowing three states: true, false or not
        /// sent.
        /// </summary>
        [JsonPropertyName("star_position_activated")] public bool? StarPositionActivated { get; set; }
        [JsonPropertyName("star_stone_name")] public string StarStoneName { get; set; }
        [JsonPropertyName("star_stone_grade")] public int? StarStoneGrade { get; set; }
        [JsonPropertyName("star_color_current")] public string StarColorCurrent { get; set; }
        [JsonPropertyName("star_color_front")] public string StarColorFront { get; set; }
        [JsonPropertyName("star_color_back")] public string StarColorBack { get; set; }
        /// <summary>
        /// ExplicitStarValue is read from a JSON number as a double and stays null when absent.
        /// </summary>
        [JsonPropertyName("explicit_star_value")] public double? ExplicitStarValue { get; set; }

        /// <summary>
        /// As in the move, forge, repair and gem requests, RequestId is a string with no default.
        /// </summary>
        [JsonPropertyName("request_id")] public string RequestId { get; set; }
    }

}
