/*
 * Runs a subflow call node as a separate child run and feeds the child's outcome back into the
 * parent. CreateIntent checks the depth budget and binds arguments into a "subflow" intent. Drive
 * starts the child from that intent, or resumes it if a run with that child id already exists.
 * Complete delivers the child's result port to the parent once, and ReadOutputs copies the child's
 * declared outputs into parent-side names.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>公共子流程调用端口边界。</summary>
public static class FlowChildCalls
{
    public static bool CreateIntent(FlowNode call, RunSnapshot snapshot, IFactProvider facts, out FlowIntent? intent, out string reason)
    {
        intent = null;
        reason = "";
        // Effective depth is the inherited CallDepth plus frames on this run's own stack; e.g.
        // MaxCallDepth 4, CallDepth 2 and two frames gives 4 >= 4, so the call is rejected before
        // binding.
        if (snapshot.CallDepth + snapshot.CallStack.Count >= snapshot.Program.Policy.MaxCallDepth)
        { reason = $"公共调用深度超过预算 {snapshot.Program.Policy.MaxCallDepth}"; return false; }
        var child = snapshot.Program.Flows[call.Params!.Value.GetProperty("flow_ref").GetString()!];
        if (!FlowSubflows.Bind(child, call, snapshot, facts, out var arguments, out reason)) return false;
        // ActivationId joins run id and current VisitCount with "#", and the bound arguments
        // travel as one JSON string because Params holds only strings.
        intent = new FlowIntent
        {
            RunId = snapshot.RunId, NodeId = call.Id, Capability = "subflow",
            ActivationId = $"{snapshot.RunId}#{snapshot.VisitCount}",
            Params = new Dictionary<string, string> { ["arguments"] = JsonSerializer.Serialize(arguments) }
        };
        return true;
    }

    internal static DispatchOutcome Drive(FlowIntent intent, RunSnapshot parent, IRunStore runs, IContentStore content,
        PresentationSessionStore sessions, IRewardSink rewards, IFactProvider facts, DateTimeOffset now,
        long accountId, Action<string, object?> push)
    {
        var call = parent.Program.Flows[parent.ActiveFlowId].Nodes.Single(node => node.Id == intent.NodeId);
        var child = parent.Program.Flows[call.Params!.Value.GetProperty("flow_ref").GetString()!];
        // Params must contain child_run_id as well as arguments; the dictionary indexer throws on
        // an absent key.
        var childRunId = intent.Params["child_run_id"];
        // 子流程记录已存在时只恢复其待处理项，不再重新启动。
        if (runs.TryLoad(childRunId, out _))
            return FlowDispatcher.ResumePending(runs, content, sessions, rewards, child, childRunId, facts,
                accountId, push);
        var arguments = JsonSerializer.Deserialize<FlowCallArguments>(intent.Params["arguments"])!;
        var entryRef = call.Params.Value.TryGetProperty("entry_ref", out var explicitEntry) ? explicitEntry.GetString() : null;
        // The child gets the parent run and this activation as its ParentCall, which Complete
        // follows back, and starts one level deeper than the parent's effective depth.
        var started = FlowHost.StartCompiled(runs, parent.Program, childRunId, facts, entryRef, parent.PageActivation,
            parent.Invocation, child.Document.Id, arguments, new FlowParentCall(parent.RunId, intent.ActivationId),
            parent.CallDepth + parent.CallStack.Count + 1);
        return FlowDispatcher.Consume(started, runs, content, sessions, rewards, child, childRunId, facts,
            now, accountId, push);
    }

    internal static DispatchOutcome Complete(RunSnapshot child, DispatchOutcome original, IRunStore runs,
        IContentStore content, PresentationSessionStore sessions, IRewardSink rewards, IFactProvider facts,
        DateTimeOffset now, long accountId, Action<string, object?> push)
    {
        var link = child.ParentCall!;
        runs.TryLoad(link.RunId, out var parent);
        var requestId = $"child-result:{child.RunId}";
        // Returning the original outcome untouched when the parent is inactive or has already
        // processed child-result:<childRunId> makes a repeated completion of the same child a
        // no-op.
        if (!RunSnapshot.IsActiveStatus(parent!.Status) || parent.ProcessedInputs.Contains(requestId)) return original;
        if (child.Status == "blocked")
        {
            FlowHost.Stop(runs, parent.RunId, new RunContextIssue($"子流程阻断: {child.BlockReason}", true, false));
            return new DispatchOutcome { Status = "blocked", BlockReason = child.BlockReason };
        }
        var port = ResultPort(child);
        if (port is null)
        {
            var reason = $"公共流程未声明返回结果: {child.Result}";
            FlowHost.Stop(runs, parent.RunId, new RunContextIssue(reason, true, false));
            return new DispatchOutcome { Status = "blocked", BlockReason = reason };
        }
        var calling = FlowSubflows.ActivePlan(parent.Program.Flows[parent.FlowId], parent);
        var delivered = FlowHost.Deliver(runs, calling, parent.RunId, requestId, port, facts);
        return FlowDispatcher.Consume(delivered, runs, content, sessions, rewards, calling, parent.RunId, facts, now,
            accountId, push);
    }

    /// <summary>
    /// A cancelled status wins over any Result; completed, failed and cancelled results pass
    /// through; rejected_by_entry_filter becomes failed; anything else, including null, gives null,
    /// which makes Complete stop the parent. E.g. Status "running" with Result
    /// "rejected_by_entry_filter" gives "failed".
    /// </summary>
    internal static string? ResultPort(RunSnapshot child) =>
        child.Status == "cancelled" ? "cancelled" : child.Result is "completed" or "failed" or "cancelled" ? child.Result :
        child.Result == "rejected_by_entry_filter" ? "failed" : null;

    internal static bool ReadOutputs(RunSnapshot parent, RunSnapshot child, IFactProvider facts,
        out Dictionary<string, JsonElement> values, out string? reason)
    {
        values = []; reason = "";
        // The parent's current node is the call node; each outputBindings entry maps a child
        // output key to a parent name, e.g. {"score":"total"} evaluates the child's score
        // declaration into values["total"], stopping at the first failed evaluation.
        var call = parent.Program.Flows[parent.ActiveFlowId].Nodes.Single(node => node.Id == parent.CurrentNode);
        foreach (var binding in FlowSubflows.ObjectFields(call.Params!.Value, "outputBindings"))
        {
            var declaration = child.Program.Flows[child.FlowId].Outputs.Single(declaration => declaration.Key == binding.Key);
            var expression = JsonSerializer.SerializeToElement(declaration.Value);
            if (!FlowValues.Evaluate(expression, child, facts, out var value, out reason)) return false;
            values[binding.Value.GetString()!] = value;
        }
        return true;
    }
}
