using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Formation;

/// <summary>
/// Formation JSON schema v2.0.10.
///
/// Wire format: Chinese field names via JsonPropertyName attributes.
/// </summary>
public class FormationJson
{
    // ---- 通用字段 ----
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "2.0.10";
    /// <summary>
    /// Used as the registry key. This is also the name that GetBuffs passes to
    /// FormationRegistry.Get.
    /// </summary>
    [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
    [JsonPropertyName("类型")] public string Type { get; set; } = string.Empty;

    // ---- 核心字段 ----
    /// <summary>站位.</summary>
    [JsonPropertyName("站位")] public JsonElement? Positions { get; set; }

    /// <summary>阵法增益 · 按 "全位" / "位置{N}" 分段.</summary>
    [JsonPropertyName("阵法增益")] public JsonElement? Buffs { get; set; }

    /// <summary>触发条件 list.</summary>
    [JsonPropertyName("触发条件")] public List<string>? Conditions { get; set; }

    /// <summary>阵眼.</summary>
    [JsonPropertyName("阵眼")] public string AnchorPoint { get; set; } = string.Empty;

    /// <summary>描述.</summary>
    [JsonPropertyName("描述")] public string Description { get; set; } = string.Empty;

    // ---- Lua 兼容字段 ----
    [JsonPropertyName("lua_origin")] public Dictionary<string, object?>? LuaOrigin { get; set; }
    /// <summary>
    /// Defaults to false when the key is absent.
    /// </summary>
    [JsonPropertyName("missing")] public bool Missing { get; set; }
    [JsonPropertyName("use_helper")] public string? UseHelper { get; set; }
}
