/*
 * Cultivation contracts with snake_case JSON keys: a sync request naming a target account, the
 * sync payload with character level, current character and pet selections and their entry lists,
 * and the learn response. The learn response reports the level range, learned levels and learn
 * count, and the silver, experience and contribution spent, and can embed the updated character,
 * wallet and a fresh sync payload, so one reply can refresh all three.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class CultivationSyncRequestDto
    {
        [JsonPropertyName("target_account_id")]
        public long TargetAccountId { get; set; }
    }

    public sealed class CultivationSyncDto
    {
        [JsonPropertyName("char_level")]
        public int CharLevel { get; set; }

        /// <summary>
        /// Defaults to "Attack", and PetCurrent to "AttackCtrl", when the JSON omits them.
        /// </summary>
        [JsonPropertyName("current")]
        public string Current { get; set; } = "Attack";

        [JsonPropertyName("pet_current")]
        public string PetCurrent { get; set; } = "AttackCtrl";

        [JsonPropertyName("items")]
        public System.Collections.Generic.List<CultivationEntryDto> Items { get; set; } = new();

        [JsonPropertyName("pet_items")]
        public System.Collections.Generic.List<CultivationEntryDto> PetItems { get; set; } = new();
    }

    public sealed class LearnCultivationResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string? Reason { get; set; }

        /// <summary>
        /// Key, Reason and the embedded Character, Wallet and Sync are nullable and stay null
        /// unless the sender fills them.
        /// </summary>
        [JsonPropertyName("key")]
        public string? Key { get; set; }

        [JsonPropertyName("is_pet")]
        public bool IsPet { get; set; }

        [JsonPropertyName("from_level")]
        public int FromLevel { get; set; }

        [JsonPropertyName("to_level")]
        public int ToLevel { get; set; }

        [JsonPropertyName("learned_levels")]
        public int LearnedLevels { get; set; }

        [JsonPropertyName("learn_times")]
        public int LearnTimes { get; set; }

        /// <summary>
        /// Silver and experience costs are long while contribution is int, so contribution is
        /// limited to the int range.
        /// </summary>
        [JsonPropertyName("spent_silver")]
        public long SpentSilver { get; set; }

        [JsonPropertyName("spent_exp")]
        public long SpentExp { get; set; }

        [JsonPropertyName("spent_contribution")]
        public int SpentContribution { get; set; }

        [JsonPropertyName("character")]
        public CharacterDto? Character { get; set; }

        [JsonPropertyName("wallet")]
        public Lordemex.SharedLogic.Network.Dto.Save.WalletDto? Wallet { get; set; }

        [JsonPropertyName("sync")]
        public CultivationSyncDto? Sync { get; set; }
    }
}
