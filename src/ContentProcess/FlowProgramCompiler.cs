/*
 * Compiles a root flow into a self-contained program by walking the root and the subflows it calls
 * breadth-first, copying and validating each flow against the content store, and then checking
 * every subflow call against its target. Once validation passes, it gathers flow strings plus the
 * content documents and texts reachable through string tokens, then seals the program with a
 * SHA-256 digest. Any validation issue makes it return false.
 */
using System.Security.Cryptography;
using System.Text.Json; using System.Text.Json.Nodes;
namespace Lordemex.SharedLogic.ContentProcess;

public static class FlowProgramCompiler
{
    public static bool TryCompile(FlowDefinition root, IContentStore content, out FlowProgram program, out List<string> issues,
        FlowExecutionPolicy? policy = null, HashSet<string>? checkedActivities = null)
    {
        // One set serves every flow's spawn-reference check in this call, and a caller may pass
        // its own set to share it.
        checkedActivities ??= new(StringComparer.Ordinal);
        string catalogVersion = "";
        if (content is IVersionedContentStore versioned)
        {
            // Reads go through one snapshot so every lookup sees the same catalog; the version
            // comes from the snapshot when it is versioned.
            content = versioned.CaptureSnapshotStore();
            catalogVersion = (content as IVersionedContentStore)?.CatalogVersion ?? versioned.CatalogVersion;
        }
        program = new FlowProgram { RootFlowId = root.Document.Id, ConfigVersion = catalogVersion,
            Policy = policy ?? new(), Documents = new(), Texts = new() };
        issues = new();
        if (program.Policy.MaxCallDepth < 1 || program.Policy.MaxSynchronousSteps < 1)
        {
            issues.Add("执行预算必须为正数");
            return false;
        }
        Queue<FlowDefinition> queue = new(); queue.Enqueue(root);
        while (queue.Count > 0)
        {
            var f = queue.Dequeue();
            // A flow reached by several calls is compiled once.
            if (program.Flows.ContainsKey(f.Document.Id)) continue;
            // The JSON round-trip gives the program its own copy, separate from the caller's
            // object.
            var flow = JsonSerializer.Deserialize<FlowDefinition>(JsonSerializer.Serialize(f))!;
            program.Flows.Add(flow.Document.Id, flow);
            issues.AddRange(ContentValidator.ValidateFlow(flow).Select(i => $"{flow.Document.Id} {i}"));
            // After the first issue, later flows get only structural validation and no child
            // discovery.
            if (issues.Count > 0) continue;
            issues.AddRange(OwnedSpawnDefinitions.ValidateReferences(flow, content, checkedActivities));
            issues.AddRange(RewardValues.ValidateReferences(flow, content).Select(issue => $"{flow.Document.Id} {issue}"));
            issues.AddRange(ContentEncounterPools.ValidateReferences(flow, content).Select(issue => $"{flow.Document.Id} {issue}"));
            foreach (var node in flow.Nodes.Where(n => n.CapabilityRef.Id == "subflow"))
            {
                string childId = node.Params!.Value.GetProperty("flow_ref").GetString()!;
                FlowDefinition child;
                if (program.Flows.TryGetValue(childId, out var localChild)) child = localChild;
                else if (content is not null && content.TryGet(childId, out var childDoc, out _))
                    child = JsonSerializer.Deserialize<FlowDefinition>(childDoc.ToJsonString())!;
                else { issues.Add($"{flow.Document.Id}/{node.Id} 公共流程不存在: {childId}"); continue; }
                // With no entry_ref, the child must have exactly one entry: a child with two
                // entries and no entry_ref yields an issue.
                string? entryId = node.Params!.Value.TryGetProperty("entry_ref", out var entryProperty) ? entryProperty.GetString() : null;
                var entry = child.Entries.FirstOrDefault(e => e.Id == entryId || (entryId is null && child.Entries.Count == 1));
                if (entry is null) issues.Add($"{flow.Document.Id}/{node.Id} 公共流程入口不存在或未指定: {childId}/{entryId}");
                else if (FlowHost.DirectStartIssue(child) is not null)
                    issues.Add($"{flow.Document.Id}/{node.Id} 页面专属入口不能经普通公共调用进入: {childId}/{entryId}");
                // The child is queued even when its entry is bad, so its own problems are reported
                // too.
                queue.Enqueue(child);
            }
        }
        if (issues.Count > 0) return false;
        // The indexer is safe here because an empty issue list means every flow_ref was resolved
        // into Flows.
        foreach (var flow in program.Flows.Values)
            foreach (var call in flow.Nodes.Where(node => node.CapabilityRef.Id == "subflow"))
                issues.AddRange(FlowSubflows.ValidateCall(flow, call, program.Flows[call.Params!.Value.GetProperty("flow_ref").GetString()!]));
        if (issues.Count > 0) return false;
        // On duplicate keys the first flow enumerated keeps its text.
        foreach (var flow in program.Flows.Values) foreach (var pair in flow.Strings ?? new()) program.Texts.TryAdd(pair.Key, pair.Value);
        if (content is not null)
        {
            var contentIds = content.ListIds().ToHashSet(StringComparer.Ordinal);
            var localIds = program.Flows.Keys.ToHashSet();
            // localIds starts with the flow ids so flows are never added again as documents. Each
            // new content id is fetched once and its JSON is queued for scanning in turn.
            Queue<JsonElement> referenceQueue = new(program.Flows.Values.Select(flow => JsonSerializer.SerializeToElement(flow)));
            while (referenceQueue.Count > 0)
                foreach (var id in ContentReferenceIndex.StringTokens(referenceQueue.Dequeue()))
                {
                    // Texts are collected for any token the store knows, even tokens that are not
                    // document ids.
                    if (content.TryGetText(id, out var text)) program.Texts.TryAdd(id, text);
                    if (!contentIds.Contains(id) || !localIds.Add(id)) continue;
                    content.TryGet(id, out var doc, out _);
                    program.Documents.Add(id, doc);
                    referenceQueue.Enqueue(JsonSerializer.SerializeToElement(doc));
                }
        }
        // Exclude the digest itself and every other runtime result from the binding hash.
        var hashable = new { program.RootFlowId, program.Policy,
            Flows = program.Flows.OrderBy(p => p.Key, StringComparer.Ordinal).ToArray(),
            Documents = program.Documents.OrderBy(p => p.Key, StringComparer.Ordinal).ToArray(),
            Texts = program.Texts.OrderBy(p => p.Key, StringComparer.Ordinal).ToArray() };
        // ConfigVersion is not hashed, so identical content under another catalog version gives
        // the same digest.
        program.Digest = Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(hashable))).ToLowerInvariant();
        return true;
    }
}

/// <summary>
/// Holds the arguments for a flow call: JSON inputs and actor targets, each keyed by name.
/// </summary>
public sealed class FlowCallArguments
{
    public Dictionary<string, JsonElement> Inputs { get; set; } = new();
    public Dictionary<string, EventMotionTarget> Actors { get; set; } = new();
}
