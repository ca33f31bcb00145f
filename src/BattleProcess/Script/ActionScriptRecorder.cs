/*
 * Turns the execution events of one battle action into an ActionScript tree. The tree has a root
 * action node, child actions, strikes with per-target hits, reaction nodes (counter, splash,
 * collateral, reflect) and effect lists. Callers declare actions and effect batches with
 * BeginAction and BeginBatch, open strikes with BeginStrike, feed events through Record, and
 * finish with Complete, which checks the recorded hp values against the room's units. Several
 * keyed maps are shared across these calls: one resolves stream-scoped action and batch ids to
 * nodes, one tracks the current strike of each node, and others reroute later hp or death events
 * to reaction nodes. The CollectRoundEffects flag switches Record into a mode that files
 * everything under the script's RoundEffects.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Stream;
using System.Globalization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>Builds the action script of one action from v4 execution events.</summary>
public sealed class ActionScriptRecorder
{
    /// <summary>
    /// When true, Node always resolves to the root, Effects returns RoundEffects, and most hit
    /// bookkeeping is skipped. RecordRoundEvents turns it on for the duration of its loop.
    /// </summary>
    public bool CollectRoundEffects { get; set; }
    /// <summary>
    /// _actions maps a (stream id, declared action id) pair to the node built for it, so later
    /// event contexts can find that node.
    /// </summary>
    private readonly BattleRoom _room; private readonly ActionScript _script; private readonly Dictionary<(string, int), ActionNode> _actions = new();
    /// <summary>
    /// For each (stream id, batch id): the node the batch's effects attach to, the strike that was
    /// current when the batch began, its stage, and its source id. The last value is a journal
    /// batch id: the node id for subscription batches, inherited from the parent batch for nested
    /// non-splash batches, and 0 otherwise.
    /// </summary>
    private readonly Dictionary<(string, int), (ActionNode Node, StrikeNode? Cause, string Stage, string SourceId, int BatchId)> _batches = new();
    /// <summary>
    /// _strikes holds the latest strike of each node id, and that entry is treated as the node's
    /// current strike. _reflects keeps one reflect reaction per (node, strike index, reflected
    /// actor, source) so that repeated reflect damage lands in the same node.
    /// </summary>
    private readonly Dictionary<int, StrikeNode> _strikes = new(); private readonly Dictionary<(int NodeId, int StrikeIndex, int Target, string SourceId), ActionNode> _reflects = new();
    /// <summary>
    /// Every hp value reported by hp_changed, in order. Complete compares only the last entry per
    /// unit with the unit's live hp.
    /// </summary>
    private readonly List<(int Unit, int Hp)> _hpResults = [];
    private bool _rootDeclared;
    /// <summary>
    /// Node ids are handed out sequentially from 1, and the root takes 1 in the constructor.
    /// </summary>
    private int _nextNode = 1;
    /// <summary>
    /// While set, any event context whose ActionId equals _queuedActionId resolves to this node. A
    /// null queued id matches contexts that carry no action id.
    /// </summary>
    private ActionNode? _queuedNode;
    private int? _queuedActionId;
    /// <summary>
    /// Keyed by (node the event context resolves to, unit). It names the reaction node that should
    /// receive that unit's next hp_changed, and the entry is removed once used.
    /// </summary>
    private readonly Dictionary<(int NodeId, int Unit), ActionNode> _hpOwners = new();
    /// <summary>
    /// Works like _hpOwners but for the next death event. Entries are added only when the unit's hp
    /// was already 0 at damage time.
    /// </summary>
    private readonly Dictionary<(int NodeId, int Unit), ActionNode> _deathOwners = new();
    /// <summary>
    /// Hits marked as knockouts, kept so that a later unit_removed with the matching node and unit
    /// can stamp a removal reason on them.
    /// </summary>
    private readonly Dictionary<(int NodeId, int Unit), HitNode> _knockoutHits = new();
    /// <summary>
    /// Node ids whose effects go to the node's Post list instead of onto hits. The ids come from
    /// BeginPost and from action_end_status_decay batches.
    /// </summary>
    private readonly HashSet<int> _postNodes = new();
    /// <summary>
    /// Source id of the OnPreDamage batch in which a heal was tried on a target.
    /// RecordDamageDetails uses it to relabel the outcome as an absorb.
    /// </summary>
    private readonly Dictionary<(int NodeId, int Unit), string> _absorbedTargets = new();
    /// <summary>
    /// Heals that were skipped as caster self-heals. The matching hp_changed consumes the entry and
    /// attaches its hp fact to the strike's single hit.
    /// </summary>
    private readonly HashSet<(int NodeId, int Unit)> _suppressedSelfHeals = new();

    /// <summary>
    /// Creates the root with id 1 from the projected command and kind. A later BeginAction may
    /// overwrite the root's command and kind.
    /// </summary>
    public ActionScriptRecorder(BattleRoom room, long seq, int actor, string command, string kind)
    {
        _room = room;
        _script = new ActionScript { BattleId = room.RoomId, ActionSeq = seq, Root = new ActionNode { Id = _nextNode++, Actor = actor, RuleSkillId = command, Kind = kind } };
    }

    public bool HasDeclaredRoot => _rootDeclared;
    /// <summary>
    /// True once a parentless declaration has been seen or the root has at least one child action.
    /// </summary>
    public bool HasRecordedAction => _rootDeclared || _script.Root.Children.Count > 0;

    /// <summary>
    /// Turns the root into an idle action with an empty command and no presentation, while keeping
    /// its actor, strikes and children.
    /// </summary>
    public void MarkIdle()
    {
        _script.Root.Kind = "idle";
        _script.Root.RuleSkillId = "";
        _script.Root.PresentationId = null;
    }

    /// <summary>
    /// The first parentless declaration normally becomes the root. If the root was projected as
    /// summon, catch, recall or escape with a non-empty command that differs from the declared one,
    /// the root keeps its identity and the declaration is added below it as a followup. For
    /// example, a root projected as a summon whose declaration names another command gets a child
    /// node; a declaration with the same command is adopted by the root.
    /// </summary>
    public void BeginAction(string stream, BattleActionDeclaration declaration)
    {
        if (!_rootDeclared && declaration.Parent == null)
        {
            var hasProjectedCommand = !string.IsNullOrEmpty(_script.Root.RuleSkillId);
            var hasLifecycleCommand = hasProjectedCommand && _script.Root.Kind is "summon" or "catch" or "recall" or "escape";
            if (hasLifecycleCommand && declaration.CommandId != _script.Root.RuleSkillId)
            {
                _rootDeclared = true;
            }
            else
            {
                _rootDeclared = true;
                // The root adopts the declared command. An item root stays an item, and any other
                // root is reclassified from the command.
                _script.Root.RuleSkillId = declaration.CommandId;
                _script.Root.Kind = _script.Root.Kind == "item" ? "item" : CommandKind(declaration.CommandId);
                // Registers the root under this declaration so that events scoped to it resolve to
                // the root. Add throws if the same (stream, id) is declared twice.
                _actions.Add((stream, declaration.Id), _script.Root);
                return;
            }
        }
        // The cause reference takes precedence over the parent reference. When both are null, the
        // origin is the root with no strike.
        var origin = Origin(declaration.Cause ?? declaration.Parent);
        // Counter commands are recognized either from the listed ids or from the two name
        // suffixes.
        var reactionCommand = declaration.CommandId is "反击攻击" or "高级反击攻击" or "主人反击攻击" or "极度疯狂反击" or "魔王回首反击"
            || declaration.CommandId.EndsWith("反击", StringComparison.Ordinal)
            || declaration.CommandId.EndsWith("反击攻击", StringComparison.Ordinal);
        // A counter needs a current strike on the origin. Any declaration from an
        // OnMasterPhysicalHit batch qualifies, as does a counter-named command from an
        // OnPostDamage or OnDamageApply batch. Anything else becomes a followup.
        var isCounterAttack = origin.Cause != null
            && (origin.Stage == "OnMasterPhysicalHit"
                || (origin.Stage is "OnPostDamage" or "OnDamageApply") && reactionCommand);
        // The actor id arrives as text and is parsed with int.Parse, which throws on a non-numeric
        // id. The cause records the origin node and, for strike-caused actions, that strike's
        // index.
        var node = new ActionNode
        {
            Id = _nextNode++, Actor = int.Parse(declaration.ActorId), RuleSkillId = declaration.CommandId,
            Kind = isCounterAttack ? "reaction" : CommandKind(declaration.CommandId),
            ReactionType = isCounterAttack ? "counter" : null,
            Cause = new ActionCause { NodeId = origin.Node.Id, StrikeIndex = origin.Cause?.Index, Kind = isCounterAttack ? "counter" : "followup" },
        };
        // Counters hang under the strike that provoked them; followups become children of the
        // origin node.
        if (isCounterAttack) origin.Cause!.Reactions.Add(node);
        else origin.Node.Children.Add(node);
        _actions.Add((stream, declaration.Id), node);
    }

    public void BeginBatch(string stream, BattleEffectBatchDeclaration batch)
    {
        // A batch tied to an action attaches to that action's node, otherwise to the root. The
        // rerouting steps below can still replace that choice.
        var node = batch.ActionId is { } ? Node(new BattleEventContext { StreamId = stream, ActionId = batch.ActionId }) : _script.Root;
        // A spell's post effects are themselves an effect batch on the same action. Keep
        // the splash strike branch instead of attaching its post/status-decay phase as a
        // normal action child, which would drop the strike and every per-target effect.
        if (batch.Parent?.EffectBatchId is { } parentBatch
            && batch.ActionId == batch.Parent.ActionId
            && _batches.TryGetValue((batch.Parent.StreamId, parentBatch), out var parent)
            && parent.Node.ReactionType == "splash")
            node = parent.Node;
        // A splash batch moves to the splash reaction under the node's current strike, creating
        // that reaction on first use. The indexer requires the node to already have a strike.
        if (batch.Stage == "splash") node = Splash(node, _strikes[node.Id]);
        // For a splash batch this is the splash node's own simultaneous strike, not the host
        // strike.
        _strikes.TryGetValue(node.Id, out var cause);
        var stage = batch.Stage;
        var sourceId = "";
        var journalBatchId = 0;
        // Subscription batches carry their own source id, and the node id serves as their journal
        // id. The reflect handling in Record compares that id with a reaction node's id.
        if (batch.SourceKind == "subscription")
        {
            sourceId = batch.SourceId;
            journalBatchId = node.Id;
        }
        else if (batch.Stage != "splash" && batch.Parent?.EffectBatchId is { } splashBatch)
        {
            var parentEntry = _batches[(batch.Parent.StreamId, splashBatch)];
            stage = parentEntry.Stage;
            sourceId = parentEntry.SourceId;
            journalBatchId = parentEntry.BatchId;
        }
        _batches.Add((stream, batch.Id), (node, cause, stage, sourceId, journalBatchId));
        // Status decay at the end of the action files later effects on this node into Post.
        if (batch.Stage == "action_end_status_decay") _postNodes.Add(node.Id);
    }

    /// <summary>
    /// Resolves a reference to where new nodes should attach. A registered batch returns its stored
    /// entry unchanged. Otherwise the reference resolves to the referenced action or the root,
    /// together with that node's current strike and empty stage and source.
    /// </summary>
    private (ActionNode Node, StrikeNode? Cause, string Stage, string SourceId, int BatchId) Origin(BattleResultReference? reference)
    {
        if (reference == null) return (_script.Root, null, "", "", 0);
        if (reference.EffectBatchId is int batchId && _batches.TryGetValue((reference.StreamId, batchId), out var batch)) return batch;
        var node = reference.ActionId is int actionId
            && _actions.TryGetValue((reference.StreamId, actionId), out var action)
            ? action : _script.Root;
        _strikes.TryGetValue(node.Id, out var cause);
        return (node, cause, "", "", 0);
    }

    /// <summary>
    /// Reaction and item nodes keep their kind when the command changes; every other node is
    /// reclassified from the new command.
    /// </summary>
    public void SetCommand(BattleEventContext context, string command)
    {
        var node = Node(context);
        node.RuleSkillId = command;
        if (node.Kind is not ("reaction" or "item")) node.Kind = CommandKind(command);
    }

    /// <summary>
    /// Targets are recorded on the root only, without duplicates.
    /// </summary>
    public void RecordTarget(int target) { if (!_script.Root.Targets.Contains(target)) _script.Root.Targets.Add(target); }
    /// <summary>
    /// Forces the root into a catch with the fixed capture command and appends the capture result
    /// to its Post list.
    /// </summary>
    public void RecordCapture(int target, bool success, int? probability = null, string? reason = null)
    {
        _script.Root.Kind = "catch"; _script.Root.RuleSkillId = "捕捉"; RecordTarget(target);
        _script.Root.Post.Add(new EffectNode { Kind = "capture", Unit = target, Capture = new CaptureResult(success, probability, reason) });
    }
    /// <summary>
    /// Forces the root into an escape and appends the escape result to Post. The actor is not added
    /// to the targets.
    /// </summary>
    public void RecordEscape(int actor, bool success, int? companion = null)
    {
        _script.Root.Kind = "escape"; _script.Root.RuleSkillId = "逃跑";
        _script.Root.Post.Add(new EffectNode { Kind = "escape", Unit = actor, Escape = new EscapeResult(success, companion) });
    }

    public bool HasStrike(BattleEventContext context) => Node(context).Strikes.Count > 0;
    public void SetPresentation(BattleEventContext context, string presentationId)
    {
        if (!string.IsNullOrWhiteSpace(presentationId)) Node(context).PresentationId = presentationId;
    }
    /// <summary>
    /// Applies only to the node's current strike, and does nothing for blank ids or nodes without a
    /// strike.
    /// </summary>
    public void SetStrikePresentation(BattleEventContext context, string presentationId)
    {
        if (string.IsNullOrWhiteSpace(presentationId)) return;
        var node = Node(context);
        if (_strikes.TryGetValue(node.Id, out var strike)) strike.PresentationId = presentationId;
    }

    /// <summary>
    /// Each call appends a strike, and that strike becomes the node's current one. Series defaults
    /// to true for every strike after the first, so a third strike gets index 2 and series true.
    /// Each hit starts with the target's hp at this moment.
    /// </summary>
    public void BeginStrike(BattleEventContext context, string mode, IReadOnlyList<BattleUnit> targets, bool? series = null, string? presentationId = null)
    {
        var node = Node(context);
        var strike = new StrikeNode
        {
            Index = node.Strikes.Count,
            Series = series ?? node.Strikes.Count > 0,
            Mode = mode,
            PresentationId = string.IsNullOrWhiteSpace(presentationId) ? null : presentationId,
        };
        node.Strikes.Add(strike);
        _strikes[node.Id] = strike;
        foreach (var target in targets)
        {
            if (!node.Targets.Contains(target.Number)) node.Targets.Add(target.Number);
            strike.Hits.Add(new HitNode { Target = target.Number, HpAfter = target.Hp });
        }
    }
    /// <summary>
    /// Ensures a hit for the target on the current strike, creating the strike and hit if needed.
    /// </summary>
    public void RecordStrikeTarget(BattleEventContext context, int target) => Hit(Node(context), target);
    public void RecordOutcome(BattleEventContext context, int target, string outcome) => Hit(Node(context), target).Outcome = outcome;
    /// <summary>
    /// Revive and death-prevented facts are routed by Effects: onto the target's hit, into Post, or
    /// into Pre when the node has no strike yet.
    /// </summary>
    public void RecordRevive(BattleEventContext context, int target, int before, int after) => Effects(Node(context), target).Add(new EffectNode { Kind = "revive", Unit = target, Before = before, After = after });
    public void RecordDeathPrevented(BattleEventContext context, int target, string sourceId, int restoredHp) => Effects(Node(context), target).Add(new EffectNode { Kind = "death_prevented", Unit = target, SourceId = sourceId, After = restoredHp });
    /// <summary>
    /// Overlays are ignored in round mode. They are de-duplicated per hit by anchor unit and by the
    /// skill id written in invariant culture.
    /// </summary>
    public void RecordHitOverlay(BattleEventContext context, int hitTarget, int anchorUnit, int skillId)
    {
        if (CollectRoundEffects) return;
        var node = Node(context);
        var sourceId = skillId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        var hit = Hit(node, hitTarget);
        if (!hit.Effects.Any(e => e.Kind == "hit_overlay" && e.Unit == anchorUnit && e.SourceId == sourceId))
            hit.Effects.Add(new EffectNode { Kind = "hit_overlay", Unit = anchorUnit, SourceId = sourceId });
    }

    /// <summary>
    /// Each host strike gets at most one splash reaction, which is reused on later calls. A new one
    /// copies the parent's actor and command and gets a single simultaneous strike that becomes its
    /// current strike.
    /// </summary>
    private ActionNode Splash(ActionNode parent, StrikeNode cause)
    {
        var existing = cause.Reactions.SingleOrDefault(reaction => reaction.ReactionType == "splash");
        if (existing != null) return existing;
        var node = new ActionNode
        {
            Id = _nextNode++, Actor = parent.Actor, Kind = "reaction", RuleSkillId = parent.RuleSkillId,
            ReactionType = "splash", Cause = new ActionCause { NodeId = parent.Id, StrikeIndex = cause.Index, Kind = "splash" },
        };
        var strike = new StrikeNode { Index = 0, Mode = "simultaneous" }; node.Strikes.Add(strike); _strikes.Add(node.Id, strike);
        cause.Reactions.Add(node); return node;
    }

    /// <summary>Collateral = strike precipitated as a reaction under the host strike; same machinery as splash.</summary>
    private ActionNode Collateral(ActionNode parent, StrikeNode cause)
    {
        // Reuses the strike's existing collateral reaction, so all collateral damage under one
        // host strike shares a node.
        var existing = cause.Reactions.SingleOrDefault(reaction => reaction.ReactionType == "collateral");
        if (existing != null) return existing;
        var node = new ActionNode
        {
            Id = _nextNode++, Actor = parent.Actor, Kind = "reaction", RuleSkillId = parent.RuleSkillId,
            ReactionType = "collateral", Cause = new ActionCause { NodeId = parent.Id, StrikeIndex = cause.Index, Kind = "collateral" },
        };
        var strike = new StrikeNode { Index = 0, Mode = "simultaneous" }; node.Strikes.Add(strike); _strikes.Add(node.Id, strike);
        cause.Reactions.Add(node); return node;
    }

    /// <summary>
    /// Resolution order: round mode returns the root; a splash batch returns its splash node; a
    /// queued followup matching the action id comes next; then the declared action; otherwise the
    /// root.
    /// </summary>
    private ActionNode Node(BattleEventContext context)
    {
        if (CollectRoundEffects) return _script.Root;
        if (context?.EffectBatchId is int batchId && _batches.TryGetValue((context.StreamId, batchId), out var batch) && batch.Node.ReactionType == "splash") return batch.Node;
        if (_queuedNode != null && context?.ActionId == _queuedActionId) return _queuedNode;
        return context?.ActionId is int actionId && _actions.TryGetValue((context.StreamId, actionId), out var action) ? action : _script.Root;
    }

    /// <summary>
    /// Creates a followup child under the cause's origin and routes events for the context's action
    /// id to it until EndQueuedFollowup. Only one followup can be queued, and a second call
    /// replaces the first.
    /// </summary>
    public void BeginQueuedFollowup(BattleEventContext context, int actor, string command, BattleResultReference cause)
    {
        var parent = Origin(cause);
        _queuedActionId = context?.ActionId;
        _queuedNode = new ActionNode { Id = _nextNode++, Actor = actor, Kind = "skill", RuleSkillId = command, Cause = new ActionCause { NodeId = parent.Node.Id, StrikeIndex = parent.Cause?.Index, Kind = "followup" } };
        parent.Node.Children.Add(_queuedNode);
    }

    public void EndQueuedFollowup() { _queuedNode = null; _queuedActionId = null; }
    /// <summary>
    /// From here on, effects recorded against the node go into its Post list.
    /// </summary>
    public void BeginPost(BattleEventContext context) => _postNodes.Add(Node(context).Id);
    public void RecordProtection(BattleEventContext context, int target, int protector)
    {
        // Replaces any earlier redirect on the hit, so the last protector wins.
        Hit(Node(context), target).Redirect = new HitRedirect { To = protector, Kind = "protect" };
    }
    /// <summary>
    /// Only remembered inside an OnPreDamage batch, and the batch must already be registered. The
    /// entry is overwritten, not accumulated, for the same node and target.
    /// </summary>
    public void RecordAbsorptionAttempt(BattleEventContext context, int target)
    {
        if (context?.EffectBatchId is not int batchId) return;
        var batch = _batches[(context.StreamId, batchId)];
        if (batch.Stage == "OnPreDamage")
            _absorbedTargets[(Node(context).Id, target)] = batch.SourceId;
    }
    public void RecordDamageDetails(BattleEventContext context, int target, bool crit, long shield, string outcome)
    {
        // Skipped in round mode because no hits are kept there.
        if (CollectRoundEffects) return;
        var node = Node(context);
        var hit = Hit(node, target);
        // Shield absorption adds up across calls, while the crit flag is overwritten.
        hit.Crit = crit; hit.ShieldAbsorbed += shield;
        // A magic evade or absorb on a target that had an absorption attempt becomes an absorb
        // credited to that batch's source. Every other outcome is stored as given.
        if (outcome is "magic_evade" or "absorb" && _absorbedTargets.TryGetValue((node.Id, target), out var source))
        {
            hit.Outcome = "absorb"; hit.AbsorbSource = source;
        }
        else hit.Outcome = outcome;
    }

    /// <summary>
    /// Returns the current strike's hit for the unit. A simultaneous strike is created first if the
    /// node has none, and a new hit starts from the unit's current hp. The unit is also added to
    /// the node's targets.
    /// </summary>
    private HitNode Hit(ActionNode node, int unit)
    {
        if (!_strikes.TryGetValue(node.Id, out var strike))
        {
            strike = new StrikeNode { Index = node.Strikes.Count, Series = node.Strikes.Count > 0, Mode = "simultaneous" };
            node.Strikes.Add(strike); _strikes[node.Id] = strike;
        }
        var hit = strike.Hits.FirstOrDefault(value => value.Target == unit);
        if (hit == null) { hit = new HitNode { Target = unit, HpAfter = Unit(unit).Hp }; strike.Hits.Add(hit); }
        if (!node.Targets.Contains(unit)) node.Targets.Add(unit); return hit;
    }

    /// <summary>
    /// Routing order: round mode goes to RoundEffects; post nodes go to Post; a node with a strike
    /// goes to the unit's hit there, or to Post if the unit was not hit; a node without a strike
    /// goes to Pre.
    /// </summary>
    private List<EffectNode> Effects(ActionNode node, int unit)
    {
        if (CollectRoundEffects) return _script.RoundEffects;
        if (_postNodes.Contains(node.Id)) return node.Post;
        if (_strikes.TryGetValue(node.Id, out var strike))
        {
            var hit = strike.Hits.FirstOrDefault(value => value.Target == unit);
            return hit?.Effects ?? node.Post;
        }
        return node.Pre;
    }

    /// <summary>
    /// Single throws when the unit number is absent from the action bar or appears more than once.
    /// </summary>
    private BattleUnit Unit(int number) => _room.ActionBarOrder.Single(unit => unit.Number == number);

    /// <summary>施法者自身的回响：目标是施法者本人、不在本段命中列表里，且本段命中了与施法者不同阵营的单位。</summary>
    private bool IsCasterSelfHealOnEnemyStrike(ActionNode node, int target)
    {
        // Any of these cases rules out the self-heal pattern: round mode, reaction nodes, a target
        // other than the actor, no current strike, or the actor already among the hits.
        if (CollectRoundEffects || node.Kind == "reaction" || target != node.Actor) return false;
        if (!_strikes.TryGetValue(node.Id, out var strike)) return false;
        if (strike.Hits.Any(hit => hit.Target == target)) return false;
        var caster = _room.ActionBarOrder.FirstOrDefault(u => u.Number == target);
        if (caster == null) return false;
        return strike.Hits.Any(hit =>
            _room.ActionBarOrder.FirstOrDefault(u => u.Number == hit.Target)?.Side != caster.Side);
    }

    /// <summary>
    /// Events read back from JSON carry JsonElement values; they are turned into the plain values
    /// (long, double, string, bool, lists, dictionaries) that live events carry.
    /// </summary>
    private static object Plain(object value) => value is not System.Text.Json.JsonElement e ? value : e.ValueKind switch
    {
        System.Text.Json.JsonValueKind.Number => e.TryGetInt64(out var l) ? l : e.GetDouble(),
        System.Text.Json.JsonValueKind.String => e.GetString()!,
        System.Text.Json.JsonValueKind.True => true,
        System.Text.Json.JsonValueKind.False => false,
        System.Text.Json.JsonValueKind.Array => e.EnumerateArray().Select(item => Plain(item)).ToList(),
        System.Text.Json.JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value)),
        _ => null!,
    };

    /// <summary>
    /// Field values are first normalized by Plain. GetInt goes through text, so numeric fields are
    /// parsed from their string form, and any missing key throws. The event's node is resolved
    /// once; a case may retarget it, and a fact built by a case is filed through Effects at the end
    /// unless the case returns early.
    /// </summary>
    public void Record(BattleEvent ev)
    {
        var f = ev.Fields.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
        long GetLong(string key) => Convert.ToInt64(f[key]);
        string GetText(string key) => Convert.ToString(f[key])!;
        int GetInt(string key) => int.Parse(GetText(key));
        var node = Node(ev.Context); EffectNode? fact = null;
        switch (ev.Type)
        {
            // The aggregate variant takes the reflected actor from the first hit of the current
            // strike, while a plain damage event names it in its from field.
            case "damage": case "damage_reflect_aggregate":
                var target = GetInt("to");
                if (!CollectRoundEffects && GetText("kind") == "reflect")
                {
                    var reflectSource = "";
                    var reflectBatchId = 0;
                    if (ev.Context?.EffectBatchId is int reflectBatch)
                    {
                        var batch = _batches[(ev.Context.StreamId, reflectBatch)];
                        reflectSource = batch.SourceId;
                        reflectBatchId = batch.BatchId;
                    }
                    // A reflect reaction is built under the current strike unless the node is
                    // itself a reaction whose subscription batch created it. Keying by node,
                    // strike index, actor and source lets several reflect hits share one reaction.
                    if (node.Kind != "reaction" || reflectBatchId == node.Id)
                    {
                        var strike = _strikes[node.Id];
                        var actor = ev.Type == "damage" ? GetInt("from") : strike.Hits[0].Target;
                        // The skill id drops the source's literal prefix, so a source of
                        // v4skill:123 gives 123. Other sources are used whole.
                        var skillId = reflectSource.StartsWith("v4skill:", StringComparison.Ordinal) ? reflectSource["v4skill:".Length..] : reflectSource;
                        var key = (node.Id, strike.Index, actor, reflectSource);
                        if (!_reflects.TryGetValue(key, out var reflect))
                        {
                            reflect = new ActionNode
                            {
                                Id = _nextNode++, Actor = actor, Kind = "reaction", RuleSkillId = skillId,
                                ReactionType = strike.Hits.Any(hit => hit.DamageKind == "magic") ? "reflect_magic" : "reflect_physical",
                                Cause = new ActionCause { NodeId = node.Id, StrikeIndex = strike.Index, Kind = "reflect" },
                            };
                            strike.Reactions.Add(reflect); _reflects.Add(key, reflect);
                        }
                        node = reflect;
                        // The hp_changed and death events that follow still resolve to the
                        // original node. These entries redirect them to the reflect reaction, and
                        // the death entry is set only when the unit is already at 0 hp.
                        _hpOwners[(Node(ev.Context).Id, target)] = reflect;
                        if (Unit(target).Hp == 0) _deathOwners[(Node(ev.Context).Id, target)] = reflect;
                    }
                }
                else
                {
                    // Damage from a sourced effect batch to a unit outside the current strike goes into
                    // one collateral reaction below that strike; its hp and death results belong to it.
                    if (!CollectRoundEffects && node.ReactionType != "collateral" && _strikes.TryGetValue(node.Id, out var existingCollateralStrike)
                        && existingCollateralStrike.Hits.Count > 0
                        && ev.Context?.EffectBatchId is int collateralBatchId
                        && _batches.TryGetValue((ev.Context.StreamId, collateralBatchId), out var collateralBatch)
                        && !string.IsNullOrEmpty(collateralBatch.SourceId)
                        && !existingCollateralStrike.Hits.Any(h => h.Target == target || (h.Redirect is { Kind: "protect" } && h.Redirect.To == target)))
                    {
                        // The key uses the node the context resolves to, which is what the later
                        // hp_changed and death lookups use.
                        var parentNode = Node(ev.Context);
                        node = Collateral(node, existingCollateralStrike);
                        _hpOwners[(parentNode.Id, target)] = node;
                        if (Unit(target).Hp == 0) _deathOwners[(parentNode.Id, target)] = node;
                    }
                }
                if (!CollectRoundEffects)
                {
                // Damage lowers the hit's Amount, so two hits of 30 and 20 leave -50. Reflect
                // damage is labelled true damage, and HpAfter takes the unit's live hp.
                Hit(node, target).Amount -= GetLong("amount");
                var h = Hit(node, target);
                h.DamageKind = GetText("kind") == "reflect" ? "true" : GetText("kind")!;
                h.HpAfter = Unit(target).Hp;
                }
                // The fact is built in round mode as well, with a negative amount.
                fact = new EffectNode { Kind = "damage", Unit = target, Amount = -GetLong("amount") }; break;
            case "heal":
                var healTo = GetInt("to");
                // A caster self-heal during a strike on enemies is kept off the hit list. Only the
                // key is remembered so that the matching hp_changed is handled below.
                if (IsCasterSelfHealOnEnemyStrike(node, healTo))
                {
                    _suppressedSelfHeals.Add((node.Id, healTo));
                    break;
                }
                if (!CollectRoundEffects)
                {
                    // Heals add to Amount and mark the hit as a heal. Inside an OnPreDamage batch
                    // they also count as an absorption attempt.
                    RecordAbsorptionAttempt(ev.Context, healTo);
                    var healHit = Hit(node, healTo);
                    healHit.Amount += GetLong("amount");
                    healHit.DamageKind = "heal";
                }
                fact = new EffectNode { Kind = "heal", Unit = healTo, Amount = GetLong("amount") }; break;
            case "hp_changed":
                var unit = GetInt("unit_id");
                // A pending owner from reflect or collateral damage takes this hp change, and the
                // entry is consumed.
                if (_hpOwners.Remove((node.Id, unit), out var owner)) node = owner;
                var suppressedSelfHeal = _suppressedSelfHeals.Remove((node.Id, unit));
                var hpFact = new EffectNode { Kind = "hp", Unit = unit, Before = GetLong("old_hp"), After = GetLong("new_hp") };
                if (!CollectRoundEffects && _strikes.TryGetValue(node.Id, out var hpStrike))
                {
                    var hit = hpStrike.Hits.FirstOrDefault(value => value.Target == unit);
                    // When the unit has a hit on the current strike, its HpAfter is updated and
                    // the hp fact still goes through Effects.
                    if (hit != null) hit.HpAfter = (int)GetLong("new_hp");
                    else if ((suppressedSelfHeal || GetLong("new_hp") >= GetLong("old_hp") && IsCasterSelfHealOnEnemyStrike(node, unit)) && hpStrike.Hits.Count == 1)
                    {
                        _hpResults.Add((unit, (int)GetLong("new_hp")));
                        hpStrike.Hits[0].Effects.Add(hpFact);
                        break;
                    }
                }
                // Every other hp change is filed through Effects, and all of them feed Complete's
                // check.
                _hpResults.Add((unit, (int)GetLong("new_hp")));
                fact = hpFact; break;
            // Each resource change becomes a generic resource fact under a fixed resource id. Only
            // resource_changed takes its id from the event.
            case "mp_changed": fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = "mp", Before = GetLong("old_mp"), After = GetLong("new_mp") }; break;
            case "rage_changed": fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = "rage", Before = GetLong("old_rage"), After = GetLong("new_rage") }; break;
            case "max_hp_changed": fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = "max_hp", Before = GetLong("old_max_hp"), After = GetLong("new_max_hp") }; break;
            case "will_changed": fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = "战意", Before = GetLong("old_will"), After = GetLong("new_will") }; break;
            case "resource_changed": fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = GetText("resource"), Before = GetLong("old_value"), After = GetLong("new_value") }; break;
            case "combo_changed":
                // Combo facts record only the new count. In live mode with a hit-bearing strike
                // and no post phase, the fact goes onto the first hit, and the return skips
                // Effects.
                fact = new EffectNode { Kind = "resource", Unit = GetInt("unit_id"), ResourceId = "九黎连击", After = GetLong("combo") };
                if (!CollectRoundEffects && !_postNodes.Contains(node.Id) && _strikes.TryGetValue(node.Id, out var comboLiveStrike) && comboLiveStrike.Hits.Count > 0)
                {
                    comboLiveStrike.Hits[0].Effects.Add(fact);
                    return;
                }
                break;
            case "status_added": case "status_removed": case "status_decay": case "status_layer_changed":
                // The event type maps to add, remove, decay or layer.
                var target2 = GetInt("target_id"); var operation = ev.Type == "status_added" ? "add" : ev.Type == "status_removed" ? "remove" : ev.Type == "status_decay" ? "decay" : "layer";
                // Missing duration gives 0 rounds. Missing new_layer gives 1 stack for an add and
                // 0 for the other operations.
                var rounds = f.ContainsKey("duration") ? (int)GetLong("duration") : 0; var stacks = f.ContainsKey("new_layer") ? (int)GetLong("new_layer") : ev.Type == "status_added" ? 1 : 0; var status = GetText("status_id");
                // A protect action that adds a status to another unit records that unit as a
                // target.
                if (ev.Type == "status_added" && !CollectRoundEffects && node.Kind == "protect" && target2 != node.Actor && !node.Targets.Contains(target2))
                    node.Targets.Add(target2);
                // A reason is read only when the one listed status id is removed. The status fact
                // goes both onto the hit's Statuses list below and through Effects at the end.
                fact = new EffectNode { Kind = "status", Unit = target2, StatusId = status, Op = operation, Rounds = rounds, Stacks = stacks, Reason = ev.Type == "status_removed" && status == "浮空" ? GetText("reason") : null };
                if (!CollectRoundEffects && !_postNodes.Contains(node.Id) && _strikes.TryGetValue(node.Id, out var statusStrike) && statusStrike.Hits.FirstOrDefault(value => value.Target == target2) is { } statusHit)
                    statusHit.Statuses.Add(new StatusResult { Op = operation, StatusId = status, Stacks = stacks, Rounds = rounds });
                break;
            case "death":
                var deadUnit = GetInt("unit_id");
                var deathKey = (node.Id, deadUnit);
                // A pending owner from reflect or collateral damage takes the death, and the entry
                // is consumed.
                if (_deathOwners.Remove(deathKey, out var deathNode)) node = deathNode;
                if (CollectRoundEffects)
                {
                    var param = GetLong("death_param");
                    // In round mode the parameter must be 1 or 2, and any other value throws.
                    var type = param switch { 1 => "knockout", 2 => "die", _ => throw new InvalidOperationException($"[ActionScript.DEATH] unit={deadUnit} unknown death_param={param}") };
                    fact = new EffectNode { Kind = "death", Unit = deadUnit, Op = type };
                }
                else
                {
                    var deathHit = Hit(node, deadUnit);
                    // In live mode a parameter of 1 is a knockout, and anything else, including a
                    // missing parameter, is a plain death.
                    deathHit.Death = f.TryGetValue("death_param", out var parameter) && Convert.ToInt32(parameter) == 1 ? "knockout" : "die";
                    if (deathHit.Death == "knockout") _knockoutHits[deathKey] = deathHit;
                    fact = new EffectNode { Kind = "death", Unit = deadUnit };
                }
                break;
            case "escape_run" or "escape_fail":
                // Escape facts are written directly and never through Effects. Live events count
                // only on an escape node and go to its Post list.
                if (CollectRoundEffects)
                {
                    var roundEscape = new EscapeResult(ev.Type == "escape_run", f.ContainsKey("pet") ? GetInt("pet") : null);
                    _script.RoundEffects.Add(new EffectNode { Kind = "escape", Unit = GetInt("at"), Escape = roundEscape });
                    break;
                }
                if (node.Kind != "escape") break;
                var escaping = ev.Type == "escape_run";
                var result = new EscapeResult(escaping, f.ContainsKey("pet") ? GetInt("pet") : null);
                node.Post.Add(new EffectNode { Kind = "escape", Unit = GetInt("at"), Escape = result });
                BattleLog.Info($"[ActionScript.ESCAPE] unit={node.Actor} success={result.Success} companion={result.Companion}"); break;
            case "capture_result":
                // Live events only, and only on catch or capture nodes, which are normalized to
                // catch. A missing or null probability stays null.
                if (CollectRoundEffects || node.Kind is not ("catch" or "capture")) break;
                node.Kind = "catch"; if (string.IsNullOrEmpty(node.RuleSkillId)) node.RuleSkillId = "捕捉";
                var target3 = GetInt("at"); if (!node.Targets.Contains(target3)) node.Targets.Add(target3);
                int? configured = f.TryGetValue("probability", out var probabilityValue) && probabilityValue != null ? Convert.ToInt32(probabilityValue) : null;
                var reason = f.TryGetValue("reason", out var reasonValue) ? Convert.ToString(reasonValue) : null;
                var capture = new CaptureResult(Convert.ToBoolean(f["success"]), configured, reason);
                node.Post.Add(new EffectNode { Kind = "capture", Unit = target3, Capture = capture });
                BattleLog.Info($"[ActionScript.CAPTURE] unit={node.Actor} target={target3} success={capture.Success} prob={capture.Probability}"); break;
            case "summon_enter":
                if (CollectRoundEffects)
                {
                    // In round mode the owner is the unit's own owner number, or the unit itself
                    // when that number is not positive. An appear entry style is kept as appear.
                    var roundEntity = Unit(GetInt("at")); var roundOwner = roundEntity.OwnerUnitNumber > 0 ? roundEntity.OwnerUnitNumber : roundEntity.Number;
                    var roundTemplate = roundEntity.ModelKey ?? (roundEntity as BattleSummon)?.SummonTemplate;
                    var roundKind = f.TryGetValue("entry_style", out var roundEntry) && roundEntry?.ToString() == "appear" ? "appear" : "summon";
                    _script.RoundEffects.Add(new EffectNode { Kind = "summon", Unit = roundEntity.Number, Summon = new SummonResult(roundOwner, roundEntity.FormationSlot, roundTemplate, roundKind) });
                    break;
                }
                if (node.Kind is not ("summon" or "skill")) break;
                // In live mode the owner falls back to the acting unit, and an appear entry style
                // is recorded as a skill summon.
                var entity = Unit(GetInt("at")); var summonOwner = entity.OwnerUnitNumber > 0 ? entity.OwnerUnitNumber : node.Actor;
                var template = entity.ModelKey ?? (entity as BattleSummon)?.SummonTemplate;
                var kind = f.TryGetValue("entry_style", out var entry) && entry?.ToString() == "appear" ? "skill_summon" : "summon";
                node.Post.Add(new EffectNode { Kind = "summon", Unit = entity.Number, Summon = new SummonResult(summonOwner, entity.FormationSlot, template, kind) }); break;
            case "recall_vanish":
                if (CollectRoundEffects)
                {
                    // Round mode treats a missing replace flag as a command recall. Live mode
                    // below requires the flag to be present.
                    _script.RoundEffects.Add(new EffectNode { Kind = "unsummon", Unit = GetInt("at"), Op = "recall", Reason = f.TryGetValue("replace", out var replaceValue) && Convert.ToBoolean(replaceValue) ? "replace" : "command" });
                    break;
                }
                if (node.Kind is not ("recall" or "summon" or "skill")) break;
                node.Post.Add(new EffectNode { Kind = "unsummon", Unit = GetInt("at"), Op = "recall", Reason = Convert.ToBoolean(f["replace"]) ? "replace" : "command" }); break;
            case "fx_play":
                // Only recorded in round mode, for the one listed source and with a unit to anchor
                // on.
                if (!CollectRoundEffects || !f.TryGetValue("source", out var source) || Convert.ToString(source) != "content.enemy.animation" || !f.ContainsKey("at")) break;
                var effectKey = f.TryGetValue("effect_key", out var effect) ? Convert.ToString(effect) ?? "" : "";
                var fxKey = f.TryGetValue("fx_key", out var fxValue) ? Convert.ToString(fxValue) : null;
                float? fps = f.TryGetValue("fps", out var fpsValue) && fpsValue != null ? Convert.ToSingle(fpsValue) : null;
                fact = new EffectNode { Kind = "fx", Unit = GetInt("at"), SourceId = "content.enemy.animation", Fx = new FxEffectResult(effectKey, fxKey, fps) };
                break;
            case "unit_removed":
                // Only knockfly removals in live mode are recorded. They need a knockout hit
                // already noted under the same node and unit, or the indexer throws.
                if (CollectRoundEffects || GetText("reason") != "knockfly_killed") break;
                var removedHit = (node.Id, GetInt("unit_id"));
                _knockoutHits[removedHit].RemovalReason = GetText("reason");
                _knockoutHits.Remove(removedHit);
                break;
            case "death_prevented":
                fact = new EffectNode { Kind = "death_prevented", Unit = GetInt("unit_id"), SourceId = GetText("preventer"), After = f.ContainsKey("restored_hp") ? GetLong("restored_hp") : null }; break;
            case "shield_sync":
                // Each part must be a dictionary whose source name is a string. The shield total
                // is the sum of the part values.
                var shieldParts = ((IEnumerable<object>)f["parts"]).Cast<Dictionary<string, object>>().Select(part => new ShieldResultPart(Convert.ToInt32(part["source_id"]), (string)part["source_name"], Convert.ToInt64(part["value"]))).ToArray();
                fact = new EffectNode { Kind = "shield", Unit = GetInt("unit_id"), After = shieldParts.Sum(part => part.Value), ShieldParts = shieldParts }; break;
            case "revive": fact = new EffectNode { Kind = "revive", Unit = GetInt("unit_id"), After = GetLong("hp_restored") }; break;
            case "skill_tip":
                var tipText = f.TryGetValue("text", out var tipValue) ? Convert.ToString(tipValue) ?? "" : "";
                // Tips without text or without a unit are dropped.
                if (!string.IsNullOrEmpty(tipText) && f.ContainsKey("at")) fact = new EffectNode { Kind = "skill_tip", Unit = GetInt("at"), SourceId = tipText };
                break;
            case "spell_splash":
                var splashCrit = f.TryGetValue("is_crit", out var critValue) && critValue != null && Convert.ToBoolean(critValue);
                long? mainAmount = f.TryGetValue("main_amount", out var mainValue) && mainValue != null ? Convert.ToInt64(mainValue) : null;
                var effectKeyValue = f.TryGetValue("fx_key", out var effectKeyRaw) ? Convert.ToString(effectKeyRaw) : null;
                // Stacks stores the crit flag as 1 or 0, Before stores the main hit's amount, and
                // SourceId stores the effect key.
                fact = new EffectNode { Kind = "spell_splash", Unit = GetInt("at"), Amount = GetLong("amount"), Before = mainAmount, Stacks = splashCrit ? 1 : 0, SourceId = effectKeyValue };
                break;
            case "combine_join":
                if (CollectRoundEffects) break;
                // A missing attacker number falls back to the node's actor. The pair replaces any
                // earlier attackers, and the converge presentation is forced.
                var attacker = f.TryGetValue("attacker_number", out var attackerValue) && attackerValue != null ? Convert.ToInt32(attackerValue) : node.Actor;
                var ally = Convert.ToInt32(f["ally_number"]);
                node.Attackers = new[] { attacker, ally };
                node.PresentationId = "official:attack_converge";
                break;
        }
        if (fact != null) Effects(node, fact.Unit).Add(fact);
    }
    /// <summary>
    /// Replays every event of every stream in round mode, then returns the recorder to live mode.
    /// </summary>
    public void RecordRoundEvents(IEnumerable<BattleEventStream> streams)
    {
        CollectRoundEffects = true;
        foreach (var ev in streams.SelectMany(stream => stream.Events)) Record(ev);
        CollectRoundEffects = false;
    }

    public ActionScript Complete()
    {
        // Only the last recorded hp per unit is checked. For example, if a unit recorded 120 and
        // then 80 but now has 75, Complete logs and throws.
        foreach (var final in _hpResults.GroupBy(value => value.Unit).Select(group => group.Last()))
            if (Unit(final.Unit).Hp != final.Hp)
            {
                var mismatch = $"[ActionScript.MISMATCH] unit={final.Unit} recorded={final.Hp} actual={Unit(final.Unit).Hp}";
                BattleLog.Error(mismatch);
                throw new InvalidOperationException(mismatch);
            }
        BattleLog.Info($"[ActionScript.BUILD] seq={_script.ActionSeq} actor={_script.Root.Actor} strikes={_script.Root.Strikes.Count} reactions={_script.Root.Strikes.Sum(strike => strike.Reactions.Count)} children={_script.Root.Children.Count}");
        return _script;
    }

    /// <summary>
    /// Maps the fixed command ids to kinds, and every other command counts as a skill.
    /// </summary>
    private static string CommandKind(string command) => command switch
    {
        "普攻" => "attack", "防御" => "defend", "保护" => "protect", "逃跑" => "escape",
        "召唤" => "summon", "召还" => "recall", "捕捉" => "catch", _ => "skill"
    };
}
