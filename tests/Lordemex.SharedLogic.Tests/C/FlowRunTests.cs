/*
 * Runs the flow engine end to end on in-memory stores. It covers four cases: compiling a flow and
 * the documents it references into a program with a repeatable digest, and driving a run that
 * waits on a presentation batch until an acknowledgement names that batch. It also passes a local
 * into an inline child flow and binds the child's output back, and it checks choice
 * acknowledgements against a node's options. Each test builds fresh stores, and a run id ties the
 * starting call to later acknowledgements on the same run store.
 */
using Lordemex.SharedLogic.ContentProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class FlowRunTests
{
    [Fact]
    public void Compile_packs_the_flow_and_its_referenced_documents_under_a_stable_digest()
    {
        var store = new InMemoryContentStore();
        store.Seed("reward.test.coins", RewardDoc());
        // The issues are joined into the assertion message so a failed compile shows its reasons.
        Assert.True(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out var a, out var issues), string.Join(";", issues));
        Assert.True(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out var b, out _));
        Assert.Contains("reward.test.coins", a.Documents!.Keys);
        // Sixty-four characters fits a hex-encoded 256-bit hash, and two compiles of the same flow
        // against the same store must agree on it.
        Assert.Equal(64, a.Digest.Length);
        Assert.Equal(a.Digest, b.Digest);

        // A call depth of zero is refused as a non-positive budget, and it is the only issue
        // reported.
        Assert.False(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out _, out var budget, new FlowExecutionPolicy { MaxCallDepth = 0 }));
        Assert.Equal("执行预算必须为正数", Assert.Single(budget));
        var broken = TalkAndReward();
        broken.Nodes.Add(Node("x", "no_such_capability"));
        // A node naming an unregistered capability fails the compile instead of being skipped.
        Assert.False(FlowProgramCompiler.TryCompile(broken, store, out _, out var unknown));
        Assert.Contains(unknown, i => i.Contains("未登记能力"));
    }

    [Fact]
    public void Dispatch_shows_the_say_line_settles_the_reward_once_and_refuses_a_stale_ack()
    {
        var runs = new InMemoryRunStore();
        var store = new InMemoryContentStore();
        store.Seed("reward.test.coins", RewardDoc());
        var sessions = new InMemorySessionStore();
        var sink = new Sink();
        var flow = TalkAndReward();

        // The run stops in the waiting state with one pending batch, and that batch holds only the
        // say line.
        var first = FlowDispatcher.Drive(runs, store, sessions, sink, flow, "run1", facts: new Facts(), accountId: 7);
        Assert.Equal("waiting", first.Status);
        var batch = Assert.IsType<PresentationBatch>(first.PendingBatch);
        Assert.Equal("say", Assert.Single(batch.Items).Capability);

        // A batch id that doesn't match the pending batch gets a diagnostic. The real
        // acknowledgement below still completes the run, so the stale one left it waiting.
        var stale = FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "run1", "not-the-batch", "completed", new Facts());
        Assert.Contains(stale.Diagnostics, d => d.Contains("批次过期或不识"));

        // The matching acknowledgement finishes the run, and exactly one grant reaches the sink.
        var done = FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "run1", batch.BatchId, "completed", new Facts(), accountId: 7);
        Assert.Equal("completed", done.Status);
        Assert.Single(sink.Granted);
        // An unknown run id reports missing rather than throwing.
        Assert.Equal("missing", FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "nope", "b", "completed").Status);
    }

    [Fact]
    public void Locals_flow_through_an_inline_subflow_call_and_back_into_a_condition()
    {
        var child = Flow("flow.test.child", "end", [Node("end", "finish")], []);
        child.Inputs = [new FlowLocal { Key = "gift", Type = "int" }];
        // The child's only output echoes its gift input, so whatever the parent passes in comes
        // straight back.
        child.Outputs = [new FlowOutput { Key = "total", Type = "int", Value = new ValueExpr { Kind = "input_ref", Type = "int", Value = J("\"gift\"") } }];
        // Trace: n starts at 0 and add makes it 2. The call passes 2 as gift, and total returns 2
        // into n. local.eq with n = 2 then takes the true edge to the finish whose result is two.
        var parent = Flow("flow.test.parent", "add",
            [Node("add", "state", """{"localKey":"n","op":"add","value":2}"""),
             Node("call", "subflow", """{"flow_ref":"flow.test.child","inputs":{"gift":{"kind":"local_ref","type":"int","unit":null,"value":"n"}},"outputBindings":{"total":"n"}}"""),
             Node("check", "condition", """{"predicate":{"op":"pred","pred":"local.eq","args":{"key":"n","n":2}}}"""),
             Node("yes", "finish", """{"result":"two"}"""), Node("no", "finish", """{"result":"other"}""")],
            [Edge("add", "updated", "call"), Edge("call", "completed", "check"), Edge("check", "true", "yes"), Edge("check", "false", "no")]);
        parent.Locals = [new FlowLocal { Key = "n", Type = "int" }];
        var store = new InMemoryContentStore();
        store.Seed(child.Document.Id, Doc(child));

        var runs = new InMemoryRunStore();
        var result = FlowHost.Start(runs, parent, "sub1", new Facts(), store);
        Assert.True(result.Accepted, string.Join(";", result.Diagnostics));
        runs.TryLoad("sub1", out var snapshot);
        Assert.Equal(("completed", "two"), (snapshot.Status, snapshot.Result));
        // The trace records the return from the child together with its completion status.
        Assert.Contains(snapshot.Trace, line => line.StartsWith("return flow.test.child(completed)"));

        // With the child document removed, a fresh start reports that the shared flow is missing.
        // The child is therefore read from the store, not held by the parent.
        store.Remove(child.Document.Id);
        Assert.Contains(FlowHost.Start(new InMemoryRunStore(), parent, "sub2", new Facts(), store).Diagnostics, d => d.Contains("公共流程不存在"));
    }

    [Fact]
    public void A_choice_ack_must_name_one_of_its_options_and_writes_the_picked_value()
    {
        var flow = Flow("flow.test.ask", "ask",
            [Node("ask", "choice", """{"options":[{"id":"yes","value":1,"text_key":"c.yes"},{"id":"no","value":2,"text_key":"c.no"}],"cancel_policy":"reject","result_key":"pick"}"""),
             Node("end", "finish")],
            [Edge("ask", "yes", "end"), Edge("ask", "no", "end")]);
        // The picked option's value is written into this local, which result_key names.
        flow.Locals = [new FlowLocal { Key = "pick", Type = "int" }];
        var runs = new InMemoryRunStore();
        Assert.Equal("waiting", FlowHost.Start(runs, flow, "c1", new Facts()).Status);
        // maybe is not an option id, so the acknowledgement is refused with a single diagnostic.
        Assert.Contains("不在该节点的 options 里", Assert.Single(FlowHost.Deliver(runs, flow, "c1", "ack1", "maybe", new Facts()).Diagnostics));
        // Cancel is refused because the node's cancel_policy is reject.
        Assert.Contains("不允许取消", Assert.Single(FlowHost.Deliver(runs, flow, "c1", "ack2", "cancel", new Facts()).Diagnostics));
        // Each acknowledgement carries a new id, and the two refused ones left the run waiting for
        // this one.
        Assert.Equal("completed", FlowHost.Deliver(runs, flow, "c1", "ack3", "no", new Facts()).Status);
        runs.TryLoad("c1", out var snapshot);
        // The value of option no, which is 2, is stored rather than its id.
        Assert.Equal(2, snapshot.Locals["pick"].GetInt32());
    }
}
