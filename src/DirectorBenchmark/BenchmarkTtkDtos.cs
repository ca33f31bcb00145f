using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>BenchmarkTtk 执行参数。</summary>
public sealed record BenchmarkTtkRequestDto
{
    /// <summary>
    /// No initializer, so when "encounter_id" is absent from the JSON this stays null despite the
    /// non-nullable type; the same holds for GameplayId.
    /// </summary>
    [JsonPropertyName("encounter_id")] public string EncounterId { get; init; }
    [JsonPropertyName("gameplay_id")] public string GameplayId { get; init; }
    /// <summary>
    /// System.Text.Json keeps initializer values for missing properties, so a request omitting
    /// level, battle_count, ring_index or star runs with 69, 50, 1 and 1.
    /// </summary>
    [JsonPropertyName("level")] public int Level { get; init; } = 69;
    [JsonPropertyName("battle_count")] public int BattleCount { get; init; } = 50;
    [JsonPropertyName("ring_index")] public int RingIndex { get; init; } = 1;
    [JsonPropertyName("star")] public int Star { get; init; } = 1;
}

/// <summary>单档返回摘要。</summary>
public sealed record BenchmarkTtkTierResultDto
{
    [JsonPropertyName("tier_key")] public string TierKey { get; init; } = "";
    [JsonPropertyName("tier_label_zh")] public string TierLabelZh { get; init; } = "";
    [JsonPropertyName("tier_score")] public int TierScore { get; init; }
    [JsonPropertyName("battle_count")] public int BattleCount { get; init; }
    [JsonPropertyName("avg_rounds")] public double AvgRounds { get; init; }
    [JsonPropertyName("p90_rounds")] public double P90Rounds { get; init; }
    [JsonPropertyName("min_rounds")] public double MinRounds { get; init; }
    [JsonPropertyName("max_rounds")] public double MaxRounds { get; init; }
    [JsonPropertyName("win_rate_pct")] public double WinRatePct { get; init; }
    [JsonPropertyName("party_death_rate_pct")] public double PartyDeathRatePct { get; init; }
    [JsonPropertyName("avg_hp_remaining_pct")] public double AvgHpRemainingPct { get; init; }
    [JsonPropertyName("avg_mp_remaining_pct")] public double AvgMpRemainingPct { get; init; }
    /// <summary>
    /// Defaults to "green" when the JSON omits status_color, so a missing color reads as a passing
    /// tier.
    /// </summary>
    [JsonPropertyName("status_color")] public string StatusColor { get; init; } = "green";
    [JsonPropertyName("round_grade_code")] public string RoundGradeCode { get; init; } = "";
    [JsonPropertyName("round_grade_label_zh")] public string RoundGradeLabelZh { get; init; } = "";
    [JsonPropertyName("verdict_zh")] public string VerdictZh { get; init; } = "";
}
