using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.AI
{
    /// <summary>
    /// AI JSON schema（沿 docs/character_framework/ai_schema.md v2.0.10）
    /// 沿 87 .lua AI 实装 1:1 改写为 JSON 节点（首批 sample 5 样本 + sk 沿决策规则沿 JsonElement 留存）
    /// 沿 AGC 纯数据原则 — JSON 元素仅留数据（无行为函数）
    /// 字段名必须与 docs/character_framework/ai_schema.md 完整对齐
    /// </summary>
    public class AIJson
    {
        [JsonPropertyName("schema_version")]
        public string SchemaVersion { get; set; } = "2.0.10";

        [JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("lua_origin")]
        public Dictionary<string, object> LuaOrigin { get; set; }

        [JsonPropertyName("类型")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public AIType Type { get; set; }

        /// <summary>
        /// Rules stay raw JsonElement values; their shape is interpreted by the consumer, not
        /// during deserialization.
        /// </summary>
        [JsonPropertyName("决策规则")]
        public List<JsonElement> DecisionRules { get; set; }

        [JsonPropertyName("默认动作")]
        public JsonElement? DefaultAction { get; set; }

        [JsonPropertyName("missing")]
        public bool Missing { get; set; }
    }
}
