/*
 * Covers the flow host's run lifecycle and how the dispatcher handles external events. DoorFlow
 * waits for a correlated signal with a five-second deadline and finishes as opened or late. Runs
 * live in an in-memory store keyed by run id, and later calls with the same id recover, stop or
 * resume that run. The last test checks that entry filters and predicate evaluation tell a false
 * answer apart from a missing fact or an unregistered predicate.
 */
using Lordemex.SharedLogic.ContentProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class FlowHostTests
{
    /// <summary>Waits for the "door" signal; past five seconds it leaves through timeout.</summary>
    static FlowDefinition DoorFlow() => Flow("flow.test.door", "w1",
        [Node("w1", "wait", """{"kind":"event","clock":"real","correlation":{"source":"content.signal","key":"door"},"deadlinePolicy":"reject_late","seconds":5}"""),
         Node("open", "finish", """{"result":"opened"}"""), Node("late", "finish", """{"result":"late"}""")],
        [Edge("w1", "received", "open"), Edge("w1", "timeout", "late")]);

    /// <summary>
    /// The source and correlation key match the wait node's correlation, so this envelope can
    /// resume a waiting DoorFlow run.
    /// </summary>
    static FlowEventEnvelope Signal(string id) => new() { EventId = id, Source = "content.signal", CorrelationKey = "door" };

    [Fact]
    public void Start_recover_stop_and_the_idempotency_conflict()
    {
        var runs = new InMemoryRunStore();
        var owner = new ContentInvocation { OwnerAccountId = 1 };
        // Account 1 owns the run, which the idempotency checks below compare against.
        var started = FlowHost.Start(runs, DoorFlow(), "r1", new Facts(), new InMemoryContentStore(), invocation: owner);
        Assert.True(started.Accepted, string.Join(";", started.Diagnostics));
        Assert.Equal("waiting", started.Status);
        Assert.Equal("wait", Assert.Single(started.NewIntents).Capability);

        // Starting the same run id again with the same owner is reported as a duplicate. The same
        // id under a different owner is an idempotency conflict.
        Assert.True(FlowHost.Start(runs, DoorFlow(), "r1", new Facts(), invocation: owner).Duplicate);
        var other = FlowHost.Start(runs, DoorFlow(), "r1", new Facts(), invocation: new ContentInvocation { OwnerAccountId = 2 });
        Assert.Contains("IDEMPOTENCY_CONFLICT", Assert.Single(other.Diagnostics));

        // Recovery reissues the pending wait intent without restarting the flow.
        Assert.Equal("wait", Assert.Single(FlowHost.Recover(runs, "r1").NewIntents).Capability);
        var stopped = FlowHost.Stop(runs, "r1", new RunContextIssue("场景已关闭"));
        Assert.Equal("cancelled", stopped.Status);
        // Once stopped, recovering the run reports a duplicate, and an unknown run id is not
        // accepted.
        Assert.True(FlowHost.Recover(runs, "r1").Duplicate);
        Assert.False(FlowHost.Recover(runs, "nope").Accepted);
    }

    [Fact]
    public void External_event_resumes_the_waiting_run_or_takes_timeout_after_the_deadline()
    {
        var runs = new InMemoryRunStore();
        var store = new InMemoryContentStore();
        var sessions = new InMemorySessionStore();
        // Both runs start at t0, so their deadline is five seconds later.
        var t0 = DateTimeOffset.UtcNow;
        foreach (var id in new[] { "a", "b" })
            FlowDispatcher.Drive(runs, store, sessions, new Sink(), DoorFlow(), id, facts: new Facts(), now: t0);

        // An empty event id and an unregistered source (mail) are each rejected with a diagnostic.
        var missing = FlowDispatcher.ReceiveEvent(runs, store, sessions, new Sink(), DoorFlow(), "a", Signal(""), new Facts(), t0);
        Assert.Contains("事件缺稳定event_id", missing.Diagnostics);
        var unknown = FlowDispatcher.ReceiveEvent(runs, store, sessions, new Sink(), DoorFlow(), "a",
            new FlowEventEnvelope { EventId = "e0", Source = "mail" }, new Facts(), t0);
        Assert.Contains("未登记的外部事件来源", unknown.Diagnostics);

        // One second after t0 is within the deadline, so the received edge leads to opened, and
        // the receipt keeps the event id.
        var onTime = FlowDispatcher.ReceiveEvent(runs, store, sessions, new Sink(), DoorFlow(), "a", Signal("e1"), new Facts(), t0.AddSeconds(1));
        Assert.Equal(("completed", "opened"), (onTime.Status, onTime.Result));
        Assert.Equal("e1", onTime.EventReceipt!.EventId);
        // Ten minutes after t0 is past the deadline; with reject_late the signal takes the timeout
        // edge and the run ends as late.
        var late = FlowDispatcher.ReceiveEvent(runs, store, sessions, new Sink(), DoorFlow(), "b", Signal("e2"), new Facts(), t0.AddMinutes(10));
        Assert.Equal("late", late.Result);

        // A message_idle wait is resumed by an account.message_idle event keyed to owner, with no
        // deadline set.
        var idle = Flow("flow.test.idle", "w1", [Node("w1", "wait", """{"clock":"message_idle"}"""), Node("end", "finish")], [Edge("w1", "received", "end")]);
        FlowDispatcher.Drive(runs, store, sessions, new Sink(), idle, "c", facts: new Facts(), now: t0);
        var resumed = FlowDispatcher.ReceiveEvent(runs, store, sessions, new Sink(), idle, "c",
            new FlowEventEnvelope { EventId = "e3", Source = "account.message_idle", CorrelationKey = "owner" }, new Facts(), t0);
        Assert.Equal("completed", resumed.Status);
    }

    [Fact]
    public void Entry_filter_false_rejects_while_a_missing_fact_or_unregistered_predicate_blocks()
    {
        FlowDefinition Filtered(string pred)
        {
            var flow = Flow("flow.test.gate", "end", [Node("end", "finish")], []);
            // The filter checks flag.is with the key story.ch1; facts report that flag as false.
            flow.Entries[0].Filter = new Predicate { Op = "pred", Pred = pred, Args = new() { ["key"] = J("\"story.ch1\"") } };
            return flow;
        }
        var facts = new Facts(new() { ["flag.is"] = false });
        var runs = new InMemoryRunStore();
        // A false filter is a rejection: the run completes at once, and its stored result is
        // rejected_by_entry_filter.
        Assert.Equal("completed", FlowHost.Start(runs, Filtered("flag.is"), "f", facts).Status);
        runs.TryLoad("f", out var rejected);
        Assert.Equal("rejected_by_entry_filter", rejected.Result);
        // Facts hold no entry for var.gte, so the start is blocked rather than rejected.
        Assert.Equal("blocked", FlowHost.Start(runs, Filtered("var.gte"), "u", facts).Status);

        // An unregistered predicate evaluates to Invalid, with a reason that names the cause.
        var outcome = PredicateEvaluator.Eval(new Predicate { Op = "pred", Pred = "no.such" }, facts);
        Assert.Equal(PredResult.Invalid, outcome.Result);
        Assert.Contains("未注册谓词", outcome.Reason);
        // not over a false flag gives True.
        Assert.Equal(PredResult.True, PredicateEvaluator.Eval(new Predicate { Op = "not", Items = [new() { Op = "pred", Pred = "flag.is", Args = new() { ["key"] = J("\"k\"") } }] }, facts).Result);
        // any over a single missing fact gives Unknown, not False.
        Assert.Equal(PredResult.Unknown, PredicateEvaluator.Eval(new Predicate { Op = "any", Items = [new() { Op = "pred", Pred = "var.gte", Args = new() { ["key"] = J("\"k\""), ["value"] = J("1") } }] }, facts).Result);
    }
}
