/*
 * Validates encounter documents that pick among fixed encounters by condition and weight, and
 * validates flow nodes that reference encounters. Validate checks one pool document's own shape.
 * The document-level ValidateReferences reruns Validate and, only when the result is clean,
 * resolves every candidate through the content store to confirm it names an existing fixed
 * encounter rather than another pool. The flow-level overload walks encounter and battle nodes,
 * validates whatever they reference, and keeps battle nodes from starting directly from pools or
 * roster-built encounters.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

public static class ContentEncounterPools
{
    /// <summary>
    /// A document counts as a pool whenever its encounter-kind payload has an encounter_pool key,
    /// whatever that key holds.
    /// </summary>
    public static bool IsPool(ContentDocument document)
        => document.Kind == "encounter" && document.Payload is { ValueKind: JsonValueKind.Object } payload && payload.TryGetProperty("encounter_pool", out _);

    /// <summary>
    /// Non-pool documents get no issues here. A payload that mixes encounter_pool with other keys
    /// is flagged, but checking goes on.
    /// </summary>
    public static List<ValidationIssue> Validate(ContentDocument document)
    {
        var issues = new List<ValidationIssue>();
        if (!IsPool(document))
            return issues;
        issues.AddRange(ContentValidator.ValidateDocumentHeader(document));
        var payload = document.Payload!.Value;
        if (payload.EnumerateObject().Any(field => field.Name != "encounter_pool"))
            issues.Add(new ValidationIssue { Path = "/payload", Message = "候选选择与固定敌群定义须二选一；战斗页及槽位归候选敌群" });
        var pool = payload.GetProperty("encounter_pool");
        // An empty or non-array pool returns right away with the header and payload issues plus
        // this one.
        if (pool.ValueKind != JsonValueKind.Array || pool.GetArrayLength() == 0)
            return issues.Append(new ValidationIssue { Path = "/payload/encounter_pool", Message = "须声明非空敌群候选" }).ToList();
        var seen = 0;
        foreach (var candidate in pool.EnumerateArray())
        {
            // seen counts every candidate, including rejected ones, so the third entry is always
            // reported at index 2.
            var path = "/payload/encounter_pool/" + seen++;
            // encounter_ref must be a valid content id of kind encounter, and condition must be
            // present. Weight is the only optional key.
            if (candidate.ValueKind != JsonValueKind.Object || candidate.EnumerateObject().Any(field => field.Name is not ("encounter_ref" or "condition" or "weight")) ||
                !candidate.TryGetProperty("encounter_ref", out var reference) || reference.ValueKind != JsonValueKind.String ||
                !ContentIds.TryValidate(reference.GetString(), out _) || ContentIds.KindOf(reference.GetString()) != "encounter" || !candidate.TryGetProperty("condition", out var conditionElement))
            {
                issues.Add(new ValidationIssue { Path = path, Message = "候选须显式encounter_ref与纯condition" });
                continue;
            }
            if (candidate.TryGetProperty("weight", out var weight) && (weight.ValueKind != JsonValueKind.Number || !weight.TryGetInt32(out var value) || value <= 0))
                issues.Add(new ValidationIssue { Path = path + "/weight", Message = "候选权重须为正Int32整数" });
            // The condition must bind to Predicate and then pass the same checks as event page
            // conditions. Bind errors are reported at the condition path.
            try
            {
                EventPageValidation.ValidateCondition(JsonSerializer.Deserialize<Predicate>(conditionElement.GetRawText()), path + "/condition", issues);
            }
            catch (JsonException exception)
            {
                issues.Add(new ValidationIssue { Path = path + "/condition", Message = exception.Message });
            }
        }
        return issues;
    }

    public static List<ValidationIssue> ValidateReferences(ContentDocument document, IContentStore store)
    {
        var issues = Validate(document);
        // Reference checks run only on a structurally clean pool, so the candidate fields read
        // below are known to exist.
        if (!IsPool(document) || issues.Count > 0) return issues;
        foreach (var candidate in document.Payload!.Value.GetProperty("encounter_pool").EnumerateArray())
        {
            var reference = candidate.GetProperty("encounter_ref").GetString()!;
            if (!store.TryGet(reference, out _, out _))
            {
                issues.Add(new ValidationIssue { Path = "/payload/encounter_pool", Message = "候选敌群不存在: " + reference });
                continue;
            }
            var target = JsonSerializer.Deserialize<ContentDocument>(store.TryGet(reference, out var json, out _) ? json!.ToJsonString() : "{}")!;
            // A valid target is a non-pool encounter whose payload is an object with a non-blank
            // string engine_encounter_id. A pool candidate pointing at another pool fails here.
            if (IsPool(target) || target.Kind != "encounter" || target.Payload is not { ValueKind: JsonValueKind.Object } tp || !tp.TryGetProperty("engine_encounter_id", out var id) || id.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(id.GetString()))
                issues.Add(new ValidationIssue { Path = "/payload/encounter_pool", Message = "候选须引用已有固定敌群，不能嵌套池: " + reference });
        }
        return issues;
    }

    public static List<ValidationIssue> ValidateReferences(FlowDefinition flow, IContentStore? store)
    {
        var issues = new List<ValidationIssue>();
        // Without a store nothing can be resolved, so no issues are reported.
        if (store == null) return issues;
        foreach (var node in flow.Nodes.Where(node => node.CapabilityRef.Id is "encounter" or "battle"))
        {
            JsonObject? target = null;
            // Nodes whose encounter_ref is missing, is not a string or is not found in the store
            // are skipped without an issue.
            if (node.Params is { ValueKind: JsonValueKind.Object } parameters && parameters.TryGetProperty("encounter_ref", out var reference) && reference.ValueKind == JsonValueKind.String && store.TryGet(reference.GetString(), out target, out _))
            {
                var document = JsonSerializer.Deserialize<ContentDocument>(target!.ToJsonString())!;
                // Referenced non-pool encounters yield no issues from this call, while referenced
                // pools get their full structural and reference checks.
                issues.AddRange(ValidateReferences(document, store));
                // A battle node must reference a fixed encounter without battle_roster. Pools and
                // rosters have to go through an encounter node first.
                if (node.CapabilityRef.Id == "battle" && (IsPool(document) || document.Payload is not { ValueKind: JsonValueKind.Object } payload || payload.TryGetProperty("battle_roster", out _)))
                    issues.Add(new ValidationIssue { Path = "/nodes/" + node.Id, Message = "候选池或动态构成须先经encounter装配，再以encounter_result开战" });
            }
        }
        return issues;
    }
}
