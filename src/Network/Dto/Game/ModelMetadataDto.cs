/*
 * Two DTOs with fixed snake_case JSON keys: one holds a model's anchor points and pixel height,
 * the other holds timing values for a single animation frame.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>PAC 模型锚点命令族的显式 C# 表示。</summary>
    public sealed class ModelAnchorDto
    {
        /// <summary>中心点 X。</summary>
        [JsonPropertyName("center_x")]
        public float CenterX { get; set; }

        /// <summary>中心点 Y。</summary>
        [JsonPropertyName("center_y")]
        public float CenterY { get; set; }

        /// <summary>
        /// TopX and TopY are floats like the centre point.
        /// </summary>
        [JsonPropertyName("top_x")]
        public float TopX { get; set; }

        [JsonPropertyName("top_y")]
        public float TopY { get; set; }

        /// <summary>模型像素高度。</summary>
        [JsonPropertyName("height")]
        public float Height { get; set; }

        /// <summary>
        /// Unlike the float coordinates, the attack space is an int.
        /// </summary>
        [JsonPropertyName("attack_space")]
        public int AttackSpace { get; set; }
    }

    /// <summary>
    /// PAC 动作计时命令族的显式 C# 表示。
    /// </summary>
    public sealed class ModelFrameTimingDto
    {
        /// <summary>
        /// All four timing fields are ints.
        /// </summary>
        [JsonPropertyName("frame")]
        public int Frame { get; set; }

        /// <summary>帧等待时间。</summary>
        [JsonPropertyName("wait_time")]
        public int WaitTime { get; set; }

        [JsonPropertyName("attributes")]
        public int Attributes { get; set; }

        /// <summary>
        /// Reserved is read and written like the other fields.
        /// </summary>
        [JsonPropertyName("reserved")]
        public int Reserved { get; set; }
    }
}
