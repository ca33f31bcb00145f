using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// Excel runtime_content `flows_json` 反序列化根（与 ContentProcessor.FlowDocument 字段并集对齐）。
/// </summary>
public sealed class FlowDefinition
{
    /// <summary>
    /// Defaults to an empty document, so a payload that leaves it out still deserializes to a
    /// non-null value.
    /// </summary>
    [JsonPropertyName("document")]
    public ContentDocument Document { get; set; } = new();

    /// <summary>图/文档显示名：始终来自加工期字面量；不得叠加 `language_entries` runtime 解析。</summary>
    [JsonPropertyName("strings")]
    public Dictionary<string, string>? Strings { get; set; }

    /// <summary>实例包期：档位标识（结构化字段；显示文案见 <see cref="TierLabel"/>）。</summary>
    [JsonPropertyName("tier")]
    public string? Tier { get; set; }

    [JsonPropertyName("tier_label")]
    public string? TierLabel { get; set; }

    /// <summary>实例包期：互动钩（DB 蛇形 JSON，Excel JSON cell）。</summary>
    [JsonPropertyName("interaction_hooks")]
    public JsonElement? InteractionHooks { get; set; }

    /// <summary>实例包期：银币奖励（Excel int cell）。</summary>
    [JsonPropertyName("silver_reward")]
    public int? SilverReward { get; set; }

    // --- Xml 文档契约 v1 ---
    // 所有新增字段省略与 v0 等价；未识别字段进入 Extra。

    /// <summary>匹配契约 v1 的入场条件表（与 <c>&lt;if&gt;</c>/<c>&lt;then&gt;</c> 闭合同集合默认值对齐）。</summary>
    [JsonPropertyName("entries")]
    public List<FlowEntry> Entries { get; set; } = [];

    /// <summary>匹配契约 v1 的节点列表（与 <c>&lt;decision&gt;</c>/<c>&lt;branch&gt;</c>/<c>&lt;action&gt;</c>/<c>&lt;state&gt;</c>/<c>&lt;wait&gt;</c>/<c>&lt;exit&gt;</c>/<c>&lt;route&gt;</c> 七类闭合元素对齐）。</summary>
    [JsonPropertyName("nodes")]
    public List<FlowNode> Nodes { get; set; } = [];

    /// <summary>匹配契约 v1 的有向边列表（与 <c>&lt;transition&gt;</c> 元素对齐）。</summary>
    [JsonPropertyName("edges")]
    public List<FlowEdge> Edges { get; set; } = [];

    /// <summary>匹配契约 v1 的实例期局部状态字面量（与 <c>&lt;locals&gt;</c> 容器对齐）。</summary>
    [JsonPropertyName("locals")]
    public List<FlowLocal> Locals { get; set; } = [];

    /// <summary>匹配契约 v1 的入场变量字面量（与 <c>&lt;inputs&gt;</c> 容器对齐）。</summary>
    [JsonPropertyName("inputs")]
    public List<FlowLocal> Inputs { get; set; } = [];

    /// <summary>匹配契约 v1 的角色集合（与 <c>flow.actors</c> 子集对齐）。</summary>
    [JsonPropertyName("actors")]
    public List<string> Actors { get; set; } = [];

    /// <summary>匹配契约 v1 的返回结果字面量（与 <c>&lt;output&gt;</c> 元素对齐）。</summary>
    [JsonPropertyName("outputs")]
    public List<FlowOutput> Outputs { get; set; } = [];

    /// <summary>匹配契约 v1 的可见性 / 可进入策略（与 <c>flow.admission</c> 值集合一一对齐）。</summary>
    [JsonPropertyName("admission")]
    public string Admission { get; set; } = "direct";

    /// <summary>
    /// Fields with no matching property land here, so unknown keys survive a deserialize and
    /// reserialize round trip.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// 匹配契约 v1 的多值返回项字面量（与 <c>&lt;output&gt;</c> 元素对齐）。
/// </summary>
public sealed class FlowOutput : FlowLocal
{
    [JsonPropertyName("value")]
    public ValueExpr Value { get; set; } = new();
}

/// <summary>
/// 匹配契约 v1 的来源指针（与 <c>&lt;text&gt;</c> 元素 ref 修饰符对齐）。
/// </summary>
public sealed class SourceRef
{
    /// <summary>指针对应的 xlsx 行 ArtifactId（与 <c>ManifestEntry.ArtifactId</c> 对齐）。</summary>
    [JsonPropertyName("artifact_id")]
    public string ArtifactId { get; set; } = "";

    /// <summary>xlsx 内容 sha256 hex（与加工工具 byte 级入参同步）。</summary>
    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";

    /// <summary>行级定位（格式固定为 <c>{binding_id}#L{row_index}</c>）。</summary>
    [JsonPropertyName("locator")]
    public string Locator { get; set; } = "";

    /// <summary>映射策略标识符（<c>copy_v1</c> / <c>copy_v1_composed</c> / <c>table_value_expr_v1</c> 等）。</summary>
    [JsonPropertyName("mapping_id")]
    public string MappingId { get; set; } = "";

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}
