/*
 * Plain property bags for pet requests and responses, each property mapped to a snake_case JSON
 * key through JsonPropertyName. The classes hold no logic and call nothing. Request types carry
 * ids and small arguments. Response types carry a success flag, a reason string, counters and
 * nested snapshots such as WalletDto, InventoryDto, CharacterDto or a whole PetStorageStateDto.
 * Property initializers are the values left in place when a payload omits a key, so defaults
 * differ between types that share a key name.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Holds two separate ids, a character id and a target account id, plus a signed int delta;
    /// nothing in the type limits delta to positive values.
    /// </summary>
    public class PetAdvanceProgressRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("delta")]
        public int Delta { get; set; }

        [JsonPropertyName("target_account_id")]
        public long TargetAccountId { get; set; }
    }

    public class PetRenameRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>
        /// NewName starts as an empty string, so a request without new_name deserializes to ""
        /// rather than null.
        /// </summary>
        [JsonPropertyName("new_name")]
        public string NewName { get; set; } = "";
    }

    public class SetPetAppearanceRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>
        /// Both appearance fields are nullable and independent: either can be null while the other
        /// is set, and an explicit JSON null reads the same as an omitted key.
        /// </summary>
        [JsonPropertyName("mengying_theme_id")]
        public int? MengyingThemeId { get; set; }

        [JsonPropertyName("child_jinyi_shape_id")]
        public int? ChildJinyiShapeId { get; set; }
    }

    /// <summary>
    /// Has no properties, so it serializes as {}; on read, System.Text.Json ignores unknown keys by
    /// default.
    /// </summary>
    public sealed class PetStorageQueryRequestDto
    {
    }

    public sealed class PetStorageStateDto
    {
        [JsonPropertyName("owned_page_count")]
        public int OwnedPageCount { get; set; }

        [JsonPropertyName("stored_count")]
        public int StoredCount { get; set; }

        /// <summary>
        /// The int and long dictionary keys are written by System.Text.Json as JSON string property
        /// names, so page 0 becomes "0", and they are parsed back to numbers on read; each value is
        /// a list of long pet ids.
        /// </summary>
        [JsonPropertyName("storage_pages")]
        public Dictionary<int, List<long>> StoragePages { get; set; } = new Dictionary<int, List<long>>();

        [JsonPropertyName("carried_by_character")]
        public Dictionary<long, List<long>> CarriedByCharacter { get; set; } = new Dictionary<long, List<long>>();

        /// <summary>
        /// Values are nullable, so a character can be present with a null entry, written as JSON
        /// null, which differs from the character being absent from the map.
        /// </summary>
        [JsonPropertyName("active_by_character")]
        public Dictionary<long, long?> ActiveByCharacter { get; set; } = new Dictionary<long, long?>();

        /// <summary>
        /// The initializers in this class (3, 15, 10_000_000, 50, 20, 0) apply only when the
        /// payload omits that key; any supplied value overwrites them.
        /// </summary>
        [JsonPropertyName("carry_limit")]
        public int CarryLimit { get; set; } = 3;

        [JsonPropertyName("pet_carry_expand_count")]
        public int PetCarryExpandCount { get; set; }

        [JsonPropertyName("max_carry_limit")]
        public int MaxCarryLimit { get; set; } = 15;

        [JsonPropertyName("next_expand_cost_silver")]
        public long NextExpandCostSilver { get; set; } = 10_000_000;

        [JsonPropertyName("next_extra_page_cost_silver")]
        public long NextExtraPageCostSilver { get; set; }

        /// <summary>
        /// Per-character limits and expand counts sit beside the single CarryLimit and
        /// PetCarryExpandCount; the type carries both and does not relate them.
        /// </summary>
        [JsonPropertyName("carry_limit_by_character")]
        public Dictionary<long, int> CarryLimitByCharacter { get; set; } = new Dictionary<long, int>();

        [JsonPropertyName("expand_count_by_character")]
        public Dictionary<long, int> ExpandCountByCharacter { get; set; } = new Dictionary<long, int>();

        [JsonPropertyName("max_storage_pages")]
        public int MaxStoragePages { get; set; } = 50;

        [JsonPropertyName("storage_page_capacity")]
        public int StoragePageCapacity { get; set; } = 20;

        [JsonPropertyName("initial_storage_pages")]
        public int InitialStoragePages { get; set; } = 0;
    }

    public sealed class PetStoreRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>
        /// PageIndex has no initializer, so an omitted page_index reads as 0.
        /// </summary>
        [JsonPropertyName("page_index")]
        public int PageIndex { get; set; }
    }

    public sealed class PetWithdrawRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("page_index")]
        public int PageIndex { get; set; }
    }

    public sealed class PetSwitchActiveRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        /// <summary>
        /// Unlike the store and withdraw requests, PetId here is nullable, so the request can carry
        /// a null pet id.
        /// </summary>
        [JsonPropertyName("pet_id")]
        public long? PetId { get; set; }
    }

    public sealed class PetBuyExtraPageRequestDto
    {
        /// <summary>
        /// Carries only a silver amount, with no character or page id.
        /// </summary>
        [JsonPropertyName("current_silver")]
        public long CurrentSilver { get; set; }
    }

    public sealed class ExpandPetCarryRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }
    }

    public sealed class ExpandPetCarryResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        /// <summary>
        /// Reason, Wallet, Character and State have no initializers and stay null when their keys
        /// are absent.
        /// </summary>
        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("carry_limit")]
        public int CarryLimit { get; set; }

        /// <summary>
        /// MaxCarryLimit falls back to 15 as in the state type, while NextExpandCostSilver here
        /// reads 0 when absent instead of the state's 10_000_000.
        /// </summary>
        [JsonPropertyName("max_carry_limit")]
        public int MaxCarryLimit { get; set; } = 15;

        [JsonPropertyName("pet_carry_expand_count")]
        public int PetCarryExpandCount { get; set; }

        [JsonPropertyName("cost_silver")]
        public long CostSilver { get; set; }

        [JsonPropertyName("next_expand_cost_silver")]
        public long NextExpandCostSilver { get; set; }

        [JsonPropertyName("wallet")]
        public WalletDto Wallet { get; set; }

        [JsonPropertyName("character")]
        public CharacterDto Character { get; set; }

        /// <summary>
        /// Nests the full storage shape, including its dictionaries and per-character maps, inside
        /// this response.
        /// </summary>
        [JsonPropertyName("state")]
        public PetStorageStateDto State { get; set; }
    }

    public sealed class PetSuperBlessOpResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("is_four_match")]
        public bool IsFourMatch { get; set; }

        [JsonPropertyName("saved_four_match")]
        public bool SavedFourMatch { get; set; }

        /// <summary>
        /// The bless, lock and slot-view lists start empty, so a missing key reads as an empty
        /// list; the type does not require these lists to have equal lengths.
        /// </summary>
        [JsonPropertyName("saved_bless")]
        public List<string> SavedBless { get; set; } = new List<string>();

        [JsonPropertyName("temp_bless")]
        public List<string> TempBless { get; set; } = new List<string>();

        [JsonPropertyName("locks")]
        public List<bool> Locks { get; set; } = new List<bool>();

        [JsonPropertyName("slot_views")]
        public List<PetBlessSlotViewDto> SlotViews { get; set; } = new List<PetBlessSlotViewDto>();

        [JsonPropertyName("saved_slot_views")]
        public List<PetBlessSlotViewDto> SavedSlotViews { get; set; } = new List<PetBlessSlotViewDto>();

        /// <summary>
        /// The total, bound, unbound and xiao dew counts are separate keys, and the type does not
        /// require dew_count to equal bound plus unbound.
        /// </summary>
        [JsonPropertyName("dew_count")]
        public int DewCount { get; set; }

        [JsonPropertyName("bound_dew_count")]
        public int BoundDewCount { get; set; }

        [JsonPropertyName("unbound_dew_count")]
        public int UnboundDewCount { get; set; }

        [JsonPropertyName("xiao_dew_count")]
        public int XiaoDewCount { get; set; }

        [JsonPropertyName("rewarded_xiao")]
        public bool RewardedXiao { get; set; }

        [JsonPropertyName("cost_spent")]
        public int CostSpent { get; set; }

        /// <summary>
        /// CostNextRoll falls back to 1 when absent, while CostSpent falls back to 0.
        /// </summary>
        [JsonPropertyName("cost_next_roll")]
        public int CostNextRoll { get; set; } = 1;

        /// <summary>
        /// PoolSkills, unlike the other lists here, has no initializer and is null when pool_skills
        /// is missing.
        /// </summary>
        [JsonPropertyName("pool_skills")]
        public List<string> PoolSkills { get; set; }

        [JsonPropertyName("inventory")]
        public InventoryDto Inventory { get; set; }
    }

    public sealed class PetDewCraftRequestDto
    {
        /// <summary>
        /// Count is nullable, so an omitted count stays null rather than 0; ClientOpId is null when
        /// absent.
        /// </summary>
        [JsonPropertyName("count")]
        public int? Count { get; set; }

        [JsonPropertyName("client_op_id")]
        public string ClientOpId { get; set; }
    }

    public sealed class PetDewCraftResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        /// <summary>
        /// Each produced, crit, overflow, xiao and saliva count is an independent int, with
        /// separate bound and unbound splits for dew, xiao and saliva.
        /// </summary>
        [JsonPropertyName("crafted_count")]
        public int CraftedCount { get; set; }

        [JsonPropertyName("total_produced")]
        public int TotalProduced { get; set; }

        [JsonPropertyName("bound_produced")]
        public int BoundProduced { get; set; }

        [JsonPropertyName("unbound_produced")]
        public int UnboundProduced { get; set; }

        [JsonPropertyName("crit_count")]
        public int CritCount { get; set; }

        [JsonPropertyName("overflow_count")]
        public int OverflowCount { get; set; }

        [JsonPropertyName("xiao_count")]
        public int XiaoCount { get; set; }

        [JsonPropertyName("bound_xiao_count")]
        public int BoundXiaoCount { get; set; }

        [JsonPropertyName("unbound_xiao_count")]
        public int UnboundXiaoCount { get; set; }

        [JsonPropertyName("saliva_count")]
        public int SalivaCount { get; set; }

        [JsonPropertyName("bound_saliva_count")]
        public int BoundSalivaCount { get; set; }

        [JsonPropertyName("unbound_saliva_count")]
        public int UnboundSalivaCount { get; set; }

        [JsonPropertyName("dew_count")]
        public int DewCount { get; set; }

        [JsonPropertyName("stamina")]
        public int Stamina { get; set; }

        [JsonPropertyName("max_stamina")]
        public int MaxStamina { get; set; }

        /// <summary>
        /// StaminaCostPerCraft falls back to 20 when absent, while Stamina and MaxStamina fall back
        /// to 0.
        /// </summary>
        [JsonPropertyName("stamina_cost_per_craft")]
        public int StaminaCostPerCraft { get; set; } = 20;

        [JsonPropertyName("inventory")]
        public InventoryDto Inventory { get; set; }

        [JsonPropertyName("wallet")]
        public WalletDto Wallet { get; set; }
    }
}
