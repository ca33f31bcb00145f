/*
 * Tests the quest system end to end: loading the shipped and temporary catalogs, the quest service
 * lifecycle, branching stage transitions, NPC dialogue fragments, condition trees, progress
 * persistence, text interpolation with hotspots, and the compilation of narrative tables into
 * flows. A small condition context, built from a level, a set of flags and the live quest state,
 * feeds every evaluator, so quest-status predicates see the same state object that the service
 * changes. Several tests read the shipped catalog and the shared localization instance.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.DialogueProcess;
using Lordemex.SharedLogic.QuestProcess;
using Lordemex.SharedLogic.QuestProcess.Data;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class QuestTests
{
    /// <summary>The host's condition context: level, flags and the quest state.</summary>
    private sealed class Ctx(IQuestState quests, int level, params string[] flags) : IConditionContext
    {
        /// <summary>
        /// The quest state is the same object the test changes, so status predicates see updates at
        /// once.
        /// </summary>
        public IQuestState QuestState => quests;
        public int Level => level;
        /// <summary>
        /// Item and attribute queries are fixed at false and 0, so no condition in these tests can
        /// depend on them.
        /// </summary>
        public bool HasItem(string name, int count) => false;
        public bool GetFlag(string key) => flags.Contains(key);
        public long GetAttr(string name) => 0;
    }

    private static QuestCatalog Shipped() => QuestCatalog.Get();

    [Fact]
    public void Shipped_catalog_loads_and_registers_its_strings()
    {
        var catalog = Shipped();
        Assert.NotNull(catalog.TryGet(1001));
        Assert.NotNull(catalog.TryGet(1002));
        // Loading the catalog also registers its text keys with the shared localization service.
        Assert.Equal("长安狼患", LocalizationService.Instance.Resolve("quest.changan_wolves.name"));
    }

    [Fact]
    public void Catalog_skips_a_duplicate_id_bad_json_and_a_tracker_without_its_keys()
    {
        var dir = Directory.CreateTempSubdirectory();
        // Of the two files with quest_id 7 only one is kept, and broken JSON and a tracker with no
        // keys are skipped without an exception.
        File.WriteAllText(Path.Combine(dir.FullName, "a.json"), """{"quest_id":7,"name_key":"first","stages":[{"id":1}]}""");
        File.WriteAllText(Path.Combine(dir.FullName, "b.json"), """{"quest_id":7,"name_key":"second"}""");
        File.WriteAllText(Path.Combine(dir.FullName, "c.json"), "{ broken");
        File.WriteAllText(Path.Combine(dir.FullName, "d.json"), """{"quest_id":8,"tracker":{"prompts":[]}}""");
        var catalog = QuestCatalog.Load(dir.FullName);
        // The directory is deleted before the asserts; Load has already read everything, and the
        // path is reused below as a parent that no longer exists.
        dir.Delete(true);
        Assert.Equal(1, catalog.Count);
        // A missing directory loads as an empty catalog rather than throwing.
        Assert.Equal(0, QuestCatalog.Load(Path.Combine(dir.FullName, "gone")).Count);
    }

    [Fact]
    public void Quest_lifecycle_runs_from_accept_to_complete_and_unlocks_the_follow_up()
    {
        var catalog = Shipped();
        var svc = new QuestService(catalog);
        var state = new QuestProgressState();
        var ctx = new Ctx(state, 12);

        Assert.Equal(QuestOpResult.UnknownQuest, svc.Accept(state, 999, ctx, 100));
        // Quest 1002 is unavailable until 1001 is completed.
        Assert.Equal(QuestOpResult.NotAvailable, svc.Accept(state, 1002, ctx, 100));
        Assert.Equal(QuestOpResult.Ok, svc.Accept(state, 1001, ctx, 100));
        Assert.Equal(QuestOpResult.AlreadyAccepted, svc.Accept(state, 1001, ctx, 100));

        // A count of zero produces no progress entries at all.
        Assert.Empty(svc.NotifyEvent(state, "kill", "wolf", 0));
        Assert.False(svc.NotifyEvent(state, "kill", "wolf", 2).Single().StageAdvanced);
        Assert.Equal(QuestOpResult.ObjectivesIncomplete, svc.Complete(state, 1001));
        // 2 plus 5 would be 7, but the current count stops at the required 3, and reaching it
        // moves the quest to stage 2.
        var adv = svc.NotifyEvent(state, "kill", "wolf", 5).Single();
        Assert.Equal((3, true, 2), (adv.Current, adv.StageAdvanced, adv.NewStageId));
        // Talking to the NPC finishes the last stage, after which Complete succeeds.
        Assert.True(svc.NotifyEvent(state, "talk", "1001_21").Single().AllStagesDone);
        Assert.Equal(QuestOpResult.Ok, svc.Complete(state, 1001));

        Assert.True(svc.IsAvailable(state, 1002, ctx));
        // Level 9 is not enough, although level 12 is.
        Assert.False(svc.IsAvailable(state, 1002, new Ctx(state, 9)));
        Assert.Equal(QuestOpResult.Ok, svc.Accept(state, 1002, ctx, 200));
        // The accept time is 200, yet the revision reads 2, so the revision is a separate counter
        // and not a timestamp.
        Assert.Equal(2, state.GetRevision(1002));
        Assert.Equal(QuestOpResult.Ok, svc.Fail(state, 1002));
        Assert.Equal(QuestStatus.Failed, state.GetStatus(1002));
        // Cancelling a failed quest resets it to NotStarted.
        Assert.Equal(QuestOpResult.Ok, svc.Cancel(state, 1002));
        Assert.Equal(QuestStatus.NotStarted, state.GetStatus(1002));
    }

    [Fact]
    public void Manual_advance_takes_the_branch_that_the_live_quest_state_satisfies()
    {
        var def = JsonSerializer.Deserialize<QuestDefinition>("""
            {"quest_id":50,"stages":[
              {"id":1,"next_stage_id":2,"transitions":[{"predicate":{"op":"pred","pred":"quest.status","args":{"quest_id":60,"status":"completed"}},"next_stage_id":3}]},
              {"id":2},{"id":3,"is_terminal":true}]}
            """)!;
        var svc = new QuestService(QuestCatalog.FromDefs(new[] { def }));
        var state = new QuestProgressState();
        state.SetInProgress(50, 1, 0);
        state.SetStatus(60, QuestStatus.Completed);
        // With quest 60 set to completed, the satisfied transition wins over the default next
        // stage.
        Assert.Equal(QuestOpResult.Ok, svc.Advance(state, 50));
        Assert.Equal(3, state.GetStep(50));
        // An explicit target that is not a stage of the quest is rejected.
        Assert.Equal(QuestOpResult.InvalidStage, svc.Advance(state, 50, 9));
    }

    [Fact]
    public void Npc_fragments_are_found_by_either_key_form_and_filtered_by_flags()
    {
        var catalog = Shipped();
        // The same fragment is found with or without the "npc:" prefix.
        var frag = Assert.Single(catalog.GetFragmentsForNpc("npc:1001_21"));
        Assert.Same(frag.Fragment, Assert.Single(catalog.GetFragmentsForNpc("1001_21")).Fragment);
        Assert.Empty(catalog.GetFragmentsForNpc("nonsense"));
        var state = new QuestProgressState();
        Assert.True(QuestCatalog.MatchesFragmentFlags(frag.Fragment, new Ctx(state, 1)));
        // Having the flag story.main.ch1 excludes this fragment, so its flag filter works as an
        // exclusion.
        Assert.False(QuestCatalog.MatchesFragmentFlags(frag.Fragment, new Ctx(state, 1, "story.main.ch1")));
    }

    [Fact]
    public void Condition_trees_combine_level_flag_and_quest_status()
    {
        var state = new QuestProgressState();
        state.SetInProgress(5, 1, 0);
        ConditionNode Node(string json) => JsonSerializer.Deserialize<ConditionNode>(json)!;
        // All three children must hold: level at least 20, the flag, and quest 5 in progress.
        var tree = Node("""{"all":[{"level":{"min":20}},{"flag":{"key":"story.x"}},{"quest_status":{"id":5,"is":"in_progress"}}]}""");
        Assert.True(ConditionEvaluator.Evaluate(tree, new Ctx(state, 20, "story.x")));
        Assert.False(ConditionEvaluator.Evaluate(tree, new Ctx(state, 19, "story.x")));
        // The "any" succeeds through its "not" branch, since flag b is absent.
        Assert.True(ConditionEvaluator.Evaluate(Node("""{"any":[{"flag":{"key":"a"}},{"not":{"flag":{"key":"b"}}}]}"""), new Ctx(state, 1)));
        // A null tree and an empty node both evaluate to true, while an unknown status name
        // evaluates to false.
        Assert.True(ConditionEvaluator.Evaluate((ConditionNode?)null, new Ctx(state, 1)));
        Assert.True(ConditionEvaluator.Evaluate(Node("{}"), new Ctx(state, 1)));
        Assert.False(ConditionEvaluator.Evaluate(Node("""{"quest_status":{"id":5,"is":"bogus"}}"""), new Ctx(state, 1)));
    }

    [Fact]
    public void Progress_rows_round_trip_and_bad_rows_fall_back_to_defaults()
    {
        var state = new QuestProgressState();
        // The revision and objective count are set so the round trip can check them beside status
        // and stage.
        state.SetInProgress(1001, 2, 1234, revision: 3);
        state.AddObjective(1001, "kill_wolf", 3);
        var row = state.ToRecords().Single();
        // The row goes through the same string codecs the database uses, not through an in-memory
        // copy.
        var record = QuestProgressCodec.ToRecord(1001, QuestStatusCodec.ToDbString(row.Status), QuestProgressCodec.SerializeProgress(row));
        var back = QuestProgressState.FromRecords(new[] { record });
        Assert.Equal((QuestStatus.InProgress, 2, 3, 3), (back.GetStatus(1001), back.GetStep(1001), back.GetRevision(1001), back.GetObjectiveCurrent(1001, "kill_wolf")));

        // Bad JSON falls back to stage 0 and an unknown status string falls back to NotStarted,
        // rather than throwing.
        Assert.Equal(0, QuestProgressCodec.DeserializeProgress("{not json").stage);
        Assert.Equal(QuestStatus.NotStarted, QuestProgressCodec.ToRecord(1, "weird", null).Status);
    }

    [Fact]
    public void Quest_text_fills_progress_tokens_and_yields_hotspots()
    {
        var catalog = Shipped();
        var state = new QuestProgressState();
        state.SetInProgress(1001, 1, 0);
        state.AddObjective(1001, "kill_wolf", 1);
        var text = LocalizationService.Instance.Resolve("quest.changan_wolves.desc");
        Assert.Contains("已击退 1/3", QuestTextInterpolator.Apply(text, state, catalog));
        // A token for an unknown objective is left as written, and ".done" renders "否" while the
        // objective is incomplete.
        Assert.Equal("{quest.1001.nope.cur} 否", QuestTextInterpolator.Apply("{quest.1001.nope.cur} {quest.1001.kill_wolf.done}", state, catalog));

        // The {who} token is filled from the dictionary, and the remain token gives 3 minus 1,
        // which is 2.
        var hint = "{who}在 #I/tele/长安/1001/120/80|长安城#D，#I/bogus/x|别处#D 还剩 {quest.1001.kill_wolf.remain} 只";
        var outText = QuestTextInterpolator.ApplyWithHotspots(hint, state, catalog, new Dictionary<string, string> { ["who"] = "袁天罡" }, out var spots);
        // The hotspot markup stays in the returned text, including the one with the unknown kind.
        Assert.Equal("袁天罡在 #I/tele/长安/1001/120/80|长安城#D，#I/bogus/x|别处#D 还剩 2 只", outText);
        // Only the "tele" hotspot is returned; "bogus" is not a recognised kind, and its map and
        // position numbers are parsed to ints.
        var spot = Assert.Single(spots);
        Assert.Equal(("tele", "长安", "长安城", (int?)1001, (int?)120, (int?)80), (spot.Kind, spot.TargetKey, spot.DisplayText, spot.MapId, spot.X, spot.Y));
    }

#pragma warning disable CS0618 // the compiler is obsolete for new content but still compiles the stored tables
    [Fact]
    public void Narrative_table_compiles_to_a_flow_that_the_flow_core_runs_to_its_finish()
    {
        var table = JsonSerializer.Deserialize<NarrativeScriptTable>("""
            {"script_id":"flow.narr.test","entry_scene_id":"s1","scenes":[
              {"scene_id":"s1","kind":"dialogue","speaker":"袁天罡","text":"来了？","next_scene_id":"s2"},
              {"scene_id":"s2","kind":"choice","text":"帮不帮？","choices":[{"option_id":"yes","label":"帮","target_scene_id":"s3"},{"option_id":"no","label":"不帮","target_scene_id":"s4"}]},
              {"scene_id":"s3","kind":"finish","set_flag":"story.helped"},
              {"scene_id":"s4","kind":"dialogue","text":"可惜。"}]}
            """)!;
        var flow = NarrativeScriptCompiler.Compile(table);
        // Compiled narrative flows are character-scoped.
        Assert.Equal("character", flow.Document.ScopeKind);
        // Scene s4 has no next scene, so the compiler adds an automatic finish node for it.
        Assert.Contains(flow.Nodes, n => n.Id == "__auto_finish__");

        var snap = new RunSnapshot { RunId = "r1" };
        var facts = new ConditionContextFactProvider(new Ctx(new QuestProgressState(), 1));
        // Start runs to the dialogue at s1, and the "completed" ack moves it on to the choice at
        // s2.
        FlowCore.Advance(flow, snap, new InputEnvelope { Type = "start" }, facts);
        FlowCore.Advance(flow, snap, new InputEnvelope { Type = "ack", Port = "completed" }, facts);
        // "maybe" is not an option id of the choice, so the step reports diagnostics and the run
        // stays at s2.
        Assert.NotEmpty(FlowCore.Advance(flow, snap, new InputEnvelope { Type = "ack", Port = "maybe" }, facts).Diagnostics);
        FlowCore.Advance(flow, snap, new InputEnvelope { Type = "ack", Port = "yes" }, facts);
        // Choosing "yes" reaches s3, whose set_flag value becomes the run result.
        Assert.Equal(("completed", "story.helped"), (snap.Status, snap.Result));

        // A blank script id is enough for validation to fail and for Compile to throw.
        var broken = new NarrativeScriptTable { ScriptId = " ", Scenes = table.Scenes };
        Assert.NotEmpty(NarrativeScriptCompiler.ValidateTable(broken));
        Assert.Throws<InvalidOperationException>(() => NarrativeScriptCompiler.Compile(broken));
    }
#pragma warning restore CS0618
}
