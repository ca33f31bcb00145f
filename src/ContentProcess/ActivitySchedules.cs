/*
 * Recognises, parses and checks activity documents that declare an automatic schedule.
 * IsDefinition picks out activity documents whose payload op is "schedule". Validate deserializes
 * the payload into ActivityScheduleDefinition and collects every rule failure rather than stopping
 * at the first. ValidateReferences checks the trigger flow against the content store, and
 * ActivityScheduleState pairs a definition with its run bookkeeping.
 */
namespace Lordemex.SharedLogic.ContentProcess;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

public sealed class ActivityScheduleDefinition
{
    [JsonPropertyName("op")] public string Operation { get; set; } = "schedule";
    [JsonPropertyName("clock")] public string Clock { get; set; } = "";
    [JsonPropertyName("interval")] public ScheduleDuration Interval { get; set; } = new();
    [JsonPropertyName("deadline")] public ScheduleInstant? Deadline { get; set; }
    [JsonPropertyName("missedPolicy")] public string MissedPolicy { get; set; } = "";
    [JsonPropertyName("maxConcurrent")] public int MaxConcurrent { get; set; }
    [JsonPropertyName("trigger_ref")] public string TriggerRef { get; set; } = "";
    /// <summary>
    /// Collects payload keys not mapped above, and Validate rejects the document when this has any
    /// entries. Keys must match exactly as written, including the mix of missedPolicy and
    /// trigger_ref.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

public sealed class ActivityScheduleState
{
    public ActivityScheduleDefinition Definition { get; set; } = new();
    public string Status { get; set; } = "active";
    public long RegisteredAtSec { get; set; }
    public long NextDueSec { get; set; }
    public long LastDueSec { get; set; }
    public string LastOutcome { get; set; } = "";
    public string? Reason { get; set; }
    public List<string> ActiveRunIds { get; set; } = [];
    public string? PendingRunId { get; set; }
    public long? PendingOccurrenceSec { get; set; }
}

public static class ActivitySchedules
{
    public static bool IsDefinition(ContentDocument document) =>
        document.Kind == "activity" && document.Payload is JsonElement payload &&
        payload.ValueKind == JsonValueKind.Object &&
        payload.TryGetProperty("op", out var op) &&
        op.ValueKind == JsonValueKind.String &&
        op.GetString() == "schedule";

    public static List<ValidationIssue> Validate(
        ContentDocument document, out ActivityScheduleDefinition? definition)
    {
        var issues = ContentValidator.ValidateDocumentHeader(document);
        // definition stays null when the payload cannot be parsed into this shape; the catch then
        // returns only the header issues plus the parse error.
        definition = null;
        try
        {
            definition = JsonSerializer.Deserialize<ActivityScheduleDefinition>(
                document.Payload!.Value.GetRawText());
        }
        catch (JsonException exception)
        {
            issues.Add(new ValidationIssue { Path = "/payload", Message = exception.Message });
            return issues;
        }
        // Each remaining check runs regardless of earlier failures, so one call reports every
        // problem. The default empty Clock fails the real check.
        if (document.ScopeKind != "world")
            Add("自动活动调度须绑定当前服务器全服主体");
        if (definition!.Clock != "real")
            Add("业务调度只允许real，离线照走");
        // Interval passes only with a positive Value, Unit "seconds" and no extra keys. Deadline
        // may be omitted, but when present it needs the same shape with unix_seconds.
        if (definition.Interval is not { Value: > 0, Unit: "seconds", Extra: null or { Count: 0 } })
            Add("interval须显式正整数seconds");
        if (definition.Deadline is not (null or { Value: > 0, Unit: "unix_seconds", Extra: null or { Count: 0 } }))
            Add("deadline须为结束Instant，单位unix_seconds");
        if (definition.MissedPolicy is not ("coalesce" or "skip"))
            Add("missedPolicy只支持coalesce或skip");
        if (definition.MaxConcurrent <= 0 ||
            string.IsNullOrWhiteSpace(definition.TriggerRef) ||
            definition.Extra is { Count: > 0 })
            Add("须声明maxConcurrent、trigger_ref且无额外字段");
        return issues;
        void Add(string message) => issues.Add(new ValidationIssue
        { Path = "/payload", Message = message });
    }

    public static List<ValidationIssue> ValidateReferences(
        ContentDocument document, IContentStore content)
    {
        var issues = new List<ValidationIssue>();
        // Reads trigger_ref straight from the raw payload. GetProperty throws when the key is
        // absent, so this expects a payload that has already passed Validate.
        var reference = document.Payload!.Value.GetProperty("trigger_ref").GetString();
        // The else-if chain reports only the first failing stage: first an unresolved trigger,
        // then a flow or entry not bound to world scope, and only then compile errors. Each is
        // filed under /payload/trigger_ref.
        if (!FlowTriggerAdmission.Resolve(
            content, "schedule", reference,
            out var flow, out var entry, out var error))
            issues.Add(new ValidationIssue { Path = "/payload/trigger_ref", Message = error });
        else if (flow!.Document.ScopeKind != "world" || entry!.ScopeBinding?.Kind != "world")
            issues.Add(new ValidationIssue
            {
                Path = "/payload/trigger_ref",
                Message = "自动调度目标须绑定真实全服主体"
            });
        else if (!FlowProgramCompiler.TryCompile(flow, content, out _, out var compileIssues))
            issues.AddRange(compileIssues.Select(message => new ValidationIssue
            { Path = "/payload/trigger_ref", Message = message }));
        return issues;
    }
}
