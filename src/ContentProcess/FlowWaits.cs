/*
 * Checks wait node parameters and operation references when a flow is validated. At run time it
 * registers persistent operation and wait threads in a run snapshot, records their results, and
 * routes incoming events to the wait they resume. Register runs for each emitted intent: any
 * capability other than wait gets an operation record plus a self-wait of kind operation, and wait
 * nodes get a duration, event or operation wait. RecordResult and ReceiveEvent both write
 * ReceivedEvents, each record's ResultEventId and the wait Status. ReceiveEvent also saves through
 * the run store and hands the resulting port to FlowHost.Deliver. Operation waits bind to the
 * newest operation record with the same flow, call context and node.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>注册、匹配并释放Run唯一persistent operation/wait线程。</summary>
public static class FlowWaits
{
    /// <summary>
    /// External sources that ReceiveEvent accepts besides operation, and the only sources an
    /// explicit event wait may correlate to.
    /// </summary>
    public static readonly IReadOnlySet<string> EventSources = new HashSet<string>
    {
        "content.signal", "account.message_idle"
    };

    /// <summary>
    /// Input id used to deliver a wait's completion; for run r1 and activation a7 it is wait:r1:a7.
    /// </summary>
    public static string CompletionInputId(string runId, string activationId) =>
        "wait:" + runId + ":" + activationId;

    /// <summary>静态校验等待线程；duration/presentation只登记runtime截止计划。</summary>
    public static void ValidateDefinition(
        JsonElement p, string path, List<ValidationIssue> issues)
    {
        // Every issue from this check is reported at the node's parameter path.
        void Issue(string message) => issues.Add(new ValidationIssue
        { Path = path, Message = message });
        // A missing clock means real; message_idle can pass only when kind is omitted, because
        // explicit kinds are limited to real or presentation below.
        var clock = p.TryGetProperty("clock", out var clockElement)
            ? clockElement.GetString() : "real";
        var hasKind = p.TryGetProperty("kind", out var kindElement);
        // Shorthand without kind: a message_idle clock means an event wait and any other clock
        // means a duration. The shorthand skips all correlation checks.
        var kind = hasKind ? kindElement.GetString()
            : clock == "message_idle" ? "event" : "duration";
        if (hasKind)
        {
            foreach (var required in new[] { "clock", "correlation", "deadlinePolicy" })
                if (!p.TryGetProperty(required, out _)) Issue("缺必填参数: " + required);
            if (clock is not ("real" or "presentation"))
                Issue("显式等待只允许real或presentation时钟");
            // Stops here because the GetProperty and GetString calls that follow would throw on
            // the missing properties.
            if (issues.Count > 0) return;

            var correlation = p.GetProperty("correlation");
            // Allowed correlation fields: duration takes activation, operation takes
            // operation_node. Any other kind takes source and scope for the message_idle source,
            // or source and key for other sources.
            var allowedFields = kind switch
            {
                "duration" => new[] { "activation" },
                "operation" => new[] { "operation_node" },
                _ => correlation.TryGetProperty("source", out var source) &&
                     source.GetString() == "account.message_idle"
                        ? new[] { "source", "scope" } : new[] { "source", "key" },
            };
            // Each present field must be allowed and a non-blank string; the next loop then
            // requires every allowed field to be present.
            foreach (var property in correlation.EnumerateObject())
                if (!allowedFields.Contains(property.Name) ||
                    property.Value.ValueKind != JsonValueKind.String ||
                    string.IsNullOrWhiteSpace(property.Value.GetString()))
                    Issue("无效correlation字段: " + property.Name);
            foreach (var required in allowedFields)
                if (!correlation.TryGetProperty(required, out _))
                    Issue("correlation缺 " + required);
            // Returning here ensures the field lookups below only run when the fields exist with
            // string values.
            if (issues.Count > 0) return;
            // A duration may only correlate to its own activation, written as self.
            if (kind == "duration" &&
                correlation.GetProperty("activation").GetString() != "self")
                Issue("duration须绑定当前activation");
            // An event must name a source from EventSources, and a message_idle source must use
            // the owner scope.
            if (kind == "event" && (!EventSources.Contains(
                    correlation.GetProperty("source").GetString()) ||
                (correlation.GetProperty("source").GetString() ==
                    "account.message_idle" &&
                 correlation.GetProperty("scope").GetString() != "owner")))
                Issue("事件须绑定已登记来源和明确归属");
        }

        // This branch covers both an explicit duration and the shorthand form without kind.
        if (kind == "duration")
        {
            // Only an explicit duration must state complete; the shorthand gets complete as its
            // default in Register.
            if (hasKind && p.GetProperty("deadlinePolicy").GetString() != "complete")
                Issue("duration截止策略须为complete");
            var presentation = clock == "presentation";
            var clockName = presentation ? "frames" : "seconds";
            // Real clocks need seconds of at least 1, while presentation needs frames of at least
            // 0. For example, frames 0 passes and seconds 0 fails.
            if (!(p.TryGetProperty(clockName, out var elapsed) &&
                  elapsed.TryGetInt32(out var amount)) || amount < (presentation ? 0 : 1))
                Issue("等待须声明合法" + clockName);
            if (presentation)
            {
                // Presentation waits need a positive integer frame_rate to convert frames.
                if (!p.TryGetProperty("frame_rate", out var rateElement) ||
                    !rateElement.TryGetInt32(out var rate) || rate <= 0)
                    Issue("presentation须声明正整数frame_rate");
                if (p.TryGetProperty("seconds", out _)) Issue("演出帧不能混入业务秒数");
            }
            else if (p.TryGetProperty("frames", out _) || p.TryGetProperty("frame_rate", out _))
                Issue("real不能混入表现帧");
        }
        else
        {
            // Event and operation waits run only on the real clock, so frame fields are rejected.
            if (clock == "presentation" || p.TryGetProperty("frames", out _) ||
                p.TryGetProperty("frame_rate", out _))
                Issue("事件和操作等待只用real");
            var policy = p.TryGetProperty("deadlinePolicy", out var policyElement)
                ? policyElement.GetString() : "none";
            // Under reject_late, seconds becomes the deadline that Register turns into an absolute
            // time. Any other policy must be none with no seconds at all.
            if (policy == "reject_late")
            {
                if (!(p.TryGetProperty("seconds", out var deadline) &&
                      deadline.TryGetInt32(out var seconds)) || seconds <= 0)
                    Issue("reject_late须声明正整数seconds，截止走timeout");
            }
            else if (policy != "none" || p.TryGetProperty("seconds", out _))
                Issue("无截止等待须为none且不声明seconds");
        }
    }

    /// <summary>只登记会创建persistent operation的能力；operation引用必须有界。</summary>
    public static bool RegistersOperation(FlowNode node) => node.CapabilityRef.Id switch
    {
        "wait" or "finish" or "control" or "condition" => false,
        "subflow" => node.Params.Value.TryGetProperty("callMode", out var mode) &&
                     mode.GetString() == "child",
        "state" => node.Params.Value.TryGetProperty("scope", out var scope) &&
                   scope.GetString() is "account" or "instance",
        _ => true,
    };

    /// <summary>
    /// For each operation wait, the referenced node must exist in this flow and register an
    /// operation. The wait must also be unreachable from the entries once that node is removed. For
    /// example, with entry→A→W and reference A, W is not reachable and the check passes. Adding
    /// entry→B→W makes W reachable, so an issue is added.
    /// </summary>
    public static void ValidateReferences(
        FlowDefinition flow, List<ValidationIssue> issues)
    {
        foreach (var node in flow.Nodes.Where(node =>
            node.CapabilityRef.Id == "wait" &&
            node.Params.Value.TryGetProperty("kind", out var kind) &&
            kind.GetString() == "operation"))
        {
            var referenceId = node.Params.Value.GetProperty("correlation")
                .GetProperty("operation_node").GetString();
            // The reference must resolve within this same flow; nodes from other flows are not
            // searched.
            var reference = flow.Nodes.SingleOrDefault(candidate =>
                candidate.Id == referenceId);
            if (reference is null || !RegistersOperation(reference))
            {
                issues.Add(new ValidationIssue
                {
                    Path = "/nodes/" + node.Id + "/params/correlation",
                    Message = "须引用本流程会登记operation的前置能力",
                });
                continue;
            }
            // 绕开引用节点从各入口展开；仍能到达等待则引用未必先于等待执行。
            var reachable = new HashSet<string>();
            // Entries that start at the reference itself are not used as starting points.
            var open = new Queue<string>(flow.Entries.Select(entry => entry.TargetNode)
                .Where(entry => entry != referenceId));
            while (open.TryDequeue(out var current))
            {
                // Add returns false for visited nodes, which keeps cycles from looping.
                if (!reachable.Add(current)) continue;
                // Edges into the reference node are never followed, so paths through it do not
                // count.
                foreach (var edge in flow.Edges.Where(edge =>
                    edge.From.NodeId == current && edge.To.NodeId != referenceId))
                    open.Enqueue(edge.To.NodeId);
            }
            if (reachable.Contains(node.Id))
                issues.Add(new ValidationIssue
                {
                    Path = "/nodes/" + node.Id + "/params/correlation",
                    Message = "关联operation必须在当前调用上下文中先于等待执行",
                });
        }
    }
    /// <summary>
    /// Call context is the call stack as a JSON array of flow and call-node pairs. The same node
    /// reached through different subflow calls therefore gets a different ContextId.
    /// </summary>
    private static string Context(RunSnapshot snapshot) =>
        JsonSerializer.Serialize(snapshot.CallStack.Select(frame =>
            new { flow = frame.FlowId, node = frame.CallNodeId }));

    /// <summary>执行端和校验镜像共用的persistent线程登记；截止从确定时钟派生。</summary>
    public static void Register(
        RunSnapshot snapshot, FlowIntent intent, long now)
    {
        // Registration is idempotent per activation, so a repeated call neither duplicates the
        // wait nor adds a second operation record.
        if (snapshot.Waits.ContainsKey(intent.ActivationId)) return;
        // Every capability other than wait is treated as an operation here; RegistersOperation is
        // not consulted.
        var isOperation = intent.Capability != "wait";
        var wait = new FlowWaitRecord
        {
            ActivationId = intent.ActivationId,
            NodeId = intent.NodeId,
            AccountId = snapshot.Invocation?.OwnerAccountId ?? 0L,
        };
        if (isOperation)
        {
            // The operation and its self-wait share the activation id as their key, which
            // ReceiveEvent relies on when it completes the self-wait.
            snapshot.Operations.Add(intent.ActivationId, new FlowOperationRecord
            {
                ActivationId = intent.ActivationId,
                FlowId = snapshot.ActiveFlowId,
                ContextId = Context(snapshot),
                NodeId = intent.NodeId,
                Capability = intent.Capability,
                Ordinal = snapshot.VisitCount,
            });
            // An operation thread waits on itself: OperationId and CorrelationKey both equal its
            // own activation id.
            wait.Kind = "operation";
            wait.Source = "operation";
            wait.OperationId = intent.ActivationId;
            wait.CorrelationKey = intent.ActivationId;
        }
        else
        {
            var parameters = intent.Params;
            // The defaults match ValidateDefinition, so the shorthand wait forms resolve to the
            // same kind here.
            var clock = parameters.TryGetValue("clock", out var requestedClock)
                ? requestedClock : "real";
            wait.Kind = parameters.TryGetValue("kind", out var kind)
                ? kind : clock == "message_idle" ? "event" : "duration";
            // A message_idle clock is stored as real; its identity lives in Source instead.
            wait.Clock = clock == "message_idle" ? "real" : clock;
            // Without a stated policy, durations complete at their deadline and other waits have
            // none.
            wait.DeadlinePolicy = parameters.TryGetValue(
                "deadlinePolicy", out var policy) ? policy
                : wait.Kind == "duration" ? "complete" : "none";
            // Seconds arrive as a string and become milliseconds after now; for example, now
            // 1,000,000 with seconds 30 gives 1,030,000. The checked arithmetic throws on
            // overflow.
            if (parameters.TryGetValue("seconds", out var seconds))
                wait.DeadlineUnixMilliseconds = checked(
                    now + (long)TimeSpan.FromSeconds(int.Parse(seconds)).TotalMilliseconds);
            if (wait.Kind == "duration")
            {
                wait.Source = "activation";
                wait.CorrelationKey = intent.ActivationId;
            }
            else if (wait.Kind == "operation")
            {
                // 绑定当前上下文中最近一次到达的引用；重试则使用新的同上下文版本。
                using var correlation = JsonDocument.Parse(parameters["correlation"]);
                // Picks the highest Ordinal among records with the same flow, context and node, so
                // a retried operation in the same context supersedes the older one.
                var node = correlation.RootElement.GetProperty("operation_node").GetString();
                var result = snapshot.Operations.Values.Where(record =>
                    record.FlowId == snapshot.ActiveFlowId &&
                    record.ContextId == Context(snapshot) && record.NodeId == node)
                    .OrderByDescending(record => record.Ordinal).First();
                wait.Source = "operation";
                wait.OperationId = result.ActivationId;
                wait.CorrelationKey = result.ActivationId;
                // Copies a result that already arrived, so the wait can see it even if it was
                // registered after the event.
                wait.ResultEventId = result.ResultEventId;
            }
            else if (clock == "message_idle")
            {
                // Shorthand idle waits use key owner, which is the correlation key an incoming
                // idle event must carry.
                wait.Source = "account.message_idle";
                wait.CorrelationKey = "owner";
            }
            else
            {
                using var correlation = JsonDocument.Parse(parameters["correlation"]);
                wait.Source = correlation.RootElement.GetProperty("source").GetString();
                // The message_idle source uses scope rather than key in validation, so the key is
                // fixed to owner instead of being read.
                wait.CorrelationKey = wait.Source == "account.message_idle"
                    ? "owner" : correlation.RootElement.GetProperty("key").GetString();
            }
        }
        // Waits are keyed by activation id, the same key ReceiveEvent uses to look up a wait's
        // target.
        snapshot.Waits.Add(wait.ActivationId, wait);
    }

    /// <summary>提交前记录当前activation的单项结果；推进返回时已随runtime写入快照。</summary>
    public static void RecordResult(
        RunSnapshot snapshot, FlowIntent intent, string eventId, string port, long now,
        FlowEventEnvelope original = null)
    {
        // A pending port means no result yet, so nothing is recorded.
        if (port == "pending") return;
        // Only a new event id is stored; an existing envelope is kept, and a synthesized one
        // targets the intent's own activation.
        if (!snapshot.ReceivedEvents.ContainsKey(eventId))
            snapshot.ReceivedEvents.Add(eventId, original ?? new FlowEventEnvelope
            {
                EventId = eventId,
                Source = "operation",
                OperationId = intent.ActivationId,
                Port = port,
                OccurredAtUnixMilliseconds = now,
                TargetWaitActivationId = intent.ActivationId,
            });
        // For reward intents, the settlement receipt of this activation becomes the payload unless
        // a payload is already present.
        if (intent.Capability == "reward" &&
            snapshot.ReceivedEvents[eventId].PayloadJson is null &&
            snapshot.Settlements.Values.SingleOrDefault(receipt =>
                receipt.ActivationId == intent.ActivationId) is { } settlement)
            snapshot.ReceivedEvents[eventId].PayloadJson = JsonSerializer.Serialize(settlement);
        // ??= keeps the first result, so a later result for the same activation does not overwrite
        // it.
        if (snapshot.Operations.TryGetValue(intent.ActivationId, out var result))
            result.ResultEventId ??= eventId;
        if (snapshot.Waits.TryGetValue(intent.ActivationId, out var wait))
        {
            wait.Status = "completed";
            wait.ResultEventId ??= eventId;
        }
    }

    /// <summary>按events.appendAndMatch的有效截止判定外部事件或运行时逻辑超时。</summary>
    public static HostResult ReceiveEvent(
        IRunStore runs, string runId, FlowEventEnvelope incoming,
        IFactProvider facts, long now)
    {
        // An unknown run is rejected before anything is loaded or saved.
        if (!runs.TryLoad(runId, out var snapshot))
            return HostResult.Reject("事件关联运行不存在: " + runId);
        if (string.IsNullOrWhiteSpace(incoming.EventId))
            return Rejected(snapshot, "事件缺稳定event_id");
        // A repeated event id reuses the stored envelope and skips all source checks below, but it
        // can still be delivered again.
        var duplicate = snapshot.ReceivedEvents.TryGetValue(incoming.EventId, out var stored);
        var envelope = stored ?? incoming;
        if (!duplicate)
        {
            if (incoming.Source == "operation")
            {
                // Operation results must name an operation registered in this run.
                if (incoming.OperationId is null ||
                    !snapshot.Operations.TryGetValue(incoming.OperationId, out var operation))
                    return Rejected(snapshot, "未知operation，未创建或推进运行");
                // An operation that already has a result answers as an accepted duplicate with the
                // first receipt, and nothing is saved or delivered.
                if (operation.ResultEventId is { } existing)
                    return new HostResult { Accepted = true, Duplicate = true,
                        Status = snapshot.Status,
                        EventReceipt = snapshot.ReceivedEvents[existing] };
                // Targets a pending wait node at the current node that waits on this operation and
                // has a pending intent. If none exists, it falls back to the operation's own
                // activation.
                incoming.TargetWaitActivationId = snapshot.Waits.Values
                    .FirstOrDefault(wait => wait.OperationId == operation.ActivationId &&
                        wait.ActivationId != operation.ActivationId &&
                        wait.Status == "pending" && wait.NodeId == snapshot.CurrentNode &&
                        snapshot.PendingIntents.Any(intent => intent.ActivationId == wait.ActivationId))
                    ?.ActivationId ?? operation.ActivationId;
            }
            else if (EventSources.Contains(incoming.Source))
            {
                // A content signal or an owner's message-idle event resumes the wait registered
                // under its source and key (message_idle waits use the key "owner").
                // SingleOrDefault throws if two pending waits share a source and key at the
                // current node.
                var signalWait = snapshot.Waits.Values.SingleOrDefault(wait =>
                    wait.Source == incoming.Source && wait.CorrelationKey == incoming.CorrelationKey &&
                    wait.Status == "pending" && wait.NodeId == snapshot.CurrentNode &&
                    snapshot.PendingIntents.Any(intent => intent.ActivationId == wait.ActivationId));
                // No matching pending wait means the signal is rejected and not stored.
                if (signalWait is null) return Rejected(snapshot,
                    "信号没有已登记的当前Run等待关联");
                incoming.TargetWaitActivationId = signalWait.ActivationId;
                // Signals always arrive on the received port, whatever port the sender set.
                incoming.Port = "received";
            }
            else return Rejected(snapshot, "未登记的外部事件来源");
            // Event time is the host's now rather than the sender's value, so deadline checks use
            // the host clock.
            incoming.OccurredAtUnixMilliseconds = now;
        }

        // Runs in a terminal status store nothing and advance nothing; the receipt is returned
        // only for a duplicate.
        if (!RunSnapshot.IsActiveStatus(snapshot.Status))
            return new HostResult { Duplicate = duplicate, Status = snapshot.Status,
                EventReceipt = stored,
                Diagnostics = ["终态迟到事件不推进运行"] };
        var matching = snapshot.PendingIntents.FirstOrDefault(intent =>
            intent.ActivationId == envelope.TargetWaitActivationId);
        // Delivery uses the plan that is active for the run's flow.
        var plan = FlowSubflows.ActivePlan(
            snapshot.Program.Flows[snapshot.FlowId], snapshot);
        // When the operation's own intent is still pending, the envelope's port is delivered
        // directly under its event id. A duplicate is not stored again but is delivered again.
        if (envelope.Source == "operation" && matching is not null &&
            matching.Capability != "wait")
        {
            if (!duplicate)
            {
                snapshot.ReceivedEvents.Add(envelope.EventId, envelope);
                runs.Save(snapshot);
            }
            var direct = FlowHost.Deliver(
                runs, plan, runId, envelope.EventId, envelope.Port, facts, envelope);
            // The receipt is attached only when delivery accepted the event.
            if (direct.Accepted) direct.EventReceipt = envelope;
            return direct;
        }
        // Otherwise the envelope is stored, the operation's result and its self-wait are
        // completed, and the target wait's ResultEventId is set before saving.
        if (!duplicate)
        {
            snapshot.ReceivedEvents.Add(envelope.EventId, envelope);
            if (envelope.Source == "operation")
            {
                snapshot.Operations[envelope.OperationId].ResultEventId = envelope.EventId;
                snapshot.Waits[envelope.OperationId].Status = "completed";
            }
            if (snapshot.Waits.TryGetValue(envelope.TargetWaitActivationId, out var resultWait))
                resultWait.ResultEventId = envelope.EventId;
            runs.Save(snapshot);
        }
        // With no pending intent for the target, the event is stored but the run is not advanced.
        // A later operation wait picks the result up through Register.
        if (matching is null)
            return new HostResult { Accepted = true, Duplicate = duplicate,
                Status = snapshot.Status, EventReceipt = envelope };
        var wait = snapshot.Waits[envelope.TargetWaitActivationId];
        // Uses timeout under reject_late when the event time is at or after the deadline; with
        // deadline 1,030,000 and event time 1,030,000 the port is timeout. Otherwise operation
        // waits use completed and others use received.
        var port = wait.DeadlinePolicy == "reject_late" &&
            wait.DeadlineUnixMilliseconds is { } deadline &&
            envelope.OccurredAtUnixMilliseconds >= deadline ? "timeout"
            : wait.Kind == "operation" ? "completed" : "received";
        // Delivery uses the wait's completion input id, not the event id.
        var result = FlowHost.Deliver(
            runs, plan, runId, CompletionInputId(runId, wait.ActivationId), port, facts);
        result.EventReceipt = envelope;
        return result;
    }

    /// <summary>
    /// Rejections return the run's current status with the reason as the only diagnostic and save
    /// nothing.
    /// </summary>
    private static HostResult Rejected(RunSnapshot snapshot, string reason) =>
        new HostResult { Status = snapshot.Status, Diagnostics = [reason] };
}
