using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>流程节点：一个已登记能力的调用及其参数。</summary>
public sealed class FlowNode
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("capability_ref")] public CapabilityRef CapabilityRef { get; set; } = new();
    /// <summary>
    /// Params is left out of the output when null, and a node read without "params" has a null
    /// Params, not an empty object.
    /// </summary>
    [JsonPropertyName("params"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Params { get; set; }
}

/// <summary>能力引用；Version 为空表示当前登记版本。</summary>
public sealed class CapabilityRef
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    /// <summary>
    /// A document without "version" reads as "1"; an explicit empty string stays empty.
    /// </summary>
    [JsonPropertyName("version")] public string Version { get; set; } = "1";
}

/// <summary>有向边：从节点出口端口到下一节点。</summary>
public sealed class FlowEdge
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("from")] public PortEnd From { get; set; } = new();
    [JsonPropertyName("to")] public PortEnd To { get; set; } = new();
}

public sealed class PortEnd
{
    [JsonPropertyName("node_id")] public string NodeId { get; set; } = "";
    [JsonPropertyName("port")] public string Port { get; set; } = "";
}

/// <summary>流程入口；Source 为空表示只能直接启动，非空表示权威触发入口。</summary>
public sealed class FlowEntry
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    /// <summary>
    /// FlowHost sends a plan through trigger admission as soon as any entry has a non-null Source,
    /// so leaving it null keeps the entry direct-start.
    /// </summary>
    [JsonPropertyName("source"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Source { get; set; }
    [JsonPropertyName("trigger_ref"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? TriggerRef { get; set; }
    [JsonPropertyName("target_node")] public string TargetNode { get; set; } = "";
    [JsonPropertyName("filter"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Predicate? Filter { get; set; }
    [JsonPropertyName("scope_binding"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public FlowScopeBinding? ScopeBinding { get; set; }
    [JsonPropertyName("admission_policy"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public FlowAdmissionPolicy? AdmissionPolicy { get; set; }
}

/// <summary>局部/输入声明：int、decimal（须 precision）或 string；未登记字段进 Extra 以便拒绝。</summary>
public class FlowLocal
{
    [JsonPropertyName("key")] public string Key { get; set; } = "";
    [JsonPropertyName("type")] public string? Type { get; set; }
    [JsonPropertyName("unit"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Unit { get; set; }
    [JsonPropertyName("precision"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Precision { get; set; }
    [JsonPropertyName("init"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Init { get; set; }
    /// <summary>
    /// Every property not mapped above is gathered here, so a validator can refuse unknown fields
    /// instead of losing them.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>类型化值表达式 {kind, type, unit, value}；四个字段始终成对写出。</summary>
public sealed class ValueExpr
{
    /// <summary>
    /// Ordinal set, so kind names are case-sensitive: "Literal" is not a kind.
    /// </summary>
    public static readonly IReadOnlySet<string> Kinds =
        new HashSet<string>(StringComparer.Ordinal) { "literal", "local_ref", "input_ref", "domain_fact", "registered_formula" };

    [JsonPropertyName("kind")] public string Kind { get; set; } = "";
    /// <summary>
    /// These carry no JsonIgnore, so a null is still written as an explicit JSON null.
    /// </summary>
    [JsonPropertyName("type")] public string? Type { get; set; }
    [JsonPropertyName("unit")] public string? Unit { get; set; }
    [JsonPropertyName("value")] public JsonElement? Value { get; set; }
}
