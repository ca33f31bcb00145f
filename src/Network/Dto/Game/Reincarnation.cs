/*
 * Payloads for reincarnation vault queries and actions. The state object carries gate values,
 * costs, the current balances and three lists of ReincarnationVaultSlotDto. Every class has
 * [Serializable] for binary-style serializers, and JsonPropertyName attributes for
 * System.Text.Json.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    [Serializable]
    public class ReincarnationVaultStateDto
    {
        [JsonPropertyName("memory_unlocked_slots")]
        public int MemoryUnlockedSlots { get; set; }

        [JsonPropertyName("memory_slot_max")]
        public int MemorySlotMax { get; set; }

        [JsonPropertyName("reincarnation_count")]
        public int ReincarnationCount { get; set; }

        [JsonPropertyName("team_max_level")]
        public int TeamMaxLevel { get; set; }

        [JsonPropertyName("gate_memory")]
        public int GateMemory { get; set; }

        [JsonPropertyName("gate_hunyu")]
        public int GateHunYu { get; set; }

        /// <summary>
        /// The balances are long while the gates are int, so comparing a gate against a balance
        /// widens the int.
        /// </summary>
        [JsonPropertyName("hun_yu_balance")]
        public long HunYuBalance { get; set; }

        [JsonPropertyName("gate_reinc")]
        public int GateReinc { get; set; }

        [JsonPropertyName("reinc_cost_silver")]
        public long ReincCostSilver { get; set; }

        [JsonPropertyName("reinc_cost_xianyu")]
        public long ReincCostXianyu { get; set; }

        [JsonPropertyName("reinc_lock_item")]
        public int ReincLockItem { get; set; }

        [JsonPropertyName("reinc_lock_count")]
        public int ReincLockCount { get; set; }

        [JsonPropertyName("silver_balance")]
        public long SilverBalance { get; set; }

        [JsonPropertyName("xianyu_balance")]
        public long XianyuBalance { get; set; }

        /// <summary>
        /// All three slot lists start out empty, so a payload without these keys gives empty lists
        /// rather than null.
        /// </summary>
        [JsonPropertyName("relic_slots")]
        public List<ReincarnationVaultSlotDto> RelicSlots { get; set; } = new();

        [JsonPropertyName("memory_slots")]
        public List<ReincarnationVaultSlotDto> MemorySlots { get; set; } = new();

        [JsonPropertyName("hunyu_slots")]
        public List<ReincarnationVaultSlotDto> HunYuSlots { get; set; } = new();
    }

    /// <summary>
    /// Has no members and serializes as an empty JSON object.
    /// </summary>
    [Serializable]
    public class ReincarnationVaultQueryRequestDto
    {
    }

    [Serializable]
    public class ReincarnationHunYuWithdrawRequestDto
    {
        [JsonPropertyName("hunyu_slot")]
        public int HunYuSlot { get; set; }
    }

    [Serializable]
    public class ReincarnationExecuteRequestDto
    {
        /// <summary>
        /// A bool, so it reads as false when the key is absent.
        /// </summary>
        [JsonPropertyName("confirmed")]
        public bool Confirmed { get; set; }
    }
}
