/*
 * Tests event-page selection. A world document lists pages, each with a priority, a trigger and a
 * condition, and the host picks the highest-priority page whose condition holds and starts the
 * flow its entry points to. Store seeds a one-line say flow and a world document: its quest page
 * has its condition spliced in as raw JSON, with an always-true idle page below it. A page whose
 * condition cannot be evaluated ends selection instead of letting a lower page win.
 */
using Lordemex.SharedLogic.ContentProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class EventPageTests
{
    static InMemoryContentStore Store(string questCondition)
    {
        var flow = Flow("flow.test.page", "s1", [Node("s1", "say", """{"text_key":"npc.hello","advance":"click"}"""), Node("end", "finish")], [Edge("s1", "completed", "end")]);
        // The flow is marked for event-page admission, which is how the host is allowed to start
        // it from a page.
        flow.Admission = "event_page";
        var store = new InMemoryContentStore();
        store.Seed(flow.Document.Id, Doc(flow));
        // With three dollar signs, {{{ }}} marks the interpolation, so the JSON's own braces stay
        // literal.
        store.Seed("world.test.yuan", O($$$"""
            {"id":"world.test.yuan","kind":"world","revision":"r1","scope_kind":"character","title":"袁天罡",
             "payload":{"op":"event_pages","no_match":"hide","pages":[
               {"id":"quest","priority":2,"trigger":"interaction","condition":{{{questCondition}}},"view_ref":null,
                "entry_ref":{"flow_ref":"flow.test.page","entry_id":"main"},"body_empty":false},
               {"id":"idle","priority":1,"trigger":"interaction","condition":{"op":"all","items":[]},"view_ref":null,
                "entry_ref":{"flow_ref":"flow.test.page","entry_id":"main"},"body_empty":false}]}}
            """));
        return store;
    }

    const string QuestFlag = """{"op":"pred","pred":"flag.is","args":{"key":"quest.offer"}}""";

    [Fact]
    public void The_highest_page_whose_condition_holds_starts_its_flow()
    {
        var runs = new InMemoryRunStore();
        // With the flag true, the priority-2 quest page wins. Its flow starts and emits a single
        // say intent.
        var started = EventPageHost.Start(runs, Store(QuestFlag), "world.test.yuan", "p1", "interaction", new Facts(new() { ["flag.is"] = true }));
        Assert.True(started.Outcome.Accepted, string.Join(";", started.Outcome.Diagnostics));
        Assert.Equal("quest", started.Selection.Page!.Id);
        Assert.Equal("say", Assert.Single(started.Outcome.NewIntents).Capability);

        // With the flag false, selection falls through to the always-true idle page.
        var idle = EventPageHost.Start(new InMemoryRunStore(), Store(QuestFlag), "world.test.yuan", "p2", "interaction", new Facts(new() { ["flag.is"] = false }));
        Assert.Equal("idle", idle.Selection.Page!.Id);
        // Both operands of value.compare are literals, so no fact is needed and the quest page is
        // chosen.
        var compare = EventPageHost.Start(new InMemoryRunStore(), Store("""{"op":"pred","pred":"value.compare","args":{"op":"gte","left":2,"right":1}}"""),
            "world.test.yuan", "p4", "interaction", new Facts());
        Assert.True(compare.Outcome.Accepted, string.Join(";", compare.Outcome.Diagnostics));
        Assert.Equal("quest", compare.Selection.Page!.Id);
        // jump is not a registered trigger type, so the start fails with a diagnostic.
        Assert.Contains("未登记触发类型", EventPageHost.Start(runs, Store(QuestFlag), "world.test.yuan", "p3", "jump", new Facts()).Outcome.Diagnostics[0]);
    }

    [Fact]
    public void A_page_that_cannot_be_evaluated_ends_selection_instead_of_being_chosen()
    {
        var set = new EventPageSet { Pages = [
            new EventPage { Id = "quest", Priority = 2, Condition = new Predicate { Op = "pred", Pred = "no.such" } },
            new EventPage { Id = "idle", Priority = 1, Condition = Predicate.True } ] };
        // no.such is not a registered predicate. The top page is therefore invalid, and selection
        // ends with no page even though idle would hold.
        var selection = EventPageSelector.Select(set, new Facts());
        Assert.Equal("invalid", selection.Status);
        Assert.Null(selection.Page);

        set.Pages[0].Condition = new Predicate { Op = "pred", Pred = "flag.is", Args = new() { ["key"] = J("\"k\"") } };
        Assert.Equal("invalid", EventPageSelector.Select(set, new Facts()).Status);   // missing fact
        // Once the fact is present and false, the quest page is skipped normally and idle is
        // chosen.
        Assert.Equal("idle", EventPageSelector.Select(set, new Facts(new() { ["flag.is"] = false })).Page!.Id);
    }
}
