/*
 * Covers three content-side pieces: the workspace engine that applies change sets to an in-memory
 * store, the schema and reference validators, and the file storage for run snapshots. The seeded
 * store holds the talk flow and its reward document, so the flow's reward_ref is a live reference
 * the engine must respect. The last test drives a run onto disk, reopens the directory, and checks
 * the saved snapshot and the run listings.
 */
using System.Text.Json.Nodes;
using Lordemex.SharedLogic.ContentProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class ContentStoreTests
{
    static InMemoryContentStore Seeded()
    {
        var store = new InMemoryContentStore();
        store.Seed("flow.test.talk", Doc(TalkAndReward()));
        store.Seed("reward.test.coins", RewardDoc());
        return store;
    }

    static ChangeSet Change(long revision, params ChangeOperation[] ops) => new() { BaseRevision = revision, Operations = ops.ToList() };

    [Fact]
    public void Workspace_change_sets_validate_before_they_commit()
    {
        var store = Seeded();
        // The seeded store is at revision 0, so a change set based on revision 5 is rejected as
        // stale.
        Assert.StartsWith("STALE_REVISION", WorkspaceEngine.Apply(store, Change(5), true).Error);
        // An op name the engine does not know is rejected.
        Assert.StartsWith("非法操作", WorkspaceEngine.Apply(store, Change(0, new ChangeOperation { Op = "rename", DocId = "flow.test.talk" }), true).Error);
        // Retiring the reward is refused because the seeded flow still references it.
        Assert.StartsWith("拒绝删除 reward.test.coins", WorkspaceEngine.Apply(store, Change(0, new ChangeOperation { Op = "retire_document", DocId = "reward.test.coins" }), true).Error);

        // A node whose capability is not registered fails the validation gate, and the reason
        // appears in Diagnostics.
        var bad = WorkspaceEngine.Apply(store, Change(0, new ChangeOperation { Op = "add_node", DocId = "flow.test.talk", Node = O("""{"id":"x","capability_ref":{"id":"teleport_anywhere"}}""") }), true);
        Assert.Equal("校验门拦截", bad.Error);
        Assert.Contains(bad.Diagnostics, d => d.Contains("未登记能力"));

        var addSay = new ChangeOperation { Op = "add_node", DocId = "flow.test.talk", Node = O("""{"id":"s2","capability_ref":{"id":"say"},"params":{"text_key":"npc.bye","advance":"click"}}""") };
        // The last argument chooses whether to commit. With false the change is only validated and
        // the store stays at revision 0; with true it is applied and the revision becomes 1.
        var dry = WorkspaceEngine.Apply(store, Change(0, addSay), false);
        Assert.True(dry.Ok, string.Join(";", dry.Diagnostics));
        Assert.Equal(0, store.Revision);
        var done = WorkspaceEngine.Apply(store, Change(0, addSay), true);
        Assert.Equal(1, done.NewRevision);
        store.TryGet("flow.test.talk", out var flow, out _);
        Assert.Contains(flow!["nodes"]!.AsArray(), n => n!["id"]!.GetValue<string>() == "s2");
    }

    [Fact]
    public void Content_documents_are_validated_per_schema()
    {
        // The test expects an issue at /id for this mixed-case id. When a reward-style id is
        // declared as a flow, the issue is expected at /kind instead.
        Assert.Contains(ContentValidator.ValidateDocumentHeader(new ContentDocument { Id = "Flow.X", Kind = "flow", Revision = "r1" }), i => i.Path == "/id");
        Assert.Contains(ContentValidator.ValidateDocumentHeader(new ContentDocument { Id = "reward.a.b", Kind = "flow", Revision = "r1" }), i => i.Path == "/kind");

        // The NPC view carries fields beyond the registered set. Both a general unregistered-field
        // message and a specific path for emoji_frame_count are expected.
        var view = new ContentDocument { Id = "world.test.view", Kind = "world", Revision = "r1", Payload = J("""{"op":"npc_state","name":"袁天罡","title":"钦天监","heading":2,"colour":"red","emoji_frame_count":3}""") };
        var viewIssues = WorldDefinitionSchemas.ValidateStructure(view);
        Assert.Contains(viewIssues, i => i.Message == "NPC视图含未登记字段");
        Assert.Contains(viewIssues, i => i.Path == "/payload/emoji_frame_count");

        var schedule = new ContentDocument { Id = "activity.test.tick", Kind = "activity", Revision = "r1", ScopeKind = "world",
            Payload = J("""{"op":"schedule","clock":"real","interval":{"value":60,"unit":"seconds"},"missedPolicy":"skip","maxConcurrent":1,"trigger_ref":"trigger.tick"}""") };
        // The schedule's structure passes on its own. Its trigger_ref is checked separately
        // against an empty store and is reported as the only unresolved reference.
        Assert.Empty(ActivitySchedules.Validate(schedule, out _));
        var missing = ContentValidator.ValidatePayloadReferences(schedule, new InMemoryContentStore());
        Assert.Equal("/payload/trigger_ref", Assert.Single(missing).Path);

        var encounter = new ContentDocument { Id = "encounter.test.wolves", Kind = "encounter", Revision = "r1",
            Payload = J("""{"engine_encounter_id":"wolf3","battle_enemy_slots":[1,2],"battle_hidden_enemy_slots":[3],"battle_event_pages":[{"id":"p1","flow_ref":"flow.test.talk","span":"turn"}]}""") };
        // Hidden enemy slots are flagged by path, and the turn span is rejected by the
        // allowed-span rule.
        var encounterIssues = ContentValidator.ValidateDocument(encounter);
        Assert.Contains(encounterIssues, i => i.Path == "/payload/battle_hidden_enemy_slots");
        Assert.Contains(encounterIssues, i => i.Message == "span须为battle/round/moment");

        var flow = TalkAndReward();
        // An unknown advance value is reported at its parameter path, and the extra volume
        // parameter is reported as unregistered.
        flow.Nodes[0] = Node("s1", "say", """{"text_key":"npc.hello","advance":"sometimes","volume":3}""");
        var flowIssues = ContentValidator.ValidateFlow(flow);
        Assert.Contains(flowIssues, i => i.Path == "/nodes/s1/params/advance");
        Assert.Contains(flowIssues, i => i.Message == "含未登记参数");
        // With an empty set of known ids, the only unresolved reference in the talk flow is its
        // reward_ref.
        Assert.Equal("/nodes/r1/params/reward_ref", Assert.Single(ContentValidator.ValidateFlowReferences(TalkAndReward(), new HashSet<string>())).Path);
        // Only the second a inside payload counts as a duplicate; the a inside the array element
        // belongs to a separate object.
        Assert.Equal(["重复键: /payload/a"], ContentValidator.DetectDuplicateKeys("""{"payload":{"a":1,"b":[{"a":1}],"a":2}}"""));

        // Check returns null when the value is accepted. A target may be an npc string or a
        // binding object, but a binding without binding_id is rejected.
        var motion = PilotParamSchemas.ByFamily["motion"]["target"];
        Assert.Null(motion.Check("target", J("\"npc:1001_21\"")));
        Assert.Null(motion.Check("target", J("""{"kind":"binding","binding_id":"world.test.yuan"}""")));
        Assert.NotNull(motion.Check("target", J("""{"kind":"binding"}""")));
    }

    [Fact]
    public void Run_snapshots_persist_in_files_and_drive_a_run()
    {
        // Each run gets a fresh temp directory, removed recursively in the finally block.
        var dir = Directory.CreateTempSubdirectory("c-runs").FullName;
        try
        {
            var files = new RunFileStorage(dir);
            var store = new InMemoryContentStore();
            store.Seed("reward.test.coins", RewardDoc());
            // The say node waits for the client, so the run stops at waiting and is written to
            // disk. The slash in run/1 becomes an underscore in the file name.
            var first = FlowDispatcher.Drive(files, store, new InMemorySessionStore(), new Sink(), TalkAndReward(), "run/1", facts: new Facts());
            Assert.Equal("waiting", first.Status);
            Assert.True(File.Exists(Path.Combine(dir, "run_1.json")));

            // A new storage instance over the same directory shows the snapshot, including its
            // program, is read back from files. Programs are kept apart in a .programs folder.
            var reopened = new RunFileStorage(dir);
            Assert.True(reopened.TryLoad("run/1", out var snapshot));
            Assert.NotNull(snapshot.Program);
            Assert.Equal(["run/1"], reopened.ListActiveRuns());
            Assert.Single(Directory.GetFiles(Path.Combine(dir, ".programs")));
            Assert.False(reopened.TryLoad("other", out _));

            // Saving with status completed drops the run from the active list but keeps it in the
            // full list.
            snapshot.Status = "completed";
            reopened.Save(snapshot);
            Assert.Empty(reopened.ListActiveRuns());
            Assert.Equal(["run/1"], reopened.ListRuns());
        }
        finally { Directory.Delete(dir, true); }
    }
}
