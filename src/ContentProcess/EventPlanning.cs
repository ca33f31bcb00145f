/*
 * Compiles an event page set into an immutable plan. It copies the binding document, reads the
 * page definition, compiles each page's entry flow once per flow ref, and checks that the entry
 * exists on the root flow with event_page admission. It also loads each referenced view once and
 * cross-checks its random heading against the page's space. Issues from all pages are gathered,
 * and a plan is produced only when there are none.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>编译后的不可变页面集合。保留本次权威读取的绑定文档，避免激活后再次向内容库要求资源。</summary>
public sealed class CompiledEventPages
{
    /// <summary>
    /// Holds the copy made in TryCompile, not the caller's instance.
    /// </summary>
    public ContentDocument Binding { get; init; } = new();
    public EventPageSet Definition { get; init; } = new();
    /// <summary>
    /// Keyed by flow ref, and Views by view ref, both with ordinal comparison.
    /// </summary>
    public Dictionary<string, FlowProgram> Programs { get; init; } = new();
    public Dictionary<string, JsonObject> Views { get; init; } = new();

}

/// <summary>编译页面引用的流程与视图。数据验证在此层收敛；规则只由页面选择器解释。</summary>
public static class EventPageCompiler
{
    /// <summary>
    /// Returns false with the collected issues on any failure, and plan stays null in that case.
    /// </summary>
    public static bool TryCompile(
        ContentDocument original,
        IContentStore content,
        out CompiledEventPages? plan,
        out List<string> issues,
        FlowExecutionPolicy? policy = null,
        HashSet<string>? checkedActivities = null)
    {
        // Passed through to FlowProgramCompiler for every page, so a caller can share one set
        // across calls.
        checkedActivities ??= new HashSet<string>(StringComparer.Ordinal);
        plan = null;
        // The JSON round trip gives an independent copy, so later changes to original do not reach
        // the plan.
        var binding = JsonSerializer.Deserialize<ContentDocument>(
            JsonSerializer.Serialize(original))!;
        // If the page definition cannot be read, only those issues are returned and no flow is
        // compiled.
        if (!EventPageValidation.TryRead(binding, out var definition, out var pageIssues))
        {
            issues = pageIssues.Select(i => i.ToString()).ToList();
            return false;
        }

        issues = [];
        var programs = new Dictionary<string, FlowProgram>(StringComparer.Ordinal);
        var views = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
        var existing = content.ListIds().ToHashSet(StringComparer.Ordinal);
        // Ensures each nested flow's reference check runs once, even when several programs include
        // it.
        var checkedFlows = new HashSet<string>(StringComparer.Ordinal);
        foreach (var page in definition.Pages)
        {
            var entry = page.EntryRef;
            // Caching by FlowRef means pages that share a flow compile it once.
            if (!programs.TryGetValue(entry.FlowRef, out var program))
            {
                if (!content.TryGet(entry.FlowRef, out var node, out var readError))
                {
                    issues.Add($"页面{page.Id}入口流程不存在: {entry.FlowRef}");
                    continue;
                }
                FlowDefinition flow;
                try
                {
                    flow = JsonSerializer.Deserialize<FlowDefinition>(
                        node!.ToJsonString())!;
                }
                catch (JsonException ex)
                {
                    issues.Add($"页面{page.Id}: {ex.Message}");
                    continue;
                }
                if (!FlowProgramCompiler.TryCompile(flow, content, out program,
                        out var flowIssues, policy, checkedActivities))
                {
                    issues.AddRange(flowIssues);
                    // A failed compile is not cached, so another page with the same FlowRef
                    // compiles again and may repeat these issues.
                    continue;
                }
                programs[entry.FlowRef] = program;
                foreach (var nested in program.Flows.Values.Where(f => checkedFlows.Add(f.Document.Id)))
                    issues.AddRange(ContentValidator.ValidateFlowReferences(nested, existing)
                        .Select(i => $"{nested.Document.Id} {i}"));
            }
            // The entry is looked up only in the root flow. SingleOrDefault throws if more than
            // one entry has that Id.
            var active = program.Flows[program.RootFlowId];
            var flowEntry = active.Entries.SingleOrDefault(e => e.Id == entry.EntryId);
            if (flowEntry is null)
                issues.Add($"页面{page.Id}入口不存在: {entry.FlowRef}/{entry.EntryId}");
            else if (program.Flows[program.RootFlowId].Admission != "event_page")
                issues.Add($"页面{page.Id}须引用event_page专属入口: {entry.FlowRef}/{entry.EntryId}");
            var viewRef = page.ViewRef;
            // Each view is fetched once and deep-cloned, which detaches it from the store's node.
            if (viewRef is not null && !views.ContainsKey(viewRef))
            {
                if (!content.TryGet(viewRef, out var view, out _))
                    issues.Add($"页面{page.Id}视图引用不存在: {viewRef}");
                else views[viewRef] = (JsonObject)view!.DeepClone();
            }
            // When a view's payload sets heading_random to true, the page's Space must also set
            // HeadingRandom to true.
            if (viewRef is not null && views.TryGetValue(viewRef, out var viewDocument) &&
                viewDocument["payload"] is JsonObject payload &&
                payload["heading_random"]?.GetValue<bool>() == true &&
                page.Space?.HeadingRandom != true)
                issues.Add($"页面{page.Id}随机朝向须在空间中同样声明");
        }
        if (issues.Count > 0) return false;
        plan = new CompiledEventPages { Binding = binding, Definition = definition,
            Programs = programs, Views = views };
        return true;
    }
}

/// <summary>流程拒绝会保留真实诊断，并按宿主协议转为 blocked。</summary>
public sealed class EventPageStartResult
{
    public HostResult Outcome { get; init; } = new();
    public EventPageSelection Selection { get; init; } = new();
    public FlowDefinition? Flow { get; init; }
    /// <summary>
    /// Diagnostics keeps each reason separately, while Selection.Reason joins them, so ("a", "b")
    /// becomes "a;b". Flow stays null.
    /// </summary>
    public static EventPageStartResult Reject(params string[] reasons) => new()
    {
        Outcome = new HostResult { Accepted = false, Status = "blocked", Diagnostics = reasons.ToList() },
        Selection = new EventPageSelection
            { Status = "invalid", Reason = string.Join(";", reasons) }
    };
}
