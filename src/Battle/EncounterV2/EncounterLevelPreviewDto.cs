/*
 * Holds a serializable preview of one encounter at a given level, and System.Text.Json writes each
 * property under its snake_case name. ActiveSlotCount is computed from Slots on every read, so it
 * always equals the number of slot snapshots. Because it is get-only, a value in incoming JSON
 * cannot set it. The ATB rate statistics are stored as given and are not recomputed from Slots.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// V2 等级预览 DTO。
    /// </summary>
    public sealed record EncounterLevelPreviewDto
    {
        /// <summary>
        /// Defaults to an empty string rather than null when the JSON omits it.
        /// </summary>
        [JsonPropertyName("encounter_id")]
        public string EncounterId { get; init; } = string.Empty;

        [JsonPropertyName("display_name")]
        public string DisplayName { get; init; } = string.Empty;

        [JsonPropertyName("preview_level")]
        public int PreviewLevel { get; init; }

        /// <summary>
        /// If the JSON leaves out party_size, the initializer keeps it at 5. An explicit value in
        /// the JSON replaces it.
        /// </summary>
        [JsonPropertyName("party_size")]
        public int PartySize { get; init; } = 5;

        /// <summary>
        /// Initialized to the formation label "普通" when the JSON does not supply one.
        /// </summary>
        [JsonPropertyName("formation_name")]
        public string FormationName { get; init; } = "普通";

        /// <summary>参战的敌人数量</summary>
        [JsonPropertyName("active_slot_count")]
        public int ActiveSlotCount => Slots.Count;

        /// <summary>ATB 速度锚敌人的 ATB 速率</summary>
        [JsonPropertyName("atb_speed_anchor")]
        public double AtbSpeedAnchor { get; init; }

        /// <summary>ATB 中位数敌人的 ATB 速率</summary>
        [JsonPropertyName("atb_mid_rate")]
        public double AtbMidRate { get; init; }

        /// <summary>最快敌人的 ATB 速率</summary>
        [JsonPropertyName("fastest_atb_rate")]
        public double FastestAtbRate { get; init; }

        /// <summary>最慢敌人的 ATB 速率</summary>
        [JsonPropertyName("slowest_atb_rate")]
        public double SlowestAtbRate { get; init; }

        /// <summary>最大/最小 ATB 速率比</summary>
        [JsonPropertyName("atb_rate_ratio")]
        public double AtbRateRatio { get; init; }

        /// <summary>ATB 比值是否健康</summary>
        [JsonPropertyName("is_atb_ratio_healthy")]
        public bool IsAtbRatioHealthy { get; init; }

        /// <summary>各格敌人快照</summary>
        [JsonPropertyName("slots")]
        public List<EncounterSlotComputedSnapshot> Slots { get; init; } = new();
    }
}
