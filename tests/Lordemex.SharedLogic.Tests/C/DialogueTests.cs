/*
 * Drives the dialogue service with the shipped catalogs and with a hand-built definition. Player
 * implements both the condition context and the action context in memory: option conditions read
 * its flags and quest progress, and option actions write to them. The tests then inspect those
 * collections. One test accepts a quest from a shipped NPC and checks that the offer disappears;
 * the other checks that client effects are emitted and unregistered actions are skipped.
 */
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.DialogueProcess;
using Lordemex.SharedLogic.DialogueProcess.Action;
using Lordemex.SharedLogic.DialogueProcess.Data;
using Lordemex.SharedLogic.QuestProcess;
using Lordemex.SharedLogic.QuestProcess.Data;
using Xunit;

namespace Lordemex.SharedLogic.Tests.C;

public class DialogueTests
{
    /// <summary>The game server's condition and action contexts, kept in memory.</summary>
    private sealed class Player(QuestService quests) : IConditionContext, IDialogueActionContext
    {
        /// <summary>
        /// One progress object backs both QuestState views, so conditions see what actions write.
        /// </summary>
        public readonly QuestProgressState Progress = new();
        public readonly HashSet<string> Flags = [];
        public readonly List<DialogueSideEffect> Effects = [];
        private readonly Dictionary<string, int> _counters = [];
        public IQuestState QuestState => Progress;
        /// <summary>
        /// Level, items and attributes are fixed, so only flags and quest progress can change what
        /// a dialogue shows.
        /// </summary>
        public int Level => 10;
        public bool HasItem(string name, int count) => false;
        public bool GetFlag(string key) => Flags.Contains(key);
        public long GetAttr(string name) => 0;
        public QuestService QuestService => quests;
        QuestProgressState IDialogueActionContext.QuestState => Progress;
        public IConditionContext Condition => this;
        /// <summary>
        /// A fixed clock keeps any time-based condition stable across runs.
        /// </summary>
        public long NowUnix => 1_700_000_000;
        public void SetFlag(string key, bool value) { if (value) Flags.Add(key); else Flags.Remove(key); }
        public int GetCounter(string key) => _counters.GetValueOrDefault(key);
        public void IncCounter(string key) => _counters[key] = GetCounter(key) + 1;
        public void Emit(DialogueSideEffect effect) => Effects.Add(effect);
        public void SetReply(string? textKey) { }
        public IReadOnlyList<int> CompletedQuestIds => [];
        public void MarkQuestCompleted(int questId) { }
    }

    [Fact]
    public void Shipped_npc_dialogue_offers_the_quest_and_its_actions_accept_it()
    {
        var service = new DialogueService(DialogueCatalog.Get(), ActionRegistry.CreateDefault());
        var player = new Player(new QuestService(QuestCatalog.Get()));

        // The greeting node is expected to offer accept and bye. An unknown NPC key gives null, as
        // the last assertion shows.
        var view = service.Open("1001_21", player)!;
        Assert.Equal(("greet", "npc.1001_21.name"), (view.NodeId, view.NameKey));
        Assert.Equal(["accept", "bye"], view.Options.Select(o => o.Id));
        Assert.Equal("少侠面有英气，城外近来不太平。", LocalizationService.Instance.Resolve(view.TextKey));

        // The same player object serves as both context arguments. Accepting moves quest 1001 to
        // in progress and sets the met flag.
        var next = service.Choose("1001_21", "greet", "accept", player, player);
        Assert.Equal("accepted", next.Next!.NodeId);
        Assert.Equal(QuestStatus.InProgress, player.Progress.GetStatus(1001));
        Assert.Contains("npc.1001_21.met", player.Flags);

        // Accepted: the offer option is gone, and a forged choice of it closes the box.
        Assert.Equal(["bye"], service.Open("1001_21", player)!.Options.Select(o => o.Id));
        // Choosing the hidden option is expected to close the box rather than throw or apply it
        // again.
        Assert.True(service.Choose("1001_21", "greet", "accept", player, player).Closed);
        Assert.Null(service.Open("no_such_npc", player));
    }

    [Fact]
    public void Client_effect_actions_are_emitted_and_unregistered_actions_are_skipped()
    {
        // The unregistered action comes first, which shows that skipping it does not stop the
        // action after it.
        var def = new DialogueDefinition { NpcKey = "shop", Nodes = [ new DialogueNode { Id = "n", TextKey = "t", Options = [
            new DialogueOption { Id = "buy", TextKey = "b", Actions = [
                new DialogueActionRef { Action = "no_such_action" },
                new DialogueActionRef { Action = "open_shop", Args = new() { ["shop_id"] = 3 } } ] } ] } ] };
        var service = new DialogueService(DialogueCatalog.FromDefs([def]), ActionRegistry.CreateDefault());
        var player = new Player(new QuestService(QuestCatalog.FromDefs([])));
        // Exactly one effect is expected, of kind open_shop, and the choice closes the box.
        Assert.True(service.Choose("shop", "n", "buy", player, player).Closed);
        Assert.Equal("open_shop", Assert.Single(player.Effects).Kind);
    }
}
