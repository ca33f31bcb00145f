/*
 * Maps the shared header fields of a content document to snake_case JSON, with an optional title
 * and a raw payload.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 内容文档头与正文：flow 文档放在 <c>document</c> 下，其余文档（world/activity/reward/encounter…）
/// 把这些字段直接写在根上。
/// </summary>
public sealed class ContentDocument
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("kind")] public string Kind { get; set; } = "";
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "";
    [JsonPropertyName("revision")] public string Revision { get; set; } = "";
    [JsonPropertyName("scope_kind")] public string ScopeKind { get; set; } = "";
    /// <summary>
    /// Title and Payload are left out of serialized output when null, while the other fields are
    /// always written and default to empty strings.
    /// </summary>
    [JsonPropertyName("title"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Title { get; set; }
    [JsonPropertyName("payload"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Payload { get; set; }
}
