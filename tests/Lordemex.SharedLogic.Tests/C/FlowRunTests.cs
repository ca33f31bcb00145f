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
        Assert.True(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out var a, out var issues), string.Join(";", issues));
        Assert.True(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out var b, out _));
        Assert.Contains("reward.test.coins", a.Documents!.Keys);
        Assert.Equal(64, a.Digest.Length);
        Assert.Equal(a.Digest, b.Digest);

        Assert.False(FlowProgramCompiler.TryCompile(TalkAndReward(), store, out _, out var budget, new FlowExecutionPolicy { MaxCallDepth = 0 }));
        Assert.Equal("执行预算必须为正数", Assert.Single(budget));
        var broken = TalkAndReward();
        broken.Nodes.Add(Node("x", "no_such_capability"));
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

        var first = FlowDispatcher.Drive(runs, store, sessions, sink, flow, "run1", facts: new Facts(), accountId: 7);
        Assert.Equal("waiting", first.Status);
        var batch = Assert.IsType<PresentationBatch>(first.PendingBatch);
        Assert.Equal("say", Assert.Single(batch.Items).Capability);

        var stale = FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "run1", "not-the-batch", "completed", new Facts());
        Assert.Contains(stale.Diagnostics, d => d.Contains("批次过期或不识"));

        var done = FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "run1", batch.BatchId, "completed", new Facts(), accountId: 7);
        Assert.Equal("completed", done.Status);
        Assert.Single(sink.Granted);
        Assert.Equal("missing", FlowDispatcher.ReceivePresentationAck(runs, store, sessions, sink, flow, "nope", "b", "completed").Status);
    }
}
