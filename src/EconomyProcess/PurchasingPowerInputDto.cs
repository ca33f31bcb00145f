using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.EconomyProcess
{
    /// <summary>
    /// 购买力计算输入 DTO。
    /// </summary>
    public sealed record PurchasingPowerInputDto
    {
        /// <summary>
        /// JSON 属性名：level
        /// </summary>
        [JsonPropertyName("level")]
        public int Level { get; init; } = 69;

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
        /// JSON 属性名：duration_minutes
        /// </summary>
        [JsonPropertyName("duration_minutes")]
        public double DurationMinutes { get; init; } = 25.0d;
    }
}
