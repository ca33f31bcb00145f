/*
 * Validates and executes control nodes: loop, repeat, break, label, goto, and return and end,
 * which leave through ports named after themselves. ValidateParameters checks each node's keys,
 * budget reference and loop condition tree. ValidateFlow checks that outgoing edges agree with the
 * targets the parameters name, and that no cycle exists except through a loop node. Step relies on
 * that validation and picks the next node at run time, appending each move to the run trace.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>控制循环/标签边界。</summary>
public static class FlowControls
{
    /// <summary>
    /// The only executionBudgetRef value ValidateParameters accepts.
    /// </summary>
    public const string SynchronousBudgetRef = "program.max_synchronous_steps";

    /// <summary>控制参数验证，避免非法循环只有运行时才暴露。</summary>
    public static void ValidateParameters(JsonElement parameters, string path, List<ValidationIssue> issues)
    {
        var op = parameters.GetProperty("op").GetString();
        // Keys outside the op's allowed set are flagged; unknown ops allow only op itself.
        var allowed = op switch
        {
            "loop" => new[] { "op", "loopCondition", "breakTarget", "executionBudgetRef", "label" },
            "repeat" or "break" => new[] { "op", "loopRef" },
            "label" => new[] { "op", "label" },
            "goto" => new[] { "op", "labelRef" },
            _ => new[] { "op" }
        };
        foreach (var property in parameters.EnumerateObject())
            if (!allowed.Contains(property.Name))
                issues.Add(new ValidationIssue { Path = $"{path}/{property.Name}", Message = $"{op}不使用该参数" });
        // Every allowed key except op is required, with loop's label optional; a key that is
        // absent or a blank string is flagged, e.g. {"op":"goto"} yields an issue at
        // path/labelRef.
        foreach (var key in allowed.Where(key => key != "op" && !(op == "loop" && key == "label")))
        {
            if (!parameters.TryGetProperty(key, out var value) ||
                (value.ValueKind == JsonValueKind.String && string.IsNullOrWhiteSpace(value.GetString())))
                issues.Add(new ValidationIssue { Path = $"{path}/{key}", Message = $"{op}缺少显式参数" });
        }
        if (parameters.TryGetProperty("executionBudgetRef", out var budget) && budget.GetString() != SynchronousBudgetRef)
            issues.Add(new ValidationIssue { Path = $"{path}/executionBudgetRef", Message = $"未登记执行预算引用: {budget.GetString()}" });
        if (parameters.TryGetProperty("loopCondition", out var conditionElement))
        {
            // A loopCondition that cannot deserialize into a Predicate is reported as an issue
            // instead of propagating the exception.
            try { ValidateCondition(JsonSerializer.Deserialize<Predicate>(conditionElement.GetRawText())!, $"{path}/loopCondition", issues); }
            catch (JsonException) { issues.Add(new ValidationIssue { Path = $"{path}/loopCondition", Message = "loopCondition不是合法谓词树" }); }
        }
    }

    /// <summary>循环条件只接受已登记谓词及其all/any/not组合。</summary>
    private static void ValidateCondition(Predicate condition, string path, List<ValidationIssue> issues)
    {
        if (condition is null) { issues.Add(new ValidationIssue { Path = path, Message = "循环条件子项不能为null" }); return; }
        if (condition.Extra is { Count: > 0 }) issues.Add(new ValidationIssue { Path = path, Message = "条件含未登记字段" });
        if (condition.Op == "pred")
        {
            if (condition.Pred is null || !PredicateEvaluator.RegisteredPredicates.Contains(condition.Pred) || condition.Items is not null)
                issues.Add(new ValidationIssue { Path = path, Message = "loopCondition须为已登记谓词" });
            return;
        }
        // Composites must be all, any or not with an Items list and no Pred or Args; not needs
        // exactly one item, any at least one, while all may be empty.
        if (!(condition.Op is "all" or "any" or "not") || condition.Items is null ||
            (condition.Op == "not" && condition.Items.Count != 1) || (condition.Op == "any" && condition.Items.Count == 0) ||
            condition.Pred is not null || condition.Args is not null)
        { issues.Add(new ValidationIssue { Path = path, Message = "非法循环条件组合或子项数量" }); return; }
        foreach (var item in condition.Items) ValidateCondition(item, $"{path}/items", issues);
    }

    /// <summary>防止控制图形成无出口SCC；loop定义循环，repeat/break必须引用其loopRef。</summary>
    public static void ValidateFlow(FlowDefinition flow, List<ValidationIssue> issues)
    {
        var nodes = flow.Nodes.ToDictionary(node => node.Id, StringComparer.Ordinal);
        foreach (var node in flow.Nodes.Where(node => node.CapabilityRef.Id == "control"))
        {
            var parameters = node.Params!.Value;
            var op = parameters.GetProperty("op").GetString();
            var path = $"/nodes/{node.Id}/params";
            string? required = null;
            // break, return and end leave through a port named after the op; all other ops use
            // next.
            string port = op is "break" or "return" or "end" ? op! : "next";
            // A loop needs exactly one break edge to its breakTarget; clearing required afterwards
            // means its next edge only needs to be unique.
            if (op == "loop") { required = parameters.GetProperty("breakTarget").GetString(); Out("break", required); required = null; }
            else if (op is "repeat" or "break")
            {
                var loopId = parameters.GetProperty("loopRef").GetString()!;
                if (!nodes.TryGetValue(loopId, out var loop) || loop.CapabilityRef.Id != "control" ||
                    loop.Params!.Value.GetProperty("op").GetString() != "loop")
                { issues.Add(new ValidationIssue { Path = $"{path}/loopRef", Message = "loopRef须指向当前流程的显式loop，禁止跨调用栈跳转" }); continue; }
                // repeat must continue to the loop node itself and break to that loop's
                // breakTarget; e.g. break with loopRef L, where L's breakTarget is X, needs its
                // single break edge to reach X.
                required = op == "repeat" ? loopId : loop.Params.Value.GetProperty("breakTarget").GetString();
            }
            else if (op == "goto")
            {
                required = parameters.GetProperty("labelRef").GetString();
                // goto may target a label node, or a loop node that carries a label parameter.
                if (!nodes.TryGetValue(required!, out var target) || target.CapabilityRef.Id != "control" ||
                    target.Params!.Value.GetProperty("op").GetString() is not ("label" or "loop") ||
                    !target.Params.Value.TryGetProperty("label", out _))
                { issues.Add(new ValidationIssue { Path = $"{path}/labelRef", Message = "labelRef须指向当前流程的标签，禁止跨调用栈goto" }); continue; }
            }
            Out(port, required);
            // Edges on any other port are flagged, except a loop's break edge, which Out has
            // already checked.
            foreach (var edge in flow.Edges.Where(edge => edge.From.NodeId == node.Id &&
                edge.From.Port != port && !(op == "loop" && edge.From.Port == "break")))
                issues.Add(new ValidationIssue { Path = $"/edges/{edge.Id}", Message = $"{op}不会使用该出口" });

            void Out(string selectedPort, string? expected)
            {
                var edges = flow.Edges.Where(edge => edge.From.NodeId == node.Id && edge.From.Port == selectedPort).ToList();
                if (edges.Count != 1)
                    issues.Add(new ValidationIssue { Path = path, Message = $"{node.Id}.{selectedPort}须有唯一连线" });
                else if (expected is not null && (!nodes.ContainsKey(expected) || edges[0].To.NodeId != expected))
                    issues.Add(new ValidationIssue { Path = path, Message = $"{selectedPort}连线须与当前流程内的显式目标一致: {expected}" });
            }
        }
        // Any issue already in the list, including ones added before this call, skips the cycle
        // check.
        if (issues.Count > 0) return;
        var outgoing = nodes.Keys.ToDictionary(id => id, _ => new List<string>());
        var inDegree = nodes.Keys.ToDictionary(id => id, _ => 0);
        foreach (var edge in flow.Edges)
        {
            var target = nodes[edge.To.NodeId];
            // Edges into loop nodes are dropped, so a cycle passing through a loop is cut and only
            // loop-free cycles keep their nodes' in-degree above zero.
            if (target.CapabilityRef.Id == "control" && target.Params!.Value.GetProperty("op").GetString() == "loop") continue;
            outgoing[edge.From.NodeId].Add(edge.To.NodeId);
            inDegree[edge.To.NodeId]++;
        }
        // Kahn's algorithm: A→B→A with no loop leaves both nodes at in-degree 1, so visited ends
        // at 0 of 2 and the issue is raised.
        var ready = new Queue<string>(inDegree.Where(pair => pair.Value == 0).Select(pair => pair.Key));
        var visited = 0;
        while (ready.TryDequeue(out var id))
        {
            visited++;
            foreach (var next in outgoing[id]) if (--inDegree[next] == 0) ready.Enqueue(next);
        }
        if (visited != nodes.Count) issues.Add(new ValidationIssue { Path = "/edges", Message = "控制图含未声明loop的环；须使用显式loop" });
    }

    public static bool Step(FlowDefinition flow, FlowNode node, RunSnapshot snapshot, IFactProvider facts,
        out string next, out string? reason)
    {
        var parameters = node.Params!.Value;
        var op = parameters.GetProperty("op").GetString();
        var port = op is "break" or "return" or "end" ? op! : "next";
        reason = "";
        if (op == "loop")
        {
            var condition = JsonSerializer.Deserialize<Predicate>(parameters.GetProperty("loopCondition").GetRawText())!;
            var outcome = FlowLocalFacts.Evaluate(condition, facts, snapshot.Locals, snapshot.Inputs,
                snapshot.RunId, snapshot.VisitCount);
            // Any result other than True or False fails the step with the evaluator's reason
            // prefixed by the node id; True then continues on next and False on break.
            if (outcome.Result is not PredResult.True and not PredResult.False)
            { next = ""; reason = $"{node.Id}: {outcome.Reason}"; return false; }
            port = outcome.Result == PredResult.True ? "next" : "break";
        }
        // Parameter targets take precedence: goto goes to labelRef, repeat to loopRef, and break
        // and a false loop go to breakTarget. Every other case follows the single edge on the
        // chosen port, and Single throws unless exactly one exists.
        var declared = op switch
        {
            "goto" => parameters.GetProperty("labelRef").GetString()!,
            "repeat" => parameters.GetProperty("loopRef").GetString()!,
            "break" when parameters.TryGetProperty("loopRef", out var loopRef) =>
                flow.Nodes.Single(loop => loop.Id == loopRef.GetString()).Params!.Value.GetProperty("breakTarget").GetString()!,
            "loop" when port == "break" => parameters.GetProperty("breakTarget").GetString()!,
            _ => flow.Edges.Single(edge => edge.From.NodeId == node.Id && edge.From.Port == port).To.NodeId
        };
        next = declared;
        snapshot.Trace.Add($"{node.Id}.{port} → {next}");
        return true;
    }
}
