/*
 * Describes one equipment skill as a flat JSON record, mapping each property to a fixed JSON key
 * through System.Text.Json attributes. Several payload sections stay as raw JsonElement values, so
 * their inner shape is left to whoever reads them.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>
/// 装备特技持久化 JSON 收容器（per-item）。
/// </summary>
public class EquipSkillJson
{
    /// <summary>
    /// Falls back to this fixed version string whenever the JSON omits the key.
    /// </summary>
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "2.0.10";

    /// <summary>
    /// EquipSkillRegistry uses this as its lookup key and skips any record whose Id is null or
    /// empty.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>固定 <c>"装备特技"</c>。</summary>
    [JsonPropertyName("类型")]
    public string Type { get; set; } = "装备特技";

    [JsonPropertyName("触发模式")]
    public EquipSkillTriggerMode TriggerMode { get; set; }

    [JsonPropertyName("触发路径")]
    public string? TriggerPath { get; set; }

    [JsonPropertyName("境界_等级")]
    public int RealmLevel { get; set; }

    /// <summary>特殊状态附加。</summary>
    [JsonPropertyName("附带状态")]
    public List<System.Text.Json.JsonElement>? StatusAttach { get; set; }

    /// <summary>事件序列。</summary>
    [JsonPropertyName("事件序列")]
    public List<System.Text.Json.JsonElement>? EventSequence { get; set; }

    /// <summary>客户端表现期望。</summary>
    [JsonPropertyName("客户端预期")]
    public System.Text.Json.JsonElement? ClientExpectation { get; set; }

    /// <summary>保留原始 Lua 脚本元数据。</summary>
    [JsonPropertyName("lua_origin")]
    public Dictionary<string, object>? LuaOrigin { get; set; }

    [JsonPropertyName("missing")]
    public bool Missing { get; set; }

    /// <summary>结构化公式。</summary>
    [JsonPropertyName("公式")]
    public System.Text.Json.JsonElement? Formula { get; set; }
}
