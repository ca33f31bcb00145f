/*
 * Drives persisted flow runs through a run store. Start checks, compiles and either hands plans
 * with sourced entries to trigger admission or builds a snapshot and advances it from the start
 * port. Deliver feeds one acknowledged port result for the current node back into the run, Recover
 * returns still-unobserved pending intents, and Stop cancels or blocks a run together with its
 * child runs. Creation, delivery and recovery consult the store's optional context guard: a paused
 * issue keeps the run and reports Deferred, while any other issue stops it. Reused run ids and
 * processed input ids return stored state marked Duplicate instead of advancing again.
 * FlowLocalFacts wraps an external fact provider so locals, inputs, subject expressions and
 * per-run random decisions are resolved before predicates reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// Schema 2 宿主边界。调用方先给受控 RunId 和输入 ID 去重，再把 Intent 交给具体玩法端口。
/// </summary>
public static class FlowHost
{
    public static HostResult Start(
        IRunStore runs,
        FlowDefinition plan,
        string runId,
        IFactProvider facts,
        IContentStore? content = null,
        FlowExecutionPolicy? policy = null,
        ContentInvocation? invocation = null,
        FlowCallArguments? arguments = null)
    {
        // A run id that already exists is not started again. Its stored status, result and
        // admission outcome come back as a duplicate, but only if the checks below pass.
        if (runs.TryLoad(runId, out var existing))
        {
            if (existing.PageActivation != null)
                return HostResult.Reject("IDEMPOTENCY_CONFLICT: 事件实例须经事件入口恢复");
            // The same id reused with a different invocation is a conflict, not a duplicate.
            if (existing.Invocation != invocation)
                return HostResult.Reject("IDEMPOTENCY_CONFLICT: 实例发起身份不同");
            return new HostResult
            {
                Accepted = true,
                Duplicate = true,
                Status = existing.Status,
                Result = existing.Result,
                AdmissionPort = existing.Admission?.Outcome
            };
        }
        // A failed compile blocks the start before anything is saved, and the compiler diagnostics
        // are returned.
        if (!FlowProgramCompiler.TryCompile(plan, content, out var program, out var diags, policy))
            return new HostResult { Accepted = false, Status = "blocked", Diagnostics = diags };
        var directIssue = DirectStartIssue(plan);
        // An event_page plan may start here only when the trigger source is battle.page and the
        // plan declares a battle.page entry. Any other direct start gets the DirectStartIssue
        // message.
        if (directIssue != null &&
            (invocation?.Trigger?.Source != "battle.page" ||
             !plan.Entries.Any(entry => entry.Source == "battle.page")))
            return HostResult.Reject(directIssue);
        // Every compiled flow is scanned, not just the root. A say node whose speaker_source
        // parameter is the string event makes the whole start fail, because such runs must start
        // through the event entry.
        if (program.Flows.Values.Any(flow =>
                flow.Nodes.Any(node => node.CapabilityRef.Id == "say" &&
                    node.Params is { } p && p.TryGetProperty("speaker_source", out var src) &&
                    src.GetString() == "event")))
            return HostResult.Reject("继承事件说话人的流程须经事件入口启动");
        // Root arguments are bound against the root flow before any admission or snapshot. Any
        // binding issue returns status blocked with those issues.
        var argumentsIssue = FlowSubflows.BindRootArguments(
            program.Flows[program.RootFlowId], arguments, out var rootArguments);
        if (argumentsIssue.Count > 0)
            return new HostResult { Status = "blocked", Diagnostics = argumentsIssue };
        // If any entry declares a source, the run must go through trigger admission, which needs a
        // trigger on the invocation. Plans whose entries all lack a source start the root flow
        // directly.
        if (plan.Entries.Any(entry => entry.Source is not null))
        {
            if (invocation?.Trigger is null)
                return HostResult.Reject("已登记入口须由权威触发源发起");
            return FlowTriggerAdmission.Start(
                runs, program, runId, facts, invocation, rootArguments);
        }
        return StartCompiled(runs, program, runId, facts,
            invocation: invocation, arguments: rootArguments);
    }

    /// <summary>
    /// A non-null result means the plan may not be started directly. Start still allows the
    /// battle.page case.
    /// </summary>
    public static string? DirectStartIssue(FlowDefinition plan) =>
        plan.Admission == "event_page"
            ? "页面专属入口须经事件页面选择器启动" : null;

    /// <summary>
    /// Builds a fresh snapshot for flowId, or the root flow when flowId is null. The digest is
    /// taken from the page activation when there is one and from the program otherwise. Inputs and
    /// actors default to empty. The snapshot is then passed to BeginSnapshot.
    /// </summary>
    internal static HostResult StartCompiled(
        IRunStore runs, FlowProgram program, string runId, IFactProvider facts,
        string? entryId = null, EventPageActivation? activation = null,
        ContentInvocation? invocation = null,
        string? flowId = null,
        FlowCallArguments? arguments = null,
        FlowParentCall? parentCall = null,
        int callDepth = 0,
        FlowAdmissionRecord? admission = null)
    {
        var flow = program.Flows[flowId ?? program.RootFlowId];
        var snap = new RunSnapshot
        {
            RunId = runId,
            FlowId = flow.Document.Id,
            ActiveFlowId = flow.Document.Id,
            ContentDigest = activation?.Digest ?? program.Digest,
            ConfigVersion = program.ConfigVersion ?? "",
            Program = program,
            ScopeKind = flow.Document.ScopeKind,
            PageActivation = activation,
            Invocation = invocation,
            Inputs = arguments?.Inputs ?? new(),
            ActorBindings = arguments?.Actors ?? new(),
            ParentCall = parentCall,
            CallDepth = callDepth,
            Admission = admission,
        };
        // Admission and page-selection traces are added before BeginSnapshot, so they come ahead
        // of whatever the first advance records.
        if (admission is not null)
            snap.Trace.Add(
                $"trigger admitted source={admission.Source} ref={admission.TriggerRef} entry={admission.EntryId} scope={admission.ScopeKind}/{admission.ScopeId} concurrency={admission.ConcurrencyKey}");
        if (activation is not null) snap.Trace.AddRange(activation.Selection.Trace);
        return BeginSnapshot(runs, snap, facts, entryId);
    }

    /// <summary>
    /// Acts as the creation barrier. On a paused context issue the unadvanced snapshot is saved and
    /// Deferred is returned; any other issue stops the run. Otherwise the snapshot is advanced once
    /// with a start input on entryId as the port, its intents are recorded, and it is saved.
    /// </summary>
    internal static HostResult BeginSnapshot(
        IRunStore runs, RunSnapshot snap, IFactProvider facts, string? entryId)
    {
        if (runs is IRunContextGuard contextGuard &&
            contextGuard.CheckContext(snap, "start") is { } issue)
        {
            if (!issue.Paused)
                return StopSnapshot(runs, snap, issue);
            // 暂停使实例仍处于创建屏障；保存为可恢复状态，不执行第一个节点语义。
            runs.Save(snap);
            return new HostResult { Deferred = true, Status = snap.Status };
        }
        var flow = snap.Program.Flows[snap.FlowId];
        // Status and waiting fields are reset before the first advance, so a snapshot saved
        // earlier at the barrier starts clean.
        snap.Status = "created";
        snap.WaitingCapability = null;
        snap.WaitingForPort = null;
        // 事件 Action 刚设置的 flag 必须可见。
        if (facts is IRefreshableFactProvider refreshable)
            refreshable.Refresh();
        var transition = FlowCore.Advance(
            flow, snap, new InputEnvelope { Type = "start", Port = entryId }, facts);
        // Intents are recorded on the transition's snapshot before the save, so child run ids,
        // waits and pending intents are persisted together.
        RecordPending(transition);
        runs.Save(transition.Snapshot);
        // Accepted depends only on whether Advance produced diagnostics; the snapshot is saved in
        // both cases.
        return new HostResult
        {
            Accepted = transition.Diagnostics.Count == 0,
            Status = transition.Snapshot.Status,
            Result = transition.Snapshot.Result,
            BlockReason = transition.Snapshot.BlockReason,
            NewIntents = transition.Intents,
            Diagnostics = transition.Diagnostics
        };
    }

    /// <summary>
    /// Applies one acknowledged result, given as port, to the run's current node. inputId is the
    /// deduplication key for that result.
    /// </summary>
    public static HostResult Deliver(
        IRunStore runs,
        FlowDefinition plan,
        string runId,
        string inputId,
        string port,
        IFactProvider facts,
        FlowEventEnvelope? eventEnvelope = null)
    {
        if (!runs.TryLoad(runId, out var snap)) return HostResult.Reject($"实例不存在: {runId}");
        // A processed input id is answered as a duplicate without advancing, so redelivering the
        // same result is harmless.
        if (snap.ProcessedInputs.Contains(inputId))
            return new HostResult { Accepted = true, Duplicate = true, Status = snap.Status, Result = snap.Result };
        // An envelope passed by the caller takes precedence; otherwise one stored earlier under
        // the same input id is used.
        eventEnvelope ??= snap.ReceivedEvents.GetValueOrDefault(inputId);
        var stashed = snap.DeferredInputs.SingleOrDefault(input => input.InputId == inputId);
        // A stashed input redelivered with a different port is a conflict. With the same port,
        // this call resumes that deferred input.
        if (stashed is not null && stashed.Port != port)
            return HostResult.Reject("IDEMPOTENCY_CONFLICT: 暂存输入结果不同");
        // 远侧结果到达也属于该实例的下一次调度。Deferred 输入耐久保留，暂停后重新投递。
        if (RunSnapshot.IsActiveStatus(snap.Status) &&
            runs is IRunContextGuard contextGuard &&
            contextGuard.CheckContext(snap, inputId) is { } issue)
        {
            if (!issue.Paused)
                return StopSnapshot(runs, snap, issue);
            // Under a paused context the input is stashed only once. A repeat delivery reports
            // Duplicate and saves nothing new.
            if (stashed is null)
            {
                snap.DeferredInputs.Add(new DeferredFlowInput(inputId, port));
                runs.Save(snap);
            }
            return new HostResult
            {
                Deferred = true,
                Duplicate = stashed is not null,
                Status = snap.Status
            };
        }
        // resumedFromDeferral records whether this call drains a stashed input, so the failure
        // path below still saves the shortened deferred list.
        var resumedFromDeferral = snap.DeferredInputs.RemoveAll(
            input => input.InputId == inputId) > 0;
        if (facts is IRefreshableFactProvider refreshable) refreshable.Refresh();
        // The pending intent and the current node id are captured before Advance can move
        // CurrentNode. The wait result and the intent removal then apply to the node that was
        // acknowledged.
        var settledIntent = snap.PendingIntents.FirstOrDefault(
            intent => intent.NodeId == snap.CurrentNode);
        var ackedNode = snap.CurrentNode;
        var returnedValues = new Dictionary<string, System.Text.Json.JsonElement>();

        // For a subflow wait, the port is accepted only when the child run named by the intent's
        // child_run_id exists, is no longer active and ended with this same result port. A
        // completed child also supplies the returned values.
        if (snap.WaitingCapability == "subflow")
        {
            var intent = snap.PendingIntents.Single(intent => intent.NodeId == snap.CurrentNode);
            if (!runs.TryLoad(intent.Params["child_run_id"], out var child) ||
                RunSnapshot.IsActiveStatus(child.Status) ||
                FlowChildCalls.ResultPort(child) != port)
                return HostResult.Reject("子实例尚未完成或结果不匹配");
            // 子流程输出只能来自 Schema 2 defaultOutputMap；禁止抓取叶子宿主状态。
            if (port == "completed" && !FlowChildCalls.ReadOutputs(
                    snap, child, facts, out returnedValues, out var outputIssue))
                return HostResult.Reject(outputIssue!);
        }
        var transition = FlowCore.Advance(
            plan, snap, new InputEnvelope
            {
                Type = "ack",
                Port = port,
                ReturnedValues = returnedValues
            }, facts);
        // Only a diagnostic-free advance records the wait result, marks the input processed and
        // swaps the intents. On failure the input stays unprocessed, so it can be delivered again.
        if (transition.Diagnostics.Count == 0)
        {
            snap = transition.Snapshot;
            if (settledIntent is not null)
                FlowWaits.RecordResult(
                    snap, settledIntent, inputId, port,
                    DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), eventEnvelope);
            // 推进后再声明消退：用户选择失败或 Body 分叉时，也必须以实际前沿为准。
            snap.ProcessedInputs.Add(inputId);
            // All intents of the acknowledged node are removed before RecordPending adds the new
            // ones, so an intent re-issued for the same node is kept.
            if (ackedNode is not null)
                snap.PendingIntents.RemoveAll(p => p.NodeId == ackedNode);
            RecordPending(transition);
            runs.Save(snap);
            return new HostResult
            {
                Accepted = true,
                Status = snap.Status,
                Result = snap.Result,
                BlockReason = snap.BlockReason,
                NewIntents = transition.Intents
            };
        }
        // On failure the stored state changes only when a deferral was drained, so the snapshot is
        // saved only in that case.
        if (resumedFromDeferral) runs.Save(snap);
        return new HostResult { Accepted = false, Status = snap.Status, Diagnostics = transition.Diagnostics };
    }

    /// <summary>
    /// A run that is not active reports as a duplicate. An active run passes the context guard and
    /// then returns, without advancing or saving, the pending intents whose domain input is neither
    /// processed nor stashed. For example, an intent with ActivationId a1 is left out once
    /// domain:a1 appears in ProcessedInputs or DeferredInputs.
    /// </summary>
    public static HostResult Recover(IRunStore runs, string runId)
    {
        if (!runs.TryLoad(runId, out var snap)) return HostResult.Reject($"实例不存在: {runId}");
        if (!RunSnapshot.IsActiveStatus(snap.Status))
            return new HostResult
            {
                Accepted = true,
                Duplicate = true,
                Status = snap.Status,
                Result = snap.Result,
                BlockReason = snap.BlockReason
            };
        if (runs is IRunContextGuard contextGuard &&
            contextGuard.CheckContext(snap, "recover") is { } issue)
        {
            // A paused issue here saves nothing; the run stays as stored and is reported Deferred.
            if (!issue.Paused) return StopSnapshot(runs, snap, issue);
            return new HostResult { Deferred = true, Status = snap.Status };
        }
        // 恢复只重放当前前沿中尚未被 Host 观察的意图。已知结果/重复输入可被恒等丢弃。
        return new HostResult
        {
            Accepted = true,
            Status = snap.Status,
            Result = snap.Result,
            BlockReason = snap.BlockReason,
            NewIntents = snap.PendingIntents
                .Where(intent => !snap.ProcessedInputs.Contains($"domain:{intent.ActivationId}") &&
                                 !snap.DeferredInputs.Any(input => input.InputId == $"domain:{intent.ActivationId}"))
                .ToList()
        };
    }

    /// <summary>
    /// An unknown run id yields an empty list instead of a rejection.
    /// </summary>
    public static IReadOnlyList<FlowIntent> PendingIntents(IRunStore runs, string runId)
        => runs.TryLoad(runId, out var snapshot) ? snapshot.PendingIntents : Array.Empty<FlowIntent>();

    /// <summary>
    /// Stopping a run that is no longer active is a no-op reported as a duplicate.
    /// </summary>
    public static HostResult Stop(IRunStore runs, string runId, RunContextIssue issue)
    {
        if (!runs.TryLoad(runId, out var snap)) return HostResult.Reject($"实例不存在: {runId}");
        if (!RunSnapshot.IsActiveStatus(snap.Status)) return new HostResult
            { Accepted = true, Duplicate = true, Status = snap.Status, Result = snap.Result };
        return StopSnapshot(runs, snap, issue);
    }

    /// <summary>
    /// A blocked issue ends the run as blocked, and any other issue ends it as cancelled. Pending
    /// waits become cancelled, child runs are stopped with the same issue, the pending and deferred
    /// lists are cleared, and the snapshot is saved with a trace entry.
    /// </summary>
    private static HostResult StopSnapshot(IRunStore runs, RunSnapshot snapshot, RunContextIssue issue)
    {
        snapshot.Status = issue.Blocked ? "blocked" : "cancelled";
        snapshot.BlockReason = issue.Reason;
        snapshot.WaitingCapability = null;
        snapshot.WaitingForPort = null;
        foreach (var wait in snapshot.Waits.Values.Where(wait => wait.Status == "pending"))
            wait.Status = "cancelled";
        // Children are stopped before PendingIntents is cleared, because each child run id exists
        // only in its intent's parameters. Stop recurses, so grandchildren are stopped as well.
        foreach (var intent in snapshot.PendingIntents.Where(intent => intent.Capability == "subflow"))
            Stop(runs, intent.Params["child_run_id"], issue);
        snapshot.PendingIntents.Clear();
        snapshot.DeferredInputs.Clear();
        snapshot.Trace.Add($"{snapshot.Status}: {issue.Reason}");
        runs.Save(snapshot);
        return new HostResult { Status = snapshot.Status, BlockReason = issue.Reason, Diagnostics = { issue.Reason } };
    }

    /// <summary>
    /// Each new subflow intent gets a child run id made of child- and a 32-hex-digit GUID. A wait
    /// is registered for every new intent.
    /// </summary>
    private static void RecordPending(Transition transition)
    {
        foreach (var intent in transition.Intents.Where(intent => intent.Capability == "subflow"))
        {
            // 父流程只依赖持久化的 flowRef 身份；子实例在启动点分配并先于 Intent 观察可见。
            intent.Params["child_run_id"] = "child-" + Guid.NewGuid().ToString("N");
            transition.Snapshot.Trace.Add("child allocated " + intent.ActivationId +
                " → " + intent.Params["child_run_id"]);
        }
        // 任何公开状态切换都必须暴露已被接受的 Intent；否则被 Await 切断的能力会永久失联。
        foreach (var intent in transition.Intents)
            FlowWaits.Register(transition.Snapshot, intent,
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        // Deduplicating by ActivationId keeps an intent already in the frontier from being listed
        // twice.
        foreach (var intent in transition.Intents)
            if (!transition.Snapshot.PendingIntents.Any(p => p.ActivationId == intent.ActivationId))
                transition.Snapshot.PendingIntents.Add(intent);
    }
}

/// <summary>
/// Named 节点在同一 Micro 前沿内完成原子读、分支和写。禁止把这类派发交给外部事实端口执行。
/// </summary>
public sealed class FlowLocalFacts(
    IFactProvider external,
    IReadOnlyDictionary<string, System.Text.Json.JsonElement>? locals = null,
    IReadOnlyDictionary<string, System.Text.Json.JsonElement>? inputs = null,
    string? runId = null,
    int visit = 0)
    : IFactProvider
{
    /// <summary>
    /// A shared empty map stands in for null locals or inputs, so lookups need no null checks.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, System.Text.Json.JsonElement> Empty =
        new Dictionary<string, System.Text.Json.JsonElement>();

    private readonly IReadOnlyDictionary<string, System.Text.Json.JsonElement> _locals = locals ?? Empty;
    private readonly IReadOnlyDictionary<string, System.Text.Json.JsonElement> _inputs = inputs ?? Empty;

    /// <summary>
    /// Routes each predicate to the right evaluation. value.compare is resolved against locals,
    /// inputs and external facts together. pet.matches and actor.school_is resolve their subject
    /// first. random.chance may get a decision key. local.eq and input.eq are answered here, and
    /// everything else goes to the external provider unchanged.
    /// </summary>
    public bool TryEval(
        string pred,
        IReadOnlyDictionary<string, System.Text.Json.JsonElement>? args,
        out bool value,
        out string reason)
    {
        if (pred == "value.compare")
            return FlowValues.TryCompare(args, _locals, _inputs, external, out value, out reason);
        // 战斗事实属于外部宿主；引擎只在条件求值处取当前值，不能复制应答快照。
        if (pred is "pet.matches" or "actor.school_is")
        {
            value = false;
            // pet.matches takes its subject from args pet and forwards it as pet_id;
            // actor.school_is does the same with character and character_id. For example, {pet:
            // expr} becomes {pet_id: evaluated value}.
            var subjectName = pred == "pet.matches" ? "pet" : "character";
            if (!FlowValues.Evaluate(args![subjectName], _locals, _inputs, external,
                    out var subject, out reason))
                return false;
            var forwarded = new Dictionary<string, System.Text.Json.JsonElement>(args)
            {
                [subjectName + "_id"] = subject
            };
            // The unevaluated subject expression is dropped, so the provider sees only the
            // resolved id.
            forwarded.Remove(subjectName);
            return external.TryEval(pred, forwarded, out value, out reason);
        }
        // Without a run id, random.chance falls through unchanged. With one, the decision argument
        // is set to runId#visit, for example r1#3, so the same run and visit always pass the same
        // key.
        if (pred == "random.chance" && runId is not null)
        {
            var forwarded = new Dictionary<string, System.Text.Json.JsonElement>(
                args ?? Empty)
            {
                ["decision"] = System.Text.Json.JsonSerializer.SerializeToElement(
                    $"{runId}#{visit}")
            };
            return external.TryEval(pred, forwarded, out value, out reason);
        }
        if (pred is not ("local.eq" or "input.eq"))
            return external.TryEval(pred, args, out value, out reason);
        value = false;
        // Both predicates need key as a string and n as a number that fits a decimal. For example,
        // {key: "hp", n: 3} tests whether value hp equals 3.
        if (args is null || !args.TryGetValue("key", out var key) ||
            key.ValueKind != System.Text.Json.JsonValueKind.String ||
            !args.TryGetValue("n", out var nElement) ||
            nElement.ValueKind != System.Text.Json.JsonValueKind.Number || !nElement.TryGetDecimal(out var expected))
        {
            reason = pred + "需要key字符串和n数值"; return false;
        }
        // local.eq reads the locals map and input.eq reads the inputs map.
        var values = pred == "local.eq" ? _locals : _inputs;
        if (!values.TryGetValue(key.GetString()!, out var actual))
        {
            reason = "缺少流程值: " + key.GetString(); return false;
        }
        // A missing key or a non-number value is an evaluation failure, not a false result.
        if (actual.ValueKind != System.Text.Json.JsonValueKind.Number)
        {
            reason = "当前流程值不是数值: " + key.GetString(); return false;
        }
        // The comparison uses decimals, so a stored 3.0 equals n 3.
        value = actual.GetDecimal() == expected;
        reason = "";
        return true;
    }

    /// <summary>
    /// Evaluates one predicate through PredicateEvaluator, with a fresh FlowLocalFacts wrapped
    /// around the external provider.
    /// </summary>
    public static PredOutcome Evaluate(
        Predicate predicate,
        IFactProvider external,
        IReadOnlyDictionary<string, System.Text.Json.JsonElement>? locals = null,
        IReadOnlyDictionary<string, System.Text.Json.JsonElement>? inputs = null,
        string? runId = null,
        int visit = 0)
        => PredicateEvaluator.Eval(
            predicate, new FlowLocalFacts(external, locals, inputs, runId, visit));
}
