using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.EconomyProcess
{
    /// <summary>
    /// 购买力计算输出 DTO。
    /// </summary>
    public sealed record PurchasingPowerBreakdownDto
    {
        /// <summary>
        /// JSON 属性名：level
        /// </summary>
        [JsonPropertyName("level")]
        public int Level { get; init; }

        /// <summary>
        /// JSON 属性名：equip_bracket_level
        /// </summary>
        [JsonPropertyName("equip_bracket_level")]
        public int EquipBracketLevel { get; init; }

        /// <summary>
        /// JSON 属性名：duration_minutes
        /// </summary>
        [JsonPropertyName("duration_minutes")]
        public double DurationMinutes { get; init; }

        /// <summary>
        /// JSON 属性名：silver
        /// </summary>
        [JsonPropertyName("silver")]
        public long Silver { get; init; }

        /// <summary>
        /// JSON 属性名：reserve_silver
        /// </summary>
        [JsonPropertyName("reserve_silver")]
        public long ReserveSilver { get; init; }

        /// <summary>
        /// JSON 属性名：total_silver_equivalent
        /// </summary>
        [JsonPropertyName("total_silver_equivalent")]
        public long TotalSilverEquivalent { get; init; }

        /// <summary>
        /// JSON 属性名：exp
        /// </summary>
        [JsonPropertyName("exp")]
        public long Exp { get; init; }

        /// <summary>
        /// JSON 属性名：merit
        /// </summary>
        [JsonPropertyName("merit")]
        public long Merit { get; init; }

        /// <summary>
        /// JSON 属性名：cultivation_exp_equivalent
        /// </summary>
        [JsonPropertyName("cultivation_exp_equivalent")]
        public double CultivationExpEquivalent { get; init; }

        /// <summary>
        /// JSON 属性名：equip_forge_count_equivalent
        /// </summary>
        [JsonPropertyName("equip_forge_count_equivalent")]
        public double EquipForgeCountEquivalent { get; init; }

        /// <summary>
        /// JSON 属性名：limit_up_lv1_gem_count
        /// </summary>
        [JsonPropertyName("limit_up_lv1_gem_count")]
        public double LimitUpLv1GemCount { get; init; }

        /// <summary>
        /// JSON 属性名：escort_run_equivalent
        /// </summary>
        [JsonPropertyName("escort_run_equivalent")]
        public double EscortRunEquivalent { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_silver_equivalent
        /// </summary>
        [JsonPropertyName("hourly_silver_equivalent")]
        public long HourlySilverEquivalent { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_cultivation_exp
        /// </summary>
        [JsonPropertyName("hourly_cultivation_exp")]
        public double HourlyCultivationExp { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_equip_forge_count
        /// </summary>
        [JsonPropertyName("hourly_equip_forge_count")]
        public double HourlyEquipForgeCount { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_lv1_gem_count
        /// </summary>
        [JsonPropertyName("hourly_lv1_gem_count")]
        public double HourlyLv1GemCount { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_escort_run
        /// </summary>
        [JsonPropertyName("hourly_escort_run")]
        public double HourlyEscortRun { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_exp
        /// </summary>
        [JsonPropertyName("hourly_exp")]
        public long HourlyExp { get; init; }

        /// <summary>
        /// JSON 属性名：hourly_merit
        /// </summary>
        [JsonPropertyName("hourly_merit")]
        public double HourlyMerit { get; init; }

        /// <summary>
        /// JSON 属性名：unit_cost_equip_forge_silver
        /// </summary>
        [JsonPropertyName("unit_cost_equip_forge_silver")]
        public long UnitCostEquipForgeSilver { get; init; }

        /// <summary>
        /// JSON 属性名：unit_cost_lv1_gem_silver
        /// </summary>
        [JsonPropertyName("unit_cost_lv1_gem_silver")]
        public double UnitCostLv1GemSilver { get; init; }

        /// <summary>
        /// JSON 属性名：unit_gain_escort_run_silver
        /// </summary>
        [JsonPropertyName("unit_gain_escort_run_silver")]
        public long UnitGainEscortRunSilver { get; init; }

        /// <summary>
        /// JSON 属性名：summary_zh
        /// </summary>
        [JsonPropertyName("summary_zh")]
        public string SummaryZh { get; init; } = string.Empty;
    }
}
