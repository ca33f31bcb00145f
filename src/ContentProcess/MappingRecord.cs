/*
 * Holds one mapping record read from JSON with snake_case property names, and a Validate pass that
 * returns readable error strings instead of throwing. Any JSON property not bound to a declared
 * field lands in Extra, and Validate reports that as an error, so unknown keys are rejected rather
 * than silently dropped.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>单工件条映射记录载体，与mapping_records.jsonl每行反序列化载体。</summary>
public sealed class MappingRecord
{
    [JsonPropertyName("mapping_id")] public string MappingId { get; set; } = "";
    [JsonPropertyName("source_artifact_digest")] public string SourceArtifactDigest { get; set; } = "";
    [JsonPropertyName("locator")] public string Locator { get; set; } = "";
    [JsonPropertyName("observed_kind")] public string ObservedKind { get; set; } = "";
    [JsonPropertyName("disposition")] public string Disposition { get; set; } = "unknown";
    [JsonPropertyName("target_refs")] public List<string> TargetRefs { get; set; } = new();
    [JsonPropertyName("semantic_notes")] public string SemanticNotes { get; set; } = "";
    [JsonPropertyName("differences")] public string Differences { get; set; } = "";
    [JsonPropertyName("unresolved_questions")] public List<string> UnresolvedQuestions { get; set; } = new();
    [JsonPropertyName("evidence_refs")] public List<string> EvidenceRefs { get; set; } = new();
    [JsonPropertyName("reviewer")] public string Reviewer { get; set; } = "";
    [JsonPropertyName("revision")] public string Revision { get; set; } = "";

    /// <summary>
    /// Collects every unmatched property during deserialization; a null or empty map means the
    /// input held only known keys.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }

    /// <summary>
    /// Uses the default comparer, so disposition checks are case-sensitive. The default value
    /// "unknown" is itself in the set, so a record that never sets disposition still passes this
    /// check.
    /// </summary>
    public static readonly IReadOnlySet<string> Dispositions = new HashSet<string>
    {
        "mapped", "structural", "ignored_with_reason", "disabled_with_evidence", "decision_required", "unknown",
    };

    /// <summary>静载体级验段——外未登记键拒含防隐性意义裹挟。</summary>
    public List<string> Validate()
    {
        // Each check appends on its own, so one record can yield several errors, and an empty list
        // means valid. For example, a mapped record with no target refs and a blank reviewer
        // yields two entries.
        var errors = new List<string>();
        if (string.IsNullOrWhiteSpace(MappingId)) errors.Add("mapping_id 为空");
        if (string.IsNullOrWhiteSpace(SourceArtifactDigest)) errors.Add($"[{MappingId}] 缺源哈希绑定");
        if (string.IsNullOrWhiteSpace(Locator)) errors.Add($"[{MappingId}] 缺定位");
        if (!Dispositions.Contains(Disposition)) errors.Add($"[{MappingId}] 非法 disposition: {Disposition}");
        if (string.IsNullOrWhiteSpace(Reviewer)) errors.Add($"[{MappingId}] 缺 reviewer");
        if (string.IsNullOrWhiteSpace(Revision)) errors.Add($"[{MappingId}] 缺 revision");
        // A target is only required for mapped. The other dispositions may have an empty
        // target_refs list.
        if (Disposition == "mapped" && TargetRefs.Count == 0)
            errors.Add($"[{MappingId}] mapped 必须有 target_refs");
        if (Extra is { Count: > 0 })
            errors.Add($"[{MappingId}] 含未登记字段: {string.Join(",", Extra.Keys)}");
        return errors;
    }
}
