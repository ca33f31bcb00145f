/*
 * Moves a flow run forward one input at a time and changes the snapshot in place. Advance accepts
 * a "start" or an "ack" only when the snapshot's status and the plan allow it. StepInto then runs
 * nodes one after another until a node emits a FlowIntent and waits, the run finishes, or the run
 * blocks with a reason. The returned Transition holds that same snapshot plus any diagnostics and
 * intents, and an input turned away with only a diagnostic leaves the snapshot unchanged. Subflow
 * calls, control nodes and value evaluation go to FlowSubflows, FlowControls and FlowValues.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>FlowCore：流程的纯核心。无副作用，可重复，可恢复。</summary>
public static class FlowCore
{
    /// <summary>Defaults of <see cref="FlowExecutionPolicy"/>.</summary>
    public const string ExecutionPolicyVersion = "2";
    /// <summary>
    /// Hop cap that StepInto uses when the snapshot has no Program; with 1000, hops 1 to 1000 may
    /// each run a node and hop 1001 blocks the run.
    /// </summary>
    public const int MaximumSynchronousSteps = 1000;
    public const int MaximumCallDepth = 8;

    /// <summary>
    /// Callers send "start" once and then one "ack" for each waiting intent. plan is first replaced
    /// by the active plan for the snapshot's call stack, so every node and edge lookup below reads
    /// the flow currently being executed.
    /// </summary>
    public static Transition Advance(FlowDefinition plan, RunSnapshot snap, InputEnvelope input, IFactProvider facts)
    {
        var t = new Transition { Snapshot = snap };
        var trace = snap.Trace;                       // 与 snap.Trace 同一对象
        plan = FlowSubflows.ActivePlan(plan, snap);
        switch (input.Type)
        {
            case "start":
                if (snap.Status is not ("created" or "running")) { t.Diagnostics.Add($"状态 {snap.Status} 不可 start"); return t; }
                // A matching entry Id wins; a null port is accepted only when the plan has exactly
                // one entry. For example, two entries and a null port fall through to the "not
                // found" diagnostic.
                var entry = plan.Entries.FirstOrDefault(e => e.Id == input.Port || (plan.Entries.Count == 1 && input.Port is null));
                if (entry is null) { t.Diagnostics.Add("入口不存在: " + input.Port); return t; }
                // ActiveFlowId comes from the already-resolved active plan, not from the plan the
                // caller passed in.
                snap.ActiveFlowId = plan.Document.Id;
                snap.Locals = FlowSubflows.InitialLocals(plan);   // 横切：新运行永远从默认值开始，绝不继承旧局部值
                // The filter is evaluated only when no admission is recorded on the snapshot; an
                // existing Admission skips the check.
                if (entry.Filter is not null && snap.Admission is null)
                {
                    var outcome = FlowLocalFacts.Evaluate(entry.Filter, facts, snap.Locals, snap.Inputs, snap.RunId, snap.VisitCount);
                    // False ends the run at once as completed with a fixed result, with no trace
                    // entry and no node visited.
                    if (outcome.Result == PredResult.False)
                    {
                        snap.Status = "completed";
                        snap.Result = "rejected_by_entry_filter";
                        return t;
                    }
                    // An undecidable filter blocks the run instead of letting it through.
                    if (outcome.Result is PredResult.Unknown or PredResult.Unsupported)
                    {
                        snap.Status = "blocked";
                        snap.BlockReason = "入口条件: " + outcome.Reason;
                        return t;
                    }
                }
                snap.Status = "running";
                trace.Add("start → " + entry.TargetNode);
                StepInto(plan, snap, entry.TargetNode, t, facts);
                return t;
            case "ack":
                // Only a waiting run takes an ack, so a repeated ack after the run has moved on
                // gets a diagnostic and changes nothing.
                if (snap.Status != "waiting") { t.Diagnostics.Add($"状态 {snap.Status} 不收 ack（疑似重复/乱序回执）"); return t; }
                if (input.Port is null) { t.Diagnostics.Add("ack 缺 port"); return t; }
                // 回执合法性：port 必须是当前等待的能力声明过的出口；choice 另校 options
                if (!CapabilityCatalog.TryGet(snap.WaitingCapability, out var cap)) { t.Diagnostics.Add("拒绝 ack：未知能力 " + snap.WaitingCapability); return t; }
                if (snap.WaitingCapability == "choice")
                {
                    // The current node is taken from the active plan, which holds the node that
                    // emitted the pending intent.
                    var cn = plan.Nodes.Find(n => n.Id == snap.CurrentNode)!;
                    var cp = cn.Params!.Value;
                    // cancel_policy 为 "reject" 的选项不允许取消
                    if (input.Port == "cancel" && cp.GetProperty("cancel_policy").GetString() == "reject")
                    { t.Diagnostics.Add("该选项不允许取消"); return t; }
                    if (input.Port is not ("cancel" or "timeout"))   // cancel/timeout 是引擎出口，不需 options 校验
                    {
                        var optNode = plan.Nodes.Find(n => n.Id == snap.CurrentNode);
                        // If Params is not an object or has no "options" array, options stays an
                        // undefined element, found stays false and every non-engine port is
                        // refused.
                        var options = optNode?.Params is { } np && np.ValueKind == System.Text.Json.JsonValueKind.Object && np.TryGetProperty("options", out var o) && o.ValueKind == System.Text.Json.JsonValueKind.Array
                            ? o : default;
                        var found = false;
                        if (options.ValueKind == System.Text.Json.JsonValueKind.Array)
                            foreach (var opt in options.EnumerateArray())
                                if (opt.TryGetProperty("id", out var oid) && oid.GetString() == input.Port) { found = true; break; }
                        if (!found) { t.Diagnostics.Add("拒绝 ack：选项 " + input.Port + " 不在该节点的 options 里"); return t; }
                        // The option is already known to exist here. result_key names the local
                        // that receives the option's raw "value" JSON.
                        if (cp.TryGetProperty("result_key", out var rk))
                        {
                            var opt = options.EnumerateArray().Single(item => item.GetProperty("id").GetString() == input.Port);
                            snap.Locals[rk.GetString()!] = opt.GetProperty("value");   // 本次流程内局部值
                        }
                    }
                }
                else
                {
                    // For every other capability, the ack port must be one of the out-ports
                    // declared in the catalog.
                    var declared = cap.OutPorts.Any(p => p.Name == input.Port);
                    if (!declared) { t.Diagnostics.Add($"拒绝 ack：{snap.WaitingCapability} 没有出口 {input.Port}"); return t; }
                }
                // Returned values overwrite parent locals that have the same key.
                if (snap.WaitingCapability == "subflow" && input.Port == "completed")
                    foreach (var kv in input.ReturnedValues) snap.Locals[kv.Key] = kv.Value; // 被调子流程显式暴露的结果回写父局部
                // Out-edges are matched on both the current node and the ack port. Zero matches
                // and more than one match both block the run.
                var outs = plan.Edges.Where(e => e.From.NodeId == snap.CurrentNode && e.From.Port == input.Port).ToList();
                if (outs.Count == 0)
                {
                    // A blocked run keeps WaitingCapability and WaitingForPort set, because the
                    // clearing below happens only after the edge check passes.
                    snap.Status = "blocked";
                    snap.BlockReason = snap.CurrentNode + " 的 " + input.Port + " 出口没有接线";
                    return t;
                }
                if (outs.Count > 1)
                {
                    snap.Status = "blocked";   // 同名出口出两条线 = 歧义，杜绝靠 Single/First 任选
                    snap.BlockReason = $"{snap.CurrentNode}.{input.Port} 出口有 {outs.Count} 条连线（歧义，须唯一）";
                    return t;
                }
                trace.Add($"{snap.CurrentNode}.{input.Port} → {outs[0].To.NodeId}");
                // The waiting fields are cleared before stepping so that the next action node sets
                // its own values.
                snap.WaitingForPort = null;
                snap.WaitingCapability = null;
                snap.Status = "running";
                StepInto(plan, snap, outs[0].To.NodeId, t, facts);
                return t;
            default:
                t.Diagnostics.Add("未知输入类型: " + input.Type);
                return t;
        }
    }

    /// <summary>
    /// Runs nodes in a loop starting at nodeId. Each node that needs no outside answer sets the
    /// next nodeId and continues. Action nodes, child subflow calls and account- or instance-scope
    /// state writes each add one intent and return with status "waiting". Every other exit either
    /// completes the run or blocks it with a BlockReason.
    /// </summary>
    private static void StepInto(FlowDefinition plan, RunSnapshot snap, string nodeId, Transition t, IFactProvider facts)
    {
        for (int hops = 1; ; hops++)
        {
            // Read every hop because entering a subflow may change the active program; with no
            // program the cap is MaximumSynchronousSteps hops.
            var maxSteps = snap.Program?.Policy.MaxSynchronousSteps ?? MaximumSynchronousSteps;
            // Example: with a policy limit of 3, a chain condition → state → condition blocks on
            // hop 4, before a fourth node is looked up.
            if (hops > maxSteps)
                { snap.Status = "blocked"; snap.BlockReason = $"同步流程链超过 {maxSteps} 跳"; return; }
            // The plan is re-resolved on every hop because Enter and Return change which flow is
            // active.
            plan = FlowSubflows.ActivePlan(plan, snap);
            var node = plan.Nodes.Find(n => n.Id == nodeId);
            if (node is null) { snap.Status = "blocked"; snap.BlockReason = "节点不存在: " + nodeId; return; }
            snap.CurrentNode = nodeId;
            // VisitCount rises on every node visited during the run. It feeds predicate evaluation
            // and the ActivationId "{RunId}#{VisitCount}", so the third visit of run "r1" is
            // "r1#3".
            snap.VisitCount++;
            switch (node.CapabilityRef.Id)
            {
                case "finish":
                    // Only a string "result" param counts; a missing or non-string value gives
                    // "completed".
                    var result = ParamStr(node, "result") ?? "completed";
                    // While the call stack is not empty, finish returns to the caller instead of
                    // ending the run, and Return supplies the node to continue from.
                    if (snap.CallStack.Count > 0)
                    {
                        if (!FlowSubflows.Return(result, snap, facts, out nodeId, out var reason))
                            { snap.Status = "blocked"; snap.BlockReason = reason; return; }
                        continue;
                    }
                    snap.Status = "completed"; snap.Result = result;
                    snap.Trace.Add("finish(" + snap.Result + ")");
                    return;
                case "subflow":
                    // callMode "child" sends the subflow out as an intent and waits for it. Any
                    // other mode enters the subflow inline and continues stepping.
                    if (node.Params!.Value.TryGetProperty("callMode", out var callMode) && callMode.GetString() == "child")
                    {
                        if (!FlowChildCalls.CreateIntent(node, snap, facts, out var childIntent, out var childReason))
                            { snap.Status = "blocked"; snap.BlockReason = childReason; return; }
                        snap.Status = "waiting";
                        // Recording "subflow" makes a later "completed" ack copy its
                        // ReturnedValues into locals.
                        snap.WaitingCapability = "subflow";
                        t.Intents.Add(childIntent);
                        snap.Trace.Add("invoke child(" + nodeId + ") → wait result");
                        return;
                    }
                    if (!FlowSubflows.Enter(plan, node, snap, facts, out nodeId, out var err))
                        { snap.Status = "blocked"; snap.BlockReason = err; return; }
                    continue;
                case "control":
                    if (!FlowControls.Step(plan, node, snap, facts, out nodeId, out var controlErr))
                        { snap.Status = "blocked"; snap.BlockReason = controlErr; return; }
                    continue;
                case "condition":
                {
                    var pred = ParamPredicate(node);
                    if (pred is null) { snap.Status = "blocked"; snap.BlockReason = nodeId + " 缺 predicate"; return; }
                    var outcome = FlowLocalFacts.Evaluate(pred, facts, snap.Locals, snap.Inputs, snap.RunId, snap.VisitCount);
                    if (outcome.Result is PredResult.Unknown or PredResult.Unsupported)
                        { snap.Status = "blocked"; snap.BlockReason = nodeId + ": " + outcome.Reason; return; }
                    // The predicate's result picks the "true" or "false" port, and that port must
                    // have exactly one edge.
                    var port = outcome.Result == PredResult.True ? "true" : "false";
                    var nexts = plan.Edges.Where(e => e.From.NodeId == nodeId && e.From.Port == port).ToList();
                    if (nexts.Count != 1)
                        { snap.Status = "blocked"; snap.BlockReason = $"{nodeId}.{port} 出口 {nexts.Count} 条（须唯一）"; return; }
                    snap.Trace.Add($"{nodeId}.{port} → {nexts[0].To.NodeId}");
                    nodeId = nexts[0].To.NodeId;
                    continue;
                }
                case "state":
                {
                    // 写局部流程值，经出口 updated 继续；scope 为 account/instance 时改发 state 意图等待 ack
                    var localKey = ParamStr(node, "localKey");
                    var op = ParamStr(node, "op") ?? "set";
                    // Account or instance scope ignores localKey and the op. Only the evaluated
                    // value, flattened to a string, goes into the intent parameters.
                    if (ParamStr(node, "scope") is "account" or "instance")
                    {
                        var stateParams = FlattenParams(node, snap);
                        if (node.Params!.Value.TryGetProperty("value", out var rawValue))
                        {
                            if (!FlowValues.Evaluate(rawValue, snap, facts, out var value, out var e))
                                { snap.Status = "blocked"; snap.BlockReason = e; return; }
                            // JsonElement.ToString gives a string without quotes and any other
                            // value as raw JSON text.
                            stateParams["value"] = value.ToString();
                        }
                        snap.Status = "waiting"; snap.WaitingCapability = "state";
                        t.Intents.Add(new FlowIntent { RunId = snap.RunId, ActivationId = $"{snap.RunId}#{snap.VisitCount}", NodeId = nodeId, Capability = "state", Params = stateParams });
                        snap.Trace.Add("invoke state(" + nodeId + ") → wait ack");
                        return;
                    }
                    if (string.IsNullOrEmpty(localKey)) { snap.Status = "blocked"; snap.BlockReason = nodeId + " 缺 localKey"; return; }
                    if (!node.Params!.Value.TryGetProperty("value", out var valExpr))
                        { snap.Status = "blocked"; snap.BlockReason = nodeId + " 缺 value"; return; }
                    if (!FlowValues.Evaluate(valExpr, snap, facts, out var val, out var vErr))
                        { snap.Status = "blocked"; snap.BlockReason = vErr; return; }
                    // A bare number literal is treated as "int"; any other value expression
                    // supplies its own "type" field.
                    var stateType = valExpr.ValueKind == System.Text.Json.JsonValueKind.Number ? "int" : valExpr.GetProperty("type").GetString()!;
                    // A local that has never been set starts from the long 0, so "add 5" on an
                    // unset key yields 5. An overflow of the declared type blocks the run instead
                    // of throwing.
                    try { snap.Locals[localKey] = FlowValues.Apply(op, snap.Locals.TryGetValue(localKey, out var cur) ? cur : System.Text.Json.JsonSerializer.SerializeToElement(0L), val, stateType); }
                    catch (OverflowException)
                    { snap.Status = "blocked"; snap.BlockReason = "state结果超出声明数值范围"; return; }
                    snap.Trace.Add($"{nodeId}.state({localKey}{op}{val}) → {snap.Locals[localKey]}");
                    // The write continues only through a single "updated" edge.
                    var update = plan.Edges.Where(e => e.From.NodeId == nodeId && e.From.Port == "updated").ToList();
                    if (update.Count != 1)
                        { snap.Status = "blocked"; snap.BlockReason = $"{nodeId}.updated 出口 {update.Count} 条（须唯一）"; return; }
                    snap.Trace.Add(nodeId + ".updated → " + update[0].To.NodeId);
                    nodeId = update[0].To.NodeId;
                    continue;
                }
                default:
                {
                    // 动作节点：出一条意图，停住等 ack
                    var binds = FlattenParams(node, snap);
                    // actor 的 spawn_id 归一为 target = "spawn:<值>"
                    if (node.CapabilityRef.Id == "actor" && node.Params!.Value.TryGetProperty("spawn_id", out var spSpawn))
                    {
                        // Example: a spawn_id that evaluates to "guard" becomes target
                        // "spawn:guard".
                        if (!FlowValues.Evaluate(spSpawn, snap, facts, out var resolved, out var spawnErr))
                            { snap.Status = "blocked"; snap.BlockReason = spawnErr; return; }
                        binds["target"] = "spawn:" + resolved.GetString();
                        binds.Remove("spawn_id");
                    }
                    // screen 的 focus_spawn_id 归一为 focus_target = "spawn:<值>"
                    if (node.CapabilityRef.Id == "screen" && node.Params!.Value.TryGetProperty("focus_spawn_id", out var spFocus))
                    {
                        if (!FlowValues.Evaluate(spFocus, snap, facts, out var resolved, out var focusErr))
                            { snap.Status = "blocked"; snap.BlockReason = focusErr; return; }
                        binds["focus_target"] = "spawn:" + resolved.GetString();
                        binds.Remove("focus_spawn_id");
                    }
                    // The capability is recorded so that Advance can check the later ack port
                    // against this capability's declared out-ports.
                    snap.Status = "waiting";
                    snap.WaitingCapability = node.CapabilityRef.Id;
                    t.Intents.Add(new FlowIntent
                    {
                        RunId = snap.RunId, ActivationId = $"{snap.RunId}#{snap.VisitCount}",
                        NodeId = nodeId,
                        Capability = node.CapabilityRef.Id,
                        Params = binds,
                    });
                    snap.Trace.Add($"invoke {node.CapabilityRef.Id}({nodeId}) → wait ack");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Gives null for a missing key, for non-object params and for non-string values such as
    /// numbers.
    /// </summary>
    private static string? ParamStr(FlowNode n, string key)
        => n.Params is { ValueKind: System.Text.Json.JsonValueKind.Object } p
           && p.TryGetProperty(key, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.String
             ? v.GetString() : null;

    /// <summary>
    /// Deserializes the "predicate" property from its raw JSON text into a Predicate.
    /// </summary>
    private static Predicate? ParamPredicate(FlowNode n)
        => n.Params is { ValueKind: System.Text.Json.JsonValueKind.Object } p
           && p.TryGetProperty("predicate", out var v)
             ? System.Text.Json.JsonSerializer.Deserialize<Predicate>(v.GetRawText()) : null;

    /// <summary>
    /// Resolves params through FlowSubflows.ResolveParameters for this snapshot, then turns each
    /// top-level value into a string keyed by property name.
    /// </summary>
    private static Dictionary<string, string> FlattenParams(FlowNode n, RunSnapshot snapshot)
    {
        var flat = new Dictionary<string, string>();
        if (n.Params is { ValueKind: System.Text.Json.JsonValueKind.Object } p)
            foreach (var prop in FlowSubflows.ResolveParameters(p, snapshot).EnumerateObject())
                flat[prop.Name] = prop.Value.ToString();
        // For an actor aimed at "self", the invocation target replaces it: an npc in scene 3 with
        // entity 7 becomes "npc:3_7", a spawn becomes "spawn:<EntityId>", and any other kind stays
        // "self".
        if (n.CapabilityRef.Id == "actor" && flat["target"] == "self" && snapshot.Invocation?.Target is { } target)
        {
            flat["target"] = target.Kind switch
            {
                "npc" => $"npc:{target.SceneId}_{target.EntityId}",
                "spawn" => "spawn:" + target.EntityId,
                _ => "self",
            };
        }
        return flat;
    }
}
