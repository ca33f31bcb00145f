/*
 * JSON shapes for a reincarnation vault: one state snapshot of slot lists, gate values, costs and
 * balances, plus three small requests and a log-upload request. Every field maps to a snake_case
 * key, the vault types also carry [Serializable], and initializers set the values used when a key
 * is omitted.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    [Serializable]
    public class ReincarnationVaultStateDto
    {
        /// <summary>
        /// The three slot lists use target-typed new(), so each starts as an empty list when its
        /// key is missing.
        /// </summary>
        [JsonPropertyName("relic_slots")]
        public List<ReincarnationVaultSlotDto> RelicSlots { get; set; } = new();

        [JsonPropertyName("memory_slots")]
        public List<ReincarnationVaultSlotDto> MemorySlots { get; set; } = new();

        [JsonPropertyName("hunyu_slots")]
        public List<ReincarnationVaultSlotDto> HunYuSlots { get; set; } = new();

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
        /// HunYuBalance, like the silver and xianyu balances, is a long, while the gate and lock
        /// fields are ints.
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
        /// SnapshotVersion is a long that reads 0 when absent.
        /// </summary>
        [JsonPropertyName("snapshot_version")]
        public long SnapshotVersion { get; set; }
    }

    /// <summary>
    /// Empty body; it serializes as {}.
    /// </summary>
    [Serializable]
    public class ReincarnationVaultQueryRequestDto
    {
    }

    [Serializable]
    public class ReincarnationHunYuWithdrawRequestDto
    {
        /// <summary>
        /// Falls back to -1, so a request without hunyu_slot is distinct from one naming slot 0.
        /// </summary>
        [JsonPropertyName("hunyu_slot")]
        public int HunYuSlot { get; set; } = -1;
    }

    [Serializable]
    public class ReincarnationExecuteRequestDto
    {
        /// <summary>
        /// Confirmed reads false unless the payload sends true.
        /// </summary>
        [JsonPropertyName("confirmed")]
        public bool Confirmed { get; set; }
    }

    public class RequestClientLogUploadDto
    {
        /// <summary>
        /// Reason falls back to "gm_pull" when absent, and a supplied value replaces it.
        /// </summary>
        [JsonPropertyName("reason")]
        public string Reason { get; set; } = "gm_pull";
    }
}
