/*
 * Picks which event page of a stored page set applies to a run and starts that page's flow in two
 * phases. Prepare loads or receives the compiled pages, selects a page and saves a run snapshot
 * that waits for the page view. CompleteView then checks the view receipt's token and begins the
 * flow through FlowHost.BeginSnapshot. Both phases lock on the run store object, so the load, the
 * admission checks and the save happen as one step. A repeated run id returns the stored outcome
 * marked Duplicate, or is rejected if its binding, trigger or invocation differ.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Content;

namespace Lordemex.SharedLogic.ContentProcess;

public static class EventPageHost
{
    /// <summary>
    /// Runs Prepare and, only when it reports "prepared", at once confirms the view as applied with
    /// the stored token, so the caller gets a begun flow in one call. Duplicates, rejections and
    /// the none, not_triggered, empty and already_running admissions come back as Prepare left
    /// them. The two phases take the lock separately.
    /// </summary>
    public static EventPageStartResult Start(IRunStore runs, IContentStore content, string bindingId, string runId,
        string trigger, IFactProvider facts, FlowExecutionPolicy? policy = null, ContentInvocation? invocation = null)
    {
        var prepared = Prepare(runs, content, bindingId, runId, trigger, facts, policy, invocation);
        if (!prepared.Outcome.Accepted || prepared.Outcome.Status is not "prepared")
            return prepared;
        // The token is not part of the prepare result, so it is read back from the activation that
        // SelectAndPrepare just saved under this run id.
        runs.TryLoad(runId, out var snapshot);
        return CompleteView(runs, runId, snapshot!.PageActivation!.ViewToken, true, null, facts);
    }

    public static EventPageStartResult Prepare(IRunStore runs, IContentStore content, string bindingId, string runId,
        string trigger, IFactProvider facts, FlowExecutionPolicy? policy = null, ContentInvocation? invocation = null)
    {
        lock (runs)
        {
            return PrepareLocked(runs, content, bindingId, runId, trigger, facts, policy, invocation);
        }
    }

    private static EventPageStartResult PrepareLocked(IRunStore runs, IContentStore content, string bindingId,
        string runId, string trigger, IFactProvider facts, FlowExecutionPolicy? policy, ContentInvocation? invocation)
    {
        // Restore runs before any other check, so a replayed run id gets its stored outcome even
        // if the content or the trigger registry has changed since.
        var restored = Restore(runs, bindingId, runId, trigger, invocation);
        if (restored is not null) return restored;
        if (!EventPageValidation.Triggers.Contains(trigger))
            return EventPageStartResult.Reject("未登记触发类型: " + trigger);
        if (!content.TryGet(bindingId, out var raw, out _))
            return EventPageStartResult.Reject("事件页面定义不存在: " + bindingId);
        ContentDocument binding;
        try
        {
            // The stored JsonObject is round-tripped through text to become a ContentDocument; a
            // malformed document becomes a rejection carrying the serializer's message.
            binding = JsonSerializer.Deserialize<ContentDocument>(raw.ToJsonString())!;
        }
        catch (JsonException ex)
        {
            return EventPageStartResult.Reject(ex.Message);
        }

        // Every compile issue is returned in one rejection, not only the first.
        if (!EventPageCompiler.TryCompile(binding, content, out var compiled, out var issues, policy, null))
            return EventPageStartResult.Reject([.. issues]);
        // No resolved space is passed here, so SelectAndPrepare rejects any definition whose pages
        // declare a space; those need PrepareCompiled.
        return SelectAndPrepare(runs, compiled, runId, trigger, facts, invocation, null, null);
    }

    /// <summary>
    /// Same restore-then-trigger order as PrepareLocked, for callers that already hold compiled
    /// pages and may pass a precomputed selection and the resolved scene space.
    /// </summary>
    public static EventPageStartResult PrepareCompiled(IRunStore runs, CompiledEventPages compiled, string runId,
        string trigger, IFactProvider facts, ContentInvocation invocation, EventPageSelection? selection = null,
        ResolvedEventSpace? resolvedSpace = null)
    {
        lock (runs)
        {
            var restored = Restore(runs, compiled.Binding.Id, runId, trigger, invocation);
            if (restored is not null) return restored;
            if (!EventPageValidation.Triggers.Contains(trigger))
                return EventPageStartResult.Reject("未登记触发类型: " + trigger);
            return SelectAndPrepare(runs, compiled, runId, trigger, facts, invocation, selection, resolvedSpace);
        }
    }

    /// <summary>
    /// Returns null only when the run id is unknown, which lets the caller go on to a fresh
    /// admission. A known id that has no page activation, such as a plain flow run, counts as a
    /// conflict. Flow is null for runs saved without a program, as non-selected admissions are.
    /// </summary>
    private static EventPageStartResult? Restore(IRunStore runs, string bindingId, string runId, string trigger,
        ContentInvocation? invocation)
    {
        if (!runs.TryLoad(runId, out var existing)) return null;
        var activation = existing.PageActivation;
        if (activation is null || activation.Binding.Id != bindingId || activation.Trigger != trigger
            || existing.Invocation != invocation)
            return EventPageStartResult.Reject("IDEMPOTENCY_CONFLICT: 请求标识已绑定其他事件或触发类型");
        return new EventPageStartResult
        {
            Outcome = new HostResult
            {
                Accepted = true, Duplicate = true, Status = StatusOf(existing),
                Result = existing.Result, BlockReason = existing.BlockReason
            },
            Selection = activation.Selection,
            Flow = existing.Program?.Flows[existing.Program.RootFlowId]
        };
    }

    /// <summary>
    /// Chooses the page, works out the admission status, hashes the content into a digest and a
    /// view token, and saves one snapshot for the run. Only a selected page with no other run in
    /// scope becomes a waiting run; every other admission is saved as already completed.
    /// </summary>
    private static EventPageStartResult SelectAndPrepare(IRunStore runs, CompiledEventPages compiled, string runId,
        string trigger, IFactProvider facts, ContentInvocation? invocation, EventPageSelection? selection,
        ResolvedEventSpace? resolvedSpace)
    {
        // The check looks at every page, not just the one that would be chosen. Validation
        // requires that all pages or none declare a space.
        if (compiled.Definition.Pages.Any(page => page.Space != null) && resolvedSpace is null)
            return EventPageStartResult.Reject("事件空间需要已就绪的场景上下文，不能省略定位操作");
        var binding = compiled.Binding;
        var definition = compiled.Definition;
        var programs = compiled.Programs;
        var views = compiled.Views;
        // A supplied selection is used as given; facts are refreshed and evaluated only when this
        // method selects.
        if (selection is null)
        {
            (facts as IRefreshableFactProvider)?.Refresh();
            selection = EventPageSelector.Select(definition, facts);
        }
        // An invalid selection saves nothing and is not accepted, so a retry with the same run id
        // is evaluated again rather than treated as a duplicate.
        if (selection.Status == "invalid")
            return new EventPageStartResult
            {
                Selection = selection,
                Outcome = new HostResult { Accepted = false, Status = "blocked", BlockReason = selection.Reason, Diagnostics = { selection.Reason! } }
            };
        var page = selection.Page;
        // EntryRef is dereferenced without a check because validation rejects pages without
        // entry_ref.
        var program = page is null ? null : programs[page.EntryRef!.FlowRef];
        // For example, a page with trigger "interaction" met by an "autorun" request gives
        // not_triggered. A body_empty page gives "empty" unless the trigger is "parallel", in
        // which case it is still selected.
        var activation = new EventPageActivation
        {
            Binding = binding,
            Selection = selection,
            Trigger = trigger,
            ResolvedSpace = resolvedSpace,
            AdmissionStatus = page is null ? "none"
                : page.Trigger != trigger ? "not_triggered"
                : page.BodyEmpty && trigger != "parallel" ? "empty"
                : "selected",
            ViewDocument = page?.ViewRef is null ? null : views[page.ViewRef]
        };
        // Anonymous-type property names are part of the hashed JSON, so renaming one changes every
        // digest and token.
        activation.Digest = Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(
            new { Binding = binding, Page = page?.Id, ProgramDigest = program?.Digest, view = activation.ViewDocument, space = activation.ResolvedSpace })))
            .ToLowerInvariant();
        // The token ties a receipt to this run id, this content digest and this invocation, so a
        // receipt from another run or from a different selection fails the token check in
        // CompleteViewLocked.
        activation.ViewToken = Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(new { runId, contentDigest = activation.Digest, invocation })))
            .ToLowerInvariant();
        // Non-selected admissions are saved as completed with Result set to the admission status
        // and no Program. StatusOf then reports that admission status.
        if (activation.AdmissionStatus != "selected")
        {
            runs.Save(new RunSnapshot
            {
                RunId = runId, ScopeKind = binding.ScopeKind, Status = "completed", Result = activation.AdmissionStatus,
                ContentDigest = activation.Digest, PageActivation = activation, Invocation = invocation, Trace = [.. selection.Trace]
            });
            return new EventPageStartResult
            {
                Selection = selection,
                Outcome = new HostResult { Accepted = true, Status = activation.AdmissionStatus, Result = activation.AdmissionStatus }
            };
        }
        // Checked only for pages that would run. The current run id cannot match, because Restore
        // has already handled any stored run with it.
        var existingRun = RunningInScope(runs, invocation, binding.Id, trigger);
        if (existingRun is not null)
        {
            activation.AdmissionStatus = "already_running";
            // The blocking run's id is appended to the trace so the refusal can be traced to it.
            runs.Save(new RunSnapshot
            {
                RunId = runId, ScopeKind = binding.ScopeKind, Status = "completed", Result = "already_running",
                ContentDigest = activation.Digest, PageActivation = activation, Invocation = invocation,
                Trace = [.. selection.Trace, "admission already_running: " + existingRun]
            });
            return new EventPageStartResult
            {
                Selection = selection,
                Outcome = new HostResult { Accepted = true, Status = "already_running", Result = "already_running" }
            };
        }

        // The run waits on the page_view capability with no flow begun; CompleteView's receipt
        // moves it on, and the root flow is returned so the caller can apply the view.
        activation.AdmissionStatus = "prepared";
        var root = program!.Flows[program.RootFlowId];
        runs.Save(new RunSnapshot
        {
            RunId = runId, FlowId = program.RootFlowId, ScopeKind = root.Document.ScopeKind,
            Status = "waiting", WaitingCapability = "page_view", Program = program,
            ContentDigest = activation.Digest, PageActivation = activation, Invocation = invocation,
            Trace = [.. selection.Trace]
        });
        return new EventPageStartResult
        {
            Selection = selection,
            Outcome = new HostResult { Accepted = true, Status = "prepared" },
            Flow = root
        };
    }

    public static EventPageStartResult CompleteView(IRunStore runs, string runId, string token, bool applied,
        string? failure, IFactProvider facts)
    {
        // The lock on the run store makes the load, the receipt check and the Save one step, so
        // two receipts for the same view cannot both begin the flow.
        lock (runs)
        {
            return CompleteViewLocked(runs, runId, token, applied, failure, facts);
        }
    }

    /// <summary>
    /// Checks are ordered so that missing runs, finished prepared runs, already_running admissions
    /// and wrong tokens are all rejected before any idempotency handling or state change.
    /// </summary>
    private static EventPageStartResult CompleteViewLocked(IRunStore runs, string runId, string token, bool applied,
        string? failure, IFactProvider facts)
    {
        if (!runs.TryLoad(runId, out var snapshot) || snapshot.PageActivation is null)
            return EventPageStartResult.Reject("页面视图实例不存在: " + runId);
        var activation = snapshot.PageActivation;
        // A prepared run whose stored status is no longer active, for example one ended elsewhere,
        // cannot be started late by a receipt.
        if (activation.AdmissionStatus == "prepared" && !RunSnapshot.IsActiveStatus(snapshot.Status))
            return EventPageStartResult.Reject("已结束实例不再接受待确认页面视图");
        // already_running snapshots carry a token too, but never accept a receipt.
        if (activation.AdmissionStatus == "already_running")
            return EventPageStartResult.Reject("未获准启动的信号没有待确认页面视图");
        if (activation.ViewToken != token)
            return EventPageStartResult.Reject("页面视图回执不属于当前选择");
        var outcome = applied ? "applied" : "failed";
        // An applied receipt for a run already marked selected that still has zero visits and
        // still waits on page_view begins the flow again instead of reporting a duplicate.
        if (activation.ViewOutcome == "applied" && applied && snapshot.VisitCount == 0 && snapshot.WaitingCapability == "page_view" && activation.AdmissionStatus == "selected")
        {
            var begun = FlowHost.BeginSnapshot(runs, snapshot, facts, activation.Selection.Page!.EntryRef!.EntryId);
            return new EventPageStartResult
            {
                Selection = activation.Selection,
                Flow = snapshot.Program!.Flows[snapshot.Program.RootFlowId],
                Outcome = begun
            };
        }
        // Receipts are idempotent by outcome. Applied after applied is a Duplicate carrying the
        // stored status; failed after applied is a conflict.
        if (activation.ViewOutcome is not null)
            return activation.ViewOutcome == outcome
                ? new EventPageStartResult
                {
                    Selection = activation.Selection, Flow = snapshot.Program?.Flows[snapshot.Program.RootFlowId],
                    Outcome = new HostResult { Accepted = true, Duplicate = true, Status = StatusOf(snapshot), Result = snapshot.Result, BlockReason = snapshot.BlockReason }
                }
                : EventPageStartResult.Reject("IDEMPOTENCY_CONFLICT: 同一视图回执结果不同");
        // The outcome is recorded before branching, so a later receipt for this view always takes
        // the idempotency path above.
        activation.ViewOutcome = outcome;
        // A failed view blocks the run with the caller's failure text. With view_failed, StatusOf
        // reports the snapshot status "blocked".
        if (!applied)
        {
            snapshot.Status = "blocked";
            snapshot.BlockReason = "页面视图未就绪: " + failure;
            activation.AdmissionStatus = "view_failed";
            runs.Save(snapshot);
            return new EventPageStartResult
            {
                Selection = activation.Selection,
                Outcome = new HostResult { Accepted = true, Status = "blocked", BlockReason = snapshot.BlockReason }
            };
        }
        // Reached only by none, not_triggered and empty admissions, which have a token but no
        // flow. The receipt is stored and their admission status is reported.
        if (activation.AdmissionStatus != "prepared")
        {
            runs.Save(snapshot);
            return new EventPageStartResult
            {
                Selection = activation.Selection,
                Outcome = new HostResult { Accepted = true, Status = activation.AdmissionStatus, Result = snapshot.Result }
            };
        }
        // Set before BeginSnapshot so StatusOf reports the run's own status from here on, and a
        // repeat receipt meets the begin-again case above.
        activation.AdmissionStatus = "selected";
        var result = FlowHost.BeginSnapshot(runs, snapshot, facts, activation.Selection.Page!.EntryRef!.EntryId);
        return new EventPageStartResult
        {
            Selection = activation.Selection,
            Flow = snapshot.Program!.Flows[snapshot.Program.RootFlowId],
            Outcome = result
        };
    }

    /// <summary>
    /// Returns the id of the first active page run with the same owner account and content
    /// instance, and the same parallel or non-parallel class as the request, or null if there is
    /// none. Non-parallel requests match any such run whatever its binding. Parallel runs must also
    /// share scene and instance owner.
    /// </summary>
    public static string? RunningInScope(IRunStore runs, ContentInvocation? invocation, string bindingId, string trigger)
    {
        var target = invocation?.Target;
        foreach (var id in runs.ListActiveRuns())
        {
            // Active runs without a page activation are not event page runs and never block
            // admission.
            if (!runs.TryLoad(id, out var snapshot) || snapshot.PageActivation is not { } activation)
                continue;
            var foundTarget = snapshot.Invocation?.Target;
            // The last term compares two booleans, the stored run's parallel-ness and the
            // request's. For example a stored "parallel" run never blocks an "interaction"
            // request.
            if (snapshot.Invocation?.OwnerAccountId != invocation?.OwnerAccountId
                || snapshot.Invocation?.ContentInstanceId != invocation?.ContentInstanceId
                || activation.Trigger == "parallel" != (trigger == "parallel"))
                continue;
            // && binds tighter than ||, so any non-parallel trigger matches here. For parallel
            // triggers without a target the binding id must match; with a target, the kind and
            // entity id must match.
            var parallelScopeMatches = trigger != "parallel"
                || foundTarget?.SceneId == target?.SceneId
                && foundTarget?.InstanceOwnerId == target?.InstanceOwnerId
                && !(target is null
                    ? activation.Binding.Id != bindingId
                    : foundTarget?.Kind != target.Kind || foundTarget?.EntityId != target.EntityId);
            if (!parallelScopeMatches)
                continue;
            return id;
        }
        return null;
    }

    /// <summary>
    /// Reports the admission status until the run is selected or its view fails. For example a
    /// prepared run reads "prepared", not its snapshot status "waiting". Requires a page activation
    /// on the snapshot.
    /// </summary>
    public static string StatusOf(RunSnapshot snapshot) => snapshot.PageActivation!.AdmissionStatus is "selected" or "view_failed"
        ? snapshot.Status : snapshot.PageActivation.AdmissionStatus;
}

/// <summary>事件页面定义：legagent set_event_pages → world/event_pages。
/// 优先级/条件/入口/视图四槽各一处，由选择器一次求值并绑定。无页面须显式hide（源clear_page_settings）；
/// touch自定义半径20/30的Layer插槽登记，触发族按源。</summary>
public sealed class EventPageSet
{
    /// <summary>
    /// Must be "event_pages"; TryRead reports any other value.
    /// </summary>
    [JsonPropertyName("op")] public string Operation { get; set; } = "";
    /// <summary>
    /// A missing "pages" property makes deserialization throw, which TryRead reports at /payload.
    /// An explicit null is caught separately.
    /// </summary>
    [JsonPropertyName("pages")][JsonRequired] public List<EventPage> Pages { get; set; } = new();
    /// <summary>
    /// Copied into every selection; TryRead accepts only "hide".
    /// </summary>
    [JsonPropertyName("no_match")] public string NoMatch { get; set; } = "";
    /// <summary>
    /// Collects unknown payload properties so TryRead can report them by name.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

public sealed class EventPage
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    /// <summary>
    /// Nullable so a missing priority can be reported; the selector dereferences it after
    /// validation.
    /// </summary>
    [JsonPropertyName("priority")] public int? Priority { get; set; }
    [JsonPropertyName("trigger")] public string Trigger { get; set; } = "";
    [JsonPropertyName("condition")] public Predicate? Condition { get; set; }
    /// <summary>
    /// The property must be present but may be null, meaning the page has no view document.
    /// </summary>
    [JsonPropertyName("view_ref")][JsonRequired] public string? ViewRef { get; set; }
    [JsonPropertyName("entry_ref")] public EventPageEntry? EntryRef { get; set; }
    [JsonPropertyName("space")] public EventSpaceSettings? Space { get; set; }
    [JsonPropertyName("motion")] public EventMotionSettings? Motion { get; set; }
    /// <summary>
    /// Used by SelectAndPrepare to give the "empty" admission to non-parallel pages.
    /// </summary>
    [JsonPropertyName("body_empty")][JsonRequired] public bool BodyEmpty { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

public sealed class EventPageEntry
{
    [JsonPropertyName("flow_ref")] public string FlowRef { get; set; } = "";
    [JsonPropertyName("entry_id")] public string EntryId { get; set; } = "";
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// Status is "none" when no page matched, "selected" with Page set, or "invalid" with Reason set.
/// Trace holds one line per evaluated page.
/// </summary>
public sealed class EventPageSelection
{
    public string Status { get; set; } = "";
    public EventPage? Page { get; set; }
    public string NoMatch { get; set; } = "";
    public string? Reason { get; set; }
    public List<string> Trace { get; set; } = new();
}

/// <summary>
/// Persisted inside the run snapshot; Restore, CompleteView and RunningInScope read their checks
/// from it.
/// </summary>
public sealed class EventPageActivation
{
    public ContentDocument Binding { get; set; } = new();
    public EventPageSelection Selection { get; set; } = new();
    public string Trigger { get; set; } = "";
    public string AdmissionStatus { get; set; } = "";
    public string Digest { get; set; } = "";
    public JsonObject? ViewDocument { get; set; }
    /// <summary>
    /// Left out of the serialized JSON when null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContentCharacterAppearanceDto? RoleAppearance { get; set; }
    public ResolvedEventSpace? ResolvedSpace { get; set; }
    public string ViewToken { get; set; } = "";
    public string? ViewOutcome { get; set; }
}

public static class EventPageValidation
{
    /// <summary>
    /// Used both for request triggers and for each page's declared trigger.
    /// </summary>
    public static readonly IReadOnlySet<string> Triggers = new HashSet<string>
        { "interaction", "player_touch", "event_touch", "autorun", "parallel" };

    /// <summary>
    /// Uses TryGetValue, so a non-string kind or op yields false instead of throwing.
    /// </summary>
    public static bool IsDefinition(JsonObject raw)
    {
        return raw["kind"] is JsonValue k && k.TryGetValue<string>(out var kind) && kind == "world"
            && raw["payload"] is JsonObject payload && payload["op"] is JsonValue op
            && op.TryGetValue<string>(out var text) && text == "event_pages";
    }

    /// <summary>
    /// Paths use the page id, not its index, so pages with empty or duplicate ids share a path.
    /// Null pages and a null list yield nothing.
    /// </summary>
    public static IEnumerable<(string Path, string Target)> References(EventPageSet definition)
    {
        foreach (var page in definition.Pages ?? new List<EventPage>())
        {
            if (page?.EntryRef is { } entry)
                yield return ($"/payload/pages/{page.Id}/entry_ref", entry.FlowRef);
            if (page?.ViewRef is { } view)
                yield return ($"/payload/pages/{page.Id}/view_ref", view);
        }
    }

    /// <summary>
    /// Same test as the JsonObject overload, applied to an already parsed document.
    /// </summary>
    public static bool IsDefinition(ContentDocument doc)
    {
        return doc.Kind == "world" && doc.Payload is { ValueKind: JsonValueKind.Object } payload
            && payload.TryGetProperty("op", out var o) && o.ValueKind == JsonValueKind.String
            && o.GetString() == "event_pages";
    }

    /// <summary>
    /// Gathers every issue instead of stopping at the first. Only an unreadable payload or a null
    /// pages list end it early.
    /// </summary>
    public static bool TryRead(ContentDocument doc, out EventPageSet? definition, out List<ValidationIssue> issues)
    {
        issues = ContentValidator.ValidateDocumentHeader(doc);
        definition = null;
        if (doc.Kind != "world") issues.Add(new ValidationIssue
            { Path = "/kind", Message = "事件页面定义须为world" });
        try
        {
            if (doc.Payload is not { ValueKind: JsonValueKind.Object })
                throw new JsonException("事件页面定义缺payload对象");
            definition = JsonSerializer.Deserialize<EventPageSet>(doc.Payload.Value.GetRawText())!;
        }
        catch (JsonException ex)
        {
            issues.Add(new ValidationIssue { Path = "/payload", Message = ex.Message });
            return false;
        }
        if (definition.Operation != "event_pages")
            issues.Add(new ValidationIssue { Path = "/payload/op", Message = "只支持event_pages操作" });
        if (definition.NoMatch != "hide")
            issues.Add(new ValidationIssue { Path = "/payload/no_match", Message = "无页面时须显式hide（源clear_page_settings）" });
        if (definition.Extra is { Count: > 0 })
            issues.Add(new ValidationIssue { Path = "/payload", Message = "含未登记字段: " + string.Join(",", definition.Extra.Keys) });
        var ids = new HashSet<string>(StringComparer.Ordinal);
        var priorities = new HashSet<int>();
        if (definition.Pages is null)
        {
            issues.Add(new ValidationIssue { Path = "/payload/pages", Message = "pages须为数组" });
            return false;
        }
        foreach (var page in definition.Pages)
        {
            // A null page still gets a path, ending in "/payload/pages/".
            var path = "/payload/pages/" + page?.Id;
            if (page is null) { issues.Add(new ValidationIssue { Path = path, Message = "页面须为对象" }); continue; }
            if (string.IsNullOrWhiteSpace(page.Id) || !ids.Add(page.Id))
                issues.Add(new ValidationIssue { Path = path + "/id", Message = "页面id为空或重复" });
            // Uniqueness gives the selector a strict order. For example priorities 5, 5 are
            // rejected on the second page.
            if (page.Priority is not { } p || !priorities.Add(p))
                issues.Add(new ValidationIssue { Path = path + "/priority", Message = "priority须显式且唯一" });
            if (!Triggers.Contains(page.Trigger))
                issues.Add(new ValidationIssue { Path = path + "/trigger", Message = "未登记触发类型: " + page.Trigger });
            if (page.Extra is { Count: > 0 })
                issues.Add(new ValidationIssue { Path = path, Message = "页面含未登记字段: " + string.Join(",", page.Extra.Keys) });
            ValidateCondition(page.Condition, path + "/condition", issues);
            if (page.Space is not null)
            {
                EventSpace.Validate(page.Space, path + "/space", issues);
                // Touch pages need a half extent of exactly 20 or 30 and an explicit
                // has_character; for example 25 or a missing has_character is an issue.
                if (page.Trigger is "player_touch" or "event_touch"
                    && (page.Space.TouchHalfExtentWorld is not (20 or 30) || page.Space.HasCharacter is null))
                    issues.Add(new ValidationIssue { Path = path + "/space", Message = "接触页须有明确源接触半径20/30 world及has_character" });
            }
            if (page.Motion is not null)
                EventMotionValidation.ValidateSettings(page.Motion, page.Space, path + "/motion", issues);
            if (page.EntryRef is null) issues.Add(new ValidationIssue { Path = path + "/entry_ref", Message = "缺页面入口引用" });
            else
            {
                if (!ContentIds.TryValidate(page.EntryRef.FlowRef, out _) || ContentIds.KindOf(page.EntryRef.FlowRef) != "flow")
                    issues.Add(new ValidationIssue { Path = path + "/entry_ref/flow_ref", Message = "页面入口须引用flow" });
                if (string.IsNullOrWhiteSpace(page.EntryRef.EntryId)) issues.Add(new ValidationIssue
                    { Path = path + "/entry_ref/entry_id", Message = "须显式入口id" });
                if (page.EntryRef.Extra is { Count: > 0 }) issues.Add(new ValidationIssue
                    { Path = path + "/entry_ref", Message = "入口引用含未登记字段" });
            }
            if (page.ViewRef is not null && !ContentIds.TryValidate(page.ViewRef, out var viewRefError))
                issues.Add(new ValidationIssue { Path = path + "/view_ref", Message = viewRefError! });
        }
        // Mixing pages with and without space is rejected, matching SelectAndPrepare's
        // all-or-nothing space requirement.
        if (definition.Pages.Any(page => page?.Space is not null) && definition.Pages.Any(page => page?.Space is null))
            issues.Add(new ValidationIssue { Path = "/payload/pages", Message = "含空间的定义须为每个页面显式声明space，无定位页使用空position_ops" });
        return issues.Count == 0;
    }

    /// <summary>
    /// Walks the condition tree recursively, adding issues with item-index paths such as
    /// "/condition/items/0". A pred leaf must be a registered predicate other than random.chance,
    /// without items. "not" needs exactly one item and "any" at least one. "all" may be empty,
    /// which makes a condition always true. For example {"op":"any","items":[]} is reported as an
    /// illegal combination.
    /// </summary>
    internal static void ValidateCondition(Predicate? condition, string path, List<ValidationIssue> issues)
    {
        if (condition is null) { issues.Add(new ValidationIssue
            { Path = path, Message = "页面须显式条件（无条件用all空列表）" }); return; }
        if (condition.Extra is { Count: > 0 }) issues.Add(new ValidationIssue
            { Path = path, Message = "条件含未登记字段" });
        if (condition.Op == "pred")
        {
            if (condition.Pred is null || !PredicateEvaluator.RegisteredPredicates.Contains(condition.Pred)
                || condition.Pred == "random.chance")
                issues.Add(new ValidationIssue { Path = path, Message = "页面只允许已注册纯谓词，随机须独立决策" });
            if (condition.Items is not null) issues.Add(new ValidationIssue { Path = path, Message = "pred不能同时声明items" });
            if (condition.Pred == "value.compare")
                FlowValues.ValidateComparison(condition, null, path, issues);
            FlowValues.ValidateActorAndTeamCondition(condition, null, path, issues);
        }
        else if (condition.Op is "all" or "any" or "not"
            && condition.Items is { } && (condition.Op != "not" || condition.Items.Count == 1)
            && (condition.Op != "any" || condition.Items.Count > 0))
        {
            if (condition.Pred is not null || condition.Args is not null)
                issues.Add(new ValidationIssue { Path = path, Message = "条件组合不能同时声明pred/args" });
            for (var i = 0; i < condition.Items.Count; i++)
                ValidateCondition(condition.Items[i], path + "/items/" + i, issues);
        }
        else issues.Add(new ValidationIssue { Path = path, Message = "非法条件组合或子项数量" });
    }
}

/// <summary>选择器：优先级严格降序，首个条件真者胜出并以该条件求值结果绑定入口。</summary>
public static class EventPageSelector
{
    /// <summary>
    /// Evaluates pages from highest priority down and stops at the first page whose result is not
    /// False. If every page is False, Status stays "none" and Page stays null, which
    /// SelectAndPrepare turns into the "none" admission.
    /// </summary>
    public static EventPageSelection Select(EventPageSet definition, IFactProvider facts)
    {
        var selection = new EventPageSelection { Status = "none", NoMatch = definition.NoMatch };
        // Priority!.Value relies on TryRead having required a priority on every page.
        foreach (var page in definition.Pages.OrderByDescending(p => p.Priority!.Value))
        {
            var outcome = FlowLocalFacts.Evaluate(page.Condition!, facts, null, null, null, 0);
            selection.Trace.Add($"page {page.Id} priority={page.Priority}: {outcome.Result} {outcome.Reason}");
            // A blocked result invalidates the whole selection, even when a lower-priority page
            // would have matched.
            if (outcome.Result is PredResult.BlockedPrivacy or PredResult.BlockedCandidateTooMany)
            {
                selection.Status = "invalid";
                selection.Reason = "页面" + page.Id + ": " + outcome.Reason;
                break;
            }
            // Only an explicit False skips a page; True selects it (Unknown and Invalid ended above).
            if (outcome.Result == PredResult.False) continue;
            selection.Status = "selected";
            selection.Page = page;
            break;
        }
        return selection;
    }
}
