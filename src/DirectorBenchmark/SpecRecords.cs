/*
 * Defines two immutable records that serialize to snake_case JSON keys for a single-target
 * hit-rhythm diagnostic: one band of expected clear counts, and a report that holds encounter
 * context, the target band and per-tier results. Initializers give strings, lists and the
 * timestamp a value whenever a key is missing or the property is not set.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    /// <summary>
    /// 撞击节奏预期带（单目标）；数值均为“被稳态输出清完需要的近似撞击次数”区间。
    /// </summary>
    public sealed record RoundGradeTierSpecDto
    {
        [JsonPropertyName("grade_code")]
        public string GradeCode { get; init; } = string.Empty;

        [JsonPropertyName("label_zh")]
        public string LabelZh { get; init; } = string.Empty;

        [JsonPropertyName("nominal_rounds")]
        public int NominalRounds { get; init; }

        /// <summary>
        /// Lower bound of the band; a count equal to it belongs to this band.
        /// </summary>
        [JsonPropertyName("min_rounds_inclusive")]
        public double MinRoundsInclusive { get; init; }

        /// <summary>
        /// Upper bound, excluded from the band, so adjacent bands can share a boundary value. It is
        /// nullable, so a band may omit it.
        /// </summary>
        [JsonPropertyName("max_rounds_exclusive")]
        public double? MaxRoundsExclusive { get; init; }

        /// <summary>此预期带大体对应的参考分位；非强约束。</summary>
        [JsonPropertyName("anchor_tier_key")]
        public string AnchorTierKey { get; init; } = "70_advanced";

        /// <summary>参考分位的中文显示名。</summary>
        [JsonPropertyName("anchor_tier_label_zh")]
        public string AnchorTierLabelZh { get; init; } = "70分·单机进阶";

        /// <summary>可选的说明文案。</summary>
        [JsonPropertyName("description_zh")]
        public string DescriptionZh { get; init; } = string.Empty;
    }

    /// <summary>
    /// 单目标撞击节奏诊断整包。
    /// </summary>
    public sealed record BenchmarkTtkReportDto
    {
        [JsonPropertyName("resolved_encounter_id")]
        public string ResolvedEncounterId { get; init; } = string.Empty;

        /// <summary>
        /// Nullable, unlike ResolvedEncounterId, so a report can be built without knowing what was
        /// asked for.
        /// </summary>
        [JsonPropertyName("requested_encounter_id")]
        public string? RequestedEncounterId { get; init; }

        [JsonPropertyName("gameplay_id")]
        public string? GameplayId { get; init; }

        /// <summary>运营面「关卡/玩法」可读名。</summary>
        [JsonPropertyName("encounter_display_name")]
        public string EncounterDisplayName { get; init; } = string.Empty;

        /// <summary>玩法分类的英文机码（如 daily_normal），勿当玩家文案吐出。</summary>
        [JsonPropertyName("encounter_category")]
        public string EncounterCategory { get; init; } = "daily_normal";

        /// <summary>上句分类的中文释义。</summary>
        [JsonPropertyName("encounter_category_label_zh")]
        public string EncounterCategoryLabelZh { get; init; } = "日常普通";

        /// <summary>
        /// Together with TargetMaxRounds this copies the target band's range as plain doubles; when
        /// unset, both are 0.
        /// </summary>
        [JsonPropertyName("target_min_rounds")]
        public double TargetMinRounds { get; init; }

        [JsonPropertyName("target_max_rounds")]
        public double TargetMaxRounds { get; init; }

        [JsonPropertyName("target_round_grade_code")]
        public string TargetRoundGradeCode { get; init; } = string.Empty;

        [JsonPropertyName("target_round_grade_label_zh")]
        public string TargetRoundGradeLabelZh { get; init; } = string.Empty;

        [JsonPropertyName("target_anchor_tier_key")]
        public string TargetAnchorTierKey { get; init; } = "70_advanced";

        [JsonPropertyName("target_anchor_tier_label_zh")]
        public string TargetAnchorTierLabelZh { get; init; } = "70分·单机进阶";

        /// <summary>
        /// The default is the FiveLevelRoundGrades list object itself, so reports that do not set
        /// this property all point at that one list.
        /// </summary>
        [JsonPropertyName("round_grade_scale")]
        public IReadOnlyList<RoundGradeTierSpecDto> RoundGradeScale { get; init; } = BenchmarkDiagnosticEvaluator.FiveLevelRoundGrades;

        [JsonPropertyName("level")]
        public int Level { get; init; }

        [JsonPropertyName("battle_count")]
        public int BattleCount { get; init; }

        [JsonPropertyName("ring_index")]
        public int RingIndex { get; init; }

        [JsonPropertyName("star")]
        public int Star { get; init; }

        [JsonPropertyName("used_real_battle_engine")]
        public bool UsedRealBattleEngine { get; init; }

        /// <summary>
        /// Reports start as "green" until a builder sets another color.
        /// </summary>
        [JsonPropertyName("overall_status_color")]
        public string OverallStatusColor { get; init; } = "green";

        [JsonPropertyName("overall_verdict_zh")]
        public string OverallVerdictZh { get; init; } = string.Empty;

        /// <summary>
        /// Empty array rather than null, so readers can iterate the tiers without a null check.
        /// </summary>
        [JsonPropertyName("tiers")]
        public IReadOnlyList<BenchmarkTtkTierResultDto> Tiers { get; init; } = Array.Empty<BenchmarkTtkTierResultDto>();

        /// <summary>
        /// Set when the instance is created, including during deserialization if the JSON lacks
        /// this key.
        /// </summary>
        [JsonPropertyName("evaluated_at_utc")]
        public DateTimeOffset EvaluatedAtUtc { get; init; } = DateTimeOffset.UtcNow;

        /// <summary>
        /// Nullable and without an initializer, so it is null unless something sets it.
        /// </summary>
        [JsonPropertyName("error_message")]
        public string? ErrorMessage { get; init; }
    }
}
