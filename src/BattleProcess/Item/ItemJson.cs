using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Item;

/// <summary>
/// Item JSON schema v2.0.10.
///
/// Wire format: Chinese field names via JsonPropertyName attributes.
/// </summary>
public class ItemJson
{
    // ---- 通用字段 ----
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "2.0.10";
    [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
    [JsonPropertyName("名称")] public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Read as the member name ("NormalDrug") or its number.
    /// </summary>
    [JsonPropertyName("类型"), JsonConverter(typeof(JsonStringEnumConverter))] public ItemType Type { get; set; }
    [JsonPropertyName("描述")] public string Description { get; set; } = string.Empty;

    // ---- 效果字段 ----
    [JsonPropertyName("效果")] public JsonElement? Effect { get; set; }

    /// <summary>检查列表 (preconditions).</summary>
    [JsonPropertyName("守门")] public List<string>? Gates { get; set; }

    // ---- 概率模型字段 ----
    [JsonPropertyName("概率模型")] public JsonElement? Probability { get; set; }

    // ---- 动作序列字段 ----
    [JsonPropertyName("事件序列")] public JsonElement? EventSequence { get; set; }

    // ---- 客户端契约字段 ----
    [JsonPropertyName("客户端预期")] public JsonElement? ClientHint { get; set; }

    // ---- 图标字段 (client asset chain) ----
    [JsonPropertyName("图标_hash")] public string IconHash { get; set; } = string.Empty;
    /// <summary>
    /// Stays empty when the key is absent, since the default is not null.
    /// </summary>
    [JsonPropertyName("图标_wdf")] public string IconWdf { get; set; } = string.Empty;

    // ---- Lua 兼容字段 ----
    [JsonPropertyName("lua_origin")] public Dictionary<string, object?>? LuaOrigin { get; set; }
    /// <summary>
    /// Defaults to false when the key is absent.
    /// </summary>
    [JsonPropertyName("missing")] public bool Missing { get; set; }
    [JsonPropertyName("use_helper")] public string? UseHelper { get; set; }
}
