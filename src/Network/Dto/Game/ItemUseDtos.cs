/*
 * Bodies for using an item from a slot and for auto-heal, plus the structured heal result returned
 * inside the auto-heal response. That response bundles the heal outcome with refreshed storage
 * state, characters, pets and consumed entries, each under its own JSON key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 治疗结果结构化 DTO。
    /// 全字段默认 0。
    /// </summary>
    public sealed class HealResultDto
    {
        [JsonPropertyName("leader_id")]
        public long LeaderId { get; set; }

        [JsonPropertyName("hp_healed")]
        public int HpHealed { get; set; }

        [JsonPropertyName("mp_healed")]
        public int MpHealed { get; set; }

        [JsonPropertyName("hurt_healed")]
        public int HurtHealed { get; set; }

        [JsonPropertyName("hp")]
        public int Hp { get; set; }

        [JsonPropertyName("mp")]
        public int Mp { get; set; }

        [JsonPropertyName("hp_cap")]
        public int HpCap { get; set; }

        [JsonPropertyName("max_hp")]
        public int MaxHp { get; set; }

        [JsonPropertyName("max_mp")]
        public int MaxMp { get; set; }
    }

    public sealed class ItemUseRequestDto
    {
        [JsonPropertyName("slot")]
        public ItemSlotRefDto Slot { get; set; } = new();
    }

    public sealed class ItemAutoHealRequestDto
    {
        /// <summary>
        /// Defaults name the hp channel and the leader, so a request built without setting either
        /// still carries both.
        /// </summary>
        [JsonPropertyName("channel")]
        public string Channel { get; set; } = "hp";

        [JsonPropertyName("target")]
        public string Target { get; set; } = "leader";
    }

    public sealed class ItemAutoHealResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        // 结构化治疗结果。
        [JsonPropertyName("heal")]
        public HealResultDto Heal { get; set; }

        [JsonPropertyName("state")]
        public ItemStorageStateDto State { get; set; }

        [JsonPropertyName("character")]
        public CharacterDto Character { get; set; }

        [JsonPropertyName("characters")]
        public List<CharacterDto> Characters { get; set; }

        /// <summary>
        /// Pets and the other objects and lists above stay null unless set, so readers must check
        /// them.
        /// </summary>
        [JsonPropertyName("pets")]
        public List<AutoHealPetDto> Pets { get; set; }

        /// <summary>
        /// Only Consumed starts as an empty list; an unfilled response writes it as [].
        /// </summary>
        [JsonPropertyName("consumed")]
        public List<AutoHealConsumedDto> Consumed { get; set; } = new();
    }
}
