/*
 * Runs the quest lifecycle against a QuestProgressState, using quest definitions looked up in a
 * QuestCatalog. It covers acceptance checks (status, repeatability, exclusive groups, compiled
 * prerequisites), event-driven objective counting, removal and expiry of dynamic targets, manual
 * stage moves, completion, failure, timeout and cancellation. The service keeps only the catalog;
 * all progress lives in the state object passed into each call, which these methods change
 * directly. Objective progress goes from NotifyEvent into AdvanceCompletedStage, which checks the
 * current stage and moves the step along a matching branch transition, a configured NextStageId or
 * list order. Branch conditions are evaluated through TransitionFactProvider, which puts a flag
 * snapshot and quest-only facts over an optional host provider.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.QuestProcess;

public sealed class QuestService
{
    /// <summary>
    /// The only field: a read-only source of definitions and exclusive groups, also handed to the
    /// condition evaluators.
    /// </summary>
    readonly QuestCatalog _catalog;

    public QuestService(QuestCatalog catalog) => _catalog = catalog;

    // ---------------------------------------------------------------- 接取判定 / Accept

    public bool IsAvailable(QuestProgressState state, int questId, IConditionContext cond) =>
        IsAvailableInternal(state, questId, cond, null);

    /// <summary>
    /// Both IsAvailable overloads go to IsAvailableInternal with exactly one of cond or facts
    /// filled in, and that choice decides which evaluator runs at the end.
    /// </summary>
    public bool IsAvailable(QuestProgressState state, int questId, IFactProvider facts) =>
        IsAvailableInternal(state, questId, null, facts);

    bool IsAvailableInternal(QuestProgressState state, int questId, IConditionContext? cond, IFactProvider? facts)
    {
        var q = _catalog.TryGet(questId);
        if (q is null) return false;

        // An InProgress quest can never be accepted again, and a Completed one only when
        // Repeatable; Failed and NotStarted fall through, so a failed quest can be taken again if
        // the later checks pass.
        var curStatus = state.GetStatus(questId);
        if (curStatus == QuestStatus.InProgress) return false;
        if (curStatus == QuestStatus.Completed && !q.Repeatable) return false;

        // 互斥分支:同 group 的其他任务不可是 InProgress/Completed
        if (!string.IsNullOrEmpty(q.ExclusiveGroup))
        {
            // Another quest of the same group that is InProgress or Completed blocks this one,
            // while Failed members do not; skipping its own id keeps a repeatable completed quest
            // from blocking itself.
            foreach (var other in _catalog.InExclusiveGroup(q.ExclusiveGroup))
            {
                if (other.QuestId == questId) continue;
                var os = state.GetStatus(other.QuestId);
                if (os == QuestStatus.InProgress || os == QuestStatus.Completed) return false;
            }
        }

        // With neither a compiled predicate nor a prerequisite node there is nothing to evaluate,
        // so the quest is open.
        if (q.PrerequisitePredicate == null && q.Prerequisite is null) return true;
        // 防御:Prerequisite 是空壳节点(无字段被序列化)时,把"空 node"视为"无前置",
        // 并打 WARN 提示,便于排错,不阻塞正常接取。
        if (q.Prerequisite is not null && q.PrerequisitePredicate == null && ConditionToPredicateAdapter.IsEmptyLeaf(q.Prerequisite))
        {
            BattleLog.Warn($"[QuestService] questId={q.QuestId} 空 ConditionNode(0 字段)· 视为 true · 检查数据");
            return true;
        }
        // The prerequisite is compiled again on every call; the result is only what the evaluator
        // returns for it.
        var pred = ConditionToPredicateAdapter.CompilePrerequisite(q);

        // facts 重载 → host 一等公民;cond 重载 → 过渡 adapter(内部 wrap)
        return facts != null
            ? ConditionEvaluator.Evaluate(pred, facts, questId: q.QuestId)
            : ConditionEvaluator.Evaluate(pred, cond!, questId: q.QuestId, catalog: _catalog);
    }

    public QuestOpResult Accept(QuestProgressState state, int questId, IConditionContext cond, long nowUnix) =>
        AcceptInternal(state, questId, cond, null, nowUnix);

    public QuestOpResult Accept(QuestProgressState state, int questId, IFactProvider facts, long nowUnix) =>
        AcceptInternal(state, questId, null, facts, nowUnix);

    QuestOpResult AcceptInternal(QuestProgressState state, int questId, IConditionContext? cond, IFactProvider? facts, long nowUnix)
    {
        var def = _catalog.TryGet(questId);
        if (def is null) { BattleLog.Warn($"[QuestService] Accept · 未知 quest_id={questId}"); return QuestOpResult.UnknownQuest; }
        // This is checked before availability, so an in-progress quest gets the specific
        // AlreadyAccepted code even though IsAvailableInternal would also reject it as
        // NotAvailable.
        if (state.GetStatus(questId) == QuestStatus.InProgress) return QuestOpResult.AlreadyAccepted;
        if (!IsAvailableInternal(state, questId, cond, facts)) { BattleLog.Debug($"[QuestService] Accept 拒 · quest_id={questId} 不可接(前置/互斥/重复)"); return QuestOpResult.NotAvailable; }

        // Starts at FirstStageId with nowUnix; a non-positive Revision is stored as 1, e.g.
        // Revision 0 gives 1 and Revision 3 stays 3.
        state.SetInProgress(questId, def.FirstStageId, nowUnix, revision: def.Revision > 0 ? def.Revision : 1);
        BattleLog.Info($"[QuestService] Accept · quest_id={questId} → InProgress stage={def.FirstStageId}");
        return QuestOpResult.Ok;
    }

    // ---------------------------------------------------------------- 事件订阅 / 目标计数累加

    /// <summary>把一个事件分发给所有关心它的进行中任务的当前阶段目标。</summary>
    /// <param name="eventKind">事件类型,对应 objective 的 Kind。</param>
    /// <param name="target">事件命中的目标标识(如 mob_def_id / item_code / location_code)。</param>
    /// <param name="amount">默认 1;批量奖励入时可传 N。</param>
    /// <param name="flags">可选的 host 剧情 flag 快照,用于阶段分支条件的求值。</param>
    /// <remarks>
    /// <para>一次 event 可以推进多个任务的 objective：多个任务可能共享同一目标（如
    /// "击杀 紫鳞鸮 每周" 与 "市集采购" 都涉及 mob_def_id=紫鳞鸮）。如果只命中第一个匹配,
    /// 后续任务的进度会静默丢失。同一任务在一次事件里推进过阶段后,不再处理它的其他候选。</para>
    /// <para>幂等性：本方法**不去重**。批量场景用 amount 参数显式表达数量(如 amount=5)。</para>
    /// <para>跳过条件：任务不是 InProgress、当前阶段与候选不符、
    /// 当前阶段里找不到该 objective、objective 已达到 Count。</para>
    /// </remarks>
    public IReadOnlyList<QuestEventOutcome> NotifyEvent(QuestProgressState state, string eventKind, string target, int amount = 1) => NotifyEvent(state, eventKind, target, amount, null, null);

    /// <summary>
    /// Flag-snapshot shortcut: amount is 1 and no host facts are passed.
    /// </summary>
    public IReadOnlyList<QuestEventOutcome> NotifyEvent(QuestProgressState state, string eventKind, string target, IReadOnlyDictionary<string, bool>? flags) => NotifyEvent(state, eventKind, target, 1, flags, null);

    public IReadOnlyList<QuestEventOutcome> NotifyEvent(QuestProgressState state, string eventKind, string target, int amount, IReadOnlyDictionary<string, bool>? flags) => NotifyEvent(state, eventKind, target, amount, flags, null);

    public IReadOnlyList<QuestEventOutcome> NotifyEvent(QuestProgressState state, string eventKind, string target, int amount, IReadOnlyDictionary<string, bool>? flags, IFactProvider? facts)
    {
        var outcomes = new List<QuestEventOutcome>();
        // A zero or negative amount, or an empty event kind, returns an empty list without
        // touching state.
        if (amount <= 0 || string.IsNullOrEmpty(eventKind)) return outcomes;

        // Candidates are (quest, stage, objective) triples; the checks below reject ones that no
        // longer match state or catalog.
        var candidates = state.QueryActiveObjectives(_catalog, eventKind, target);
        if (candidates.Count == 0) return outcomes;

        // Created only on the first advance; it holds quests whose stage already moved in this
        // event, whose later candidates still point at the old stage.
        HashSet<int>? advancedQuestIds = null;
        foreach (var (qid, stageId, objId) in candidates)
        {
            if (advancedQuestIds is not null && advancedQuestIds.Contains(qid))
                continue;

            // QueryActiveObjectives 的快照只用来缩小候选集合。
            // 真正推进前必须读权威状态和权威配表再确认一次,避免 stale query 结果把进度推进到
            // 状态不匹配的 objective。
            if (state.GetStatus(qid) != QuestStatus.InProgress)
                continue;
            if (state.GetStep(qid) != stageId)
                continue;

            var def = _catalog.TryGet(qid);
            if (def is null) continue;
            var stage = def.StageById(stageId);
            if (stage is null) continue;
            // Linear search for the candidate's objective id among the current stage's objectives.
            QuestObjective? obj = null;
            foreach (var candidateObj in stage.Objectives)
            {
                if (candidateObj.Id == objId)
                {
                    obj = candidateObj;
                    break;
                }
            }
            if (obj is null)
                continue;

            var curCount = state.GetObjectiveCurrent(def.QuestId, obj.Id);
            // An objective already at its Count gets no increment and produces no outcome entry.
            if (curCount >= obj.Count) continue;

            var newCur = state.AddObjective(def.QuestId, obj.Id, amount);
            // Overshoot is clamped and written back: Count 5, current 3, amount 4 gives 7 from
            // AddObjective, stored and reported as 5.
            if (newCur > obj.Count) { newCur = obj.Count; state.SetObjective(def.QuestId, obj.Id, newCur); }

            var objDone = newCur >= obj.Count;
            // The whole stage is re-checked after each increment, so with ObjectivePassCount the
            // stage can move on before this objective is itself full.
            var (advanced, newStageId, allDone) = AdvanceCompletedStage(state, def, stage, flags, facts, _catalog);
            BattleLog.Info($"[QuestService] NotifyEvent · quest={def.QuestId} obj={obj.Id} {newCur}/{obj.Count} done={objDone} stageAdv={advanced}→{newStageId} allDone={allDone}");
            // One entry per objective that actually received progress; StageId is the stage before
            // any move and NewStageId the one after, equal to it when nothing moved.
            outcomes.Add(new QuestEventOutcome
            {
                QuestId = def.QuestId,
                StageId = stage.Id,
                ObjectiveId = obj.Id,
                Current = newCur,
                Required = obj.Count,
                ObjectiveDone = objDone,
                StageAdvanced = advanced,
                NewStageId = newStageId,
                AllStagesDone = allDone,
            });
            if (advanced)
            {
                (advancedQuestIds ??= new HashSet<int>()).Add(def.QuestId);
            }
        }
        return outcomes;
    }

    /// <summary>给门铃这类动态目标解除绑定,并在清单归零后迁移阶段。</summary>
    public QuestOpResult RemoveDynamicTarget(QuestProgressState state, int questId, string id, string? contentInstanceId)
        => RemoveDynamicTarget(state, questId, id, contentInstanceId, null);

    /// <summary>
    /// NotInProgress covers both a quest that is not in progress and a removal the state reports as
    /// failed; after a removal the current stage is re-checked with flags only, and Ok is returned
    /// whether or not it moved.
    /// </summary>
    public QuestOpResult RemoveDynamicTarget(QuestProgressState state, int questId, string id, string? contentInstanceId, IReadOnlyDictionary<string, bool>? flags)
    {
        var def = _catalog.TryGet(questId);
        if (def is null) return QuestOpResult.UnknownQuest;
        if (state.GetStatus(questId) != QuestStatus.InProgress || !state.RemoveDynamicTarget(questId, id, contentInstanceId))
            return QuestOpResult.NotInProgress;
        // A step that matches no stage in the definition skips the advance attempt.
        var stage = def.StageById(state.GetStep(questId));
        if (stage is not null)
            AdvanceCompletedStage(state, def, stage, flags, null, _catalog);
        return QuestOpResult.Ok;
    }

    /// <summary>移除超时的动态目标;清单清空且既无追踪器也无常规目标的任务被取消,其余进行中任务尝试推进当前阶段。</summary>
    public IReadOnlyList<int> ExpireDynamicTargets(QuestProgressState state, long nowUnix)
        => ExpireDynamicTargets(state, nowUnix, null);

    /// <summary>
    /// Returns the ids of all records that had at least one target expire, whether the quest was
    /// then cancelled, advanced or left as it was.
    /// </summary>
    public IReadOnlyList<int> ExpireDynamicTargets(QuestProgressState state, long nowUnix, IReadOnlyDictionary<string, bool>? flags)
    {
        var affected = new List<int>();
        foreach (var record in state.ToRecords())
        {
            // Targets with ExpiresAtUnix 0 or below never expire; expiry is inclusive, so a target
            // due at nowUnix is removed.
            var expired = record.DynamicTargets.Where(target => target.ExpiresAtUnix > 0 && target.ExpiresAtUnix <= nowUnix).ToArray();
            if (expired.Length == 0) continue;
            foreach (var target in expired) state.RemoveDynamicTarget(record.QuestId, target.Id, target.ContentInstanceId);
            var definition = _catalog.TryGet(record.QuestId);
            // Cancels only when no dynamic target is left in any stage, there is no Tracker, and
            // no stage has objectives; for an unknown quest the comparison is null == false, which
            // is false, so it is not cancelled and the else branch finds no stage.
            if (!state.HasDynamicTargets(record.QuestId, null)
                && definition?.Tracker is null
                && definition?.Stages.Any(stage => stage.Objectives.Count > 0) == false)
                Cancel(state, record.QuestId);
            else
            {
                // Only in-progress quests get an advance attempt; others, including ones just
                // cancelled, are still reported as affected.
                var stage = state.GetStatus(record.QuestId) == QuestStatus.InProgress
                    ? definition?.StageById(state.GetStep(record.QuestId))
                    : null;
                if (stage is not null) AdvanceCompletedStage(state, definition!, stage, flags, null, _catalog);
            }
            affected.Add(record.QuestId);
        }
        return affected;
    }

    /// <summary>当前阶段是否已满足完成条件。</summary>
    public bool IsReady(IQuestState state, int questId)
    {
        var def = _catalog.TryGet(questId);
        return def is not null && IsReady(state, def);
    }

    /// <summary>
    /// Ready means in progress, no dynamic targets left in any stage (null stage filter), and
    /// AllStagesDone for the definition.
    /// </summary>
    public static bool IsReady(IQuestState state, QuestDefinition definition)
        => state.GetStatus(definition.QuestId) == QuestStatus.InProgress
           && !state.HasDynamicTargets(definition.QuestId, null)
           && AllStagesDone(state, definition);

    // ---------------------------------------------------------------- 推进 / 完成 / 失败 / 超时 / 放弃

    public QuestOpResult Advance(QuestProgressState state, int questId, int? toStage = null) => Advance(state, questId, toStage, null);

    /// <summary>
    /// An explicit toStage jumps there without checking objectives; otherwise NextStageIdOrSame
    /// picks the stage, also ignoring objectives. If the pick equals the current stage, SetStage is
    /// called with the same id and Ok is returned.
    /// </summary>
    public QuestOpResult Advance(QuestProgressState state, int questId, int? toStage, IReadOnlyDictionary<string, bool>? flags)
    {
        var def = _catalog.TryGet(questId);
        if (def is null) return QuestOpResult.UnknownQuest;
        if (state.GetStatus(questId) != QuestStatus.InProgress) return QuestOpResult.NotInProgress;

        var next = toStage ?? NextStageIdOrSame(state, def, state.GetStep(questId), flags, _catalog);
        // Both explicit and computed targets must name a stage of this definition.
        if (def.StageById(next) is null)
        {
            BattleLog.Warn($"[QuestService] Advance · quest={questId} 阶段={next} 不存在");
            return QuestOpResult.InvalidStage;
        }
        state.SetStage(questId, next);
        BattleLog.Info($"[QuestService] Advance · quest={questId} → stage={next}");
        return QuestOpResult.Ok;
    }

    public QuestOpResult Complete(QuestProgressState state, int questId)
    {
        var def = _catalog.TryGet(questId);
        if (def is null) return QuestOpResult.UnknownQuest;
        var st = state.GetStatus(questId);
        // Completed is checked first so it gets its own code; Failed and NotStarted both give
        // NotInProgress.
        if (st == QuestStatus.Completed) return QuestOpResult.AlreadyCompleted;
        if (st != QuestStatus.InProgress) return QuestOpResult.NotInProgress;

        if (!IsReady(state, def))
        {
            BattleLog.Debug($"[QuestService] Complete 拒 · quest={questId} objective 未全达成");
            return QuestOpResult.ObjectivesIncomplete;
        }
        // Only the status changes here; NextQuest is logged but not accepted.
        state.SetStatus(questId, QuestStatus.Completed);
        BattleLog.Info($"[QuestService] Complete · quest={questId} → Completed(next_quest={def.NextQuest})");
        return QuestOpResult.Ok;
    }

    /// <summary>
    /// No catalog lookup is done, so any id whose state is InProgress can be failed.
    /// </summary>
    public QuestOpResult Fail(QuestProgressState state, int questId)
    {
        if (state.GetStatus(questId) != QuestStatus.InProgress)
            return QuestOpResult.NotInProgress;
        state.SetStatus(questId, QuestStatus.Failed);
        BattleLog.Info($"[QuestService] Fail · quest={questId} → Failed");
        return QuestOpResult.Ok;
    }

    /// <summary>超时检查:TimeLimitSec>0 且已进行超过 Limit → 自动 Fail。返回 true = 已判超时。</summary>
    public bool CheckExpired(QuestProgressState state, int questId, long nowUnix)
    {
        var def = _catalog.TryGet(questId);
        if (def is null || def.TimeLimitSec <= 0) return false;
        if (state.GetStatus(questId) != QuestStatus.InProgress) return false;
        var acceptedAt = state.GetAcceptedAt(questId);
        // The limit is exceeded only strictly: with limit 600 and accepted at 1000, now 1600 is
        // not expired and 1601 is; an acceptedAt of 0 or below is never timed out.
        if (acceptedAt > 0 && (nowUnix - acceptedAt) > def.TimeLimitSec)
        {
            state.SetStatus(questId, QuestStatus.Failed);
            BattleLog.Info($"[QuestService] CheckExpired · quest={questId} 超时 {nowUnix - acceptedAt}s>{def.TimeLimitSec}s → Failed");
            return true;
        }
        return false;
    }

    /// <summary>自愿放弃:抹掉本任务的所有状态(回到 NotStarted),允许后续 Accept 重来。
    /// Repeatable=false 的"永久已完成"任务也可以 Cancel 后再接。</summary>
    public QuestOpResult Cancel(QuestProgressState state, int questId)
    {
        // Removes state whatever the status and whether or not the catalog knows the id, and
        // always returns Ok; ExpireDynamicTargets also uses it to drop quests left with nothing to
        // do.
        state.Remove(questId);
        BattleLog.Info($"[QuestService] Cancel · quest={questId} → NotStarted");
        return QuestOpResult.Ok;
    }

    // ---------------------------------------------------------------- 内部 helper

    /// <summary>当前阶段目标达成后推进到下一阶段或宣告完成。
    /// flags=host 剧情 flag 快照;facts=host 一等公民 IFactProvider
    /// (由 NotifyEvent 连同 catalog 传入)。</summary>
    static (bool advanced, int newStageId, bool allDone) AdvanceCompletedStage(QuestProgressState state, QuestDefinition definition, QuestStage stage, IReadOnlyDictionary<string, bool>? flags = null, IFactProvider? facts = null, QuestCatalog? catalog = null)
    {
        // Order of decisions: objectives must be done; a terminal stage reports allDone without
        // moving; the first matching transition whose target exists wins, in list order; then a
        // valid configured NextStageId; then list order, but only for stages with no transitions.
        if (!StageObjectivesDone(state, definition.QuestId, stage))
            return (false, stage.Id, false);
        if (stage.IsTerminal)
            return (false, stage.Id, true);
        if (stage.Transitions is { Count: > 0 })
        {
            foreach (var transition in stage.Transitions)
                if (MatchesTransition(state, definition, stage, transition, flags, facts, catalog)
                    && definition.StageById(transition.NextStageId) is not null)
                {
                    state.SetStage(definition.QuestId, transition.NextStageId);
                    return (true, transition.NextStageId, false);
                }
        }
        if (stage.NextStageId is { } configuredNextStageId && definition.StageById(configuredNextStageId) is not null)
        {
            state.SetStage(definition.QuestId, configuredNextStageId);
            return (true, configuredNextStageId, false);
        }
        // Example: stages listed as 10, 20, 30 with no edges on 20 move 20 to 30, while 30, being
        // last, reports allDone.
        if (stage.Transitions is not { Count: > 0 })
        {
            var next = NextStage(definition, stage.Id);
            if (next is not null) { state.SetStage(definition.QuestId, next.Id); return (true, next.Id, false); }
            return (false, stage.Id, true);
        }
        // A branching stage with no matching transition and no valid NextStageId stays put and is
        // not done; the next call evaluates it again.
        return (false, stage.Id, false);
    }

    /// <summary>
    /// Error and BudgetExceeded are logged and count as no match; only a True result selects the
    /// transition.
    /// </summary>
    static bool MatchesTransition(IQuestState state, QuestDefinition definition, QuestStage stage, QuestBranchTransition transition, IReadOnlyDictionary<string, bool>? flags, IFactProvider? facts, QuestCatalog? catalog)
    {
        var pred = ConditionToPredicateAdapter.CompileTransition(transition);
        // 只有 host facts 且无 flag 快照时直接用 facts;否则由 TransitionFactProvider 包装,
        // 让剧情 flag 快照与 quest.* 事实参与求值。
        var effectiveFacts = (facts != null && flags == null)
            ? facts
            : new TransitionFactProvider(state, flags, facts, catalog);
        var outcome = PredicateEvaluator.Eval(pred, effectiveFacts);
        if (outcome.Result is PredResult.Error or PredResult.BudgetExceeded)
        {
            BattleLog.Warn($"[QuestService] 阶段分支条件求值异常({outcome.Result}) questId={definition.QuestId} stageId={stage.Id} nextStageId={transition.NextStageId} · reason={outcome.Reason}");
            return false;
        }
        return outcome.Result == PredResult.True;
    }

    /// <summary>
    /// Open dynamic targets on this stage block it regardless of counts. With ObjectivePassCount k
    /// above 0, any k objectives at their Count suffice, capped by the objective total: 3
    /// objectives with k=2 need any 2, with k=5 need all 3. Otherwise every objective must be full,
    /// and a stage with no objectives is done on either path.
    /// </summary>
    static bool StageObjectivesDone(IQuestState state, int questId, QuestStage stage)
    {
        if (state.HasDynamicTargets(questId, stage.Id))
            return false;
        if (stage.ObjectivePassCount is int required && required > 0)
        {
            var completed = 0;
            foreach (var objective in stage.Objectives)
                if (state.GetObjectiveCurrent(questId, objective.Id) >= objective.Count)
                    completed++;
            return completed >= Math.Min(required, stage.Objectives.Count);
        }

        foreach (var obj in stage.Objectives)
            if (state.GetObjectiveCurrent(questId, obj.Id) < obj.Count)
                return false;
        return true;
    }

    /// <summary>
    /// Two modes: if no stage has a NextStageId, IsTerminal or transitions, the quest is linear and
    /// every stage's objectives must be done, not just the current one's; otherwise only the
    /// current stage counts, and it must be done with nowhere further to go.
    /// </summary>
    static bool AllStagesDone(IQuestState state, QuestDefinition def)
    {
        var hasExplicitEdges = def.Stages.Any(s => s.NextStageId is not null || s.IsTerminal || s.Transitions is { Count: > 0 });
        if (!hasExplicitEdges)
        {
            foreach (var stage in def.Stages)
                if (!StageObjectivesDone(state, def.QuestId, stage))
                    return false;
            return true;
        }

        if (def.Stages.Count == 0) return true;
        var current = def.StageById(state.GetStep(def.QuestId));
        // A step that matches no stage is never ready.
        if (current is null) return false;
        if (!StageObjectivesDone(state, def.QuestId, current)) return false;
        if (current.IsTerminal) return true;
        // A branching stage is never final unless marked terminal.
        if (current.Transitions is { Count: > 0 }) return false;
        if (current.NextStageId is { } nextStageId && def.StageById(nextStageId) is not null)
            return false;
        return NextStage(def, current.Id) is null;
    }

    /// <summary>
    /// Follows list position, not id order; an unknown current id yields null.
    /// </summary>
    static QuestStage? NextStage(QuestDefinition def, int currentStageId)
    {
        for (var i = 0; i < def.Stages.Count; i++)
            if (def.Stages[i].Id == currentStageId)
                return i + 1 < def.Stages.Count ? def.Stages[i + 1] : null;
        return null;
    }

    /// <summary>
    /// Makes the same choices as AdvanceCompletedStage but ignores objectives and host facts, and
    /// returns the current id when nothing applies. An unknown current stage also returns its own
    /// id, which Advance then rejects as InvalidStage.
    /// </summary>
    static int NextStageIdOrSame(QuestProgressState state, QuestDefinition def, int currentStageId, IReadOnlyDictionary<string, bool>? flags, QuestCatalog catalog)
    {
        var current = def.StageById(currentStageId);
        if (current is not null)
        {
            if (current.IsTerminal)
                return currentStageId;
            if (current.Transitions is { Count: > 0 })
            {
                foreach (var transition in current.Transitions)
                    if (MatchesTransition(state, def, current, transition, flags, null, catalog) && def.StageById(transition.NextStageId) is not null)
                        return transition.NextStageId;
            }
            if (current.NextStageId is { } configuredNextStageId && def.StageById(configuredNextStageId) is not null)
                return configuredNextStageId;
            // A branching stage whose conditions all fail stays where it is instead of falling
            // back to list order.
            if (current.Transitions is { Count: > 0 })
                return currentStageId;
        }

        var next = NextStage(def, currentStageId);
        return next?.Id ?? currentStageId;
    }

    /// <summary>阶段分支条件用的 IFactProvider 包装:flag.is 优先读剧情 flag 快照;
    /// 其他谓词先交给 inner provider,没有 inner 时 quest.status / quest.can_accept / quest.ready
    /// 经 QuestOnlyConditionContext + ConditionContextFactProvider(带构造时传入的 catalog)求值。</summary>
    sealed class TransitionFactProvider : IFactProvider
    {
        readonly IQuestState _state;
        readonly IReadOnlyDictionary<string, bool>? _flags;
        readonly IFactProvider? _inner;
        readonly QuestCatalog? _catalog;

        public TransitionFactProvider(IQuestState state, IReadOnlyDictionary<string, bool>? flags, IFactProvider? inner, QuestCatalog? catalog)
        {
            _state = state;
            _flags = flags;
            _inner = inner;
            _catalog = catalog;
        }

        /// <summary>
        /// A false return means the predicate could not be evaluated, with reason set; true means
        /// value holds the answer.
        /// </summary>
        public bool TryEval(string pred, IReadOnlyDictionary<string, System.Text.Json.JsonElement>? args, out bool value, out string? reason)
        {
            value = false;
            reason = "";
            if (pred == "flag.is")
            {
                // The flag name must be a JSON string; a missing, non-string or blank name makes
                // the predicate fail with a reason.
                var key = args != null && args.TryGetValue("flag", out var je) && je.ValueKind == System.Text.Json.JsonValueKind.String ? je.GetString() ?? "" : "";
                if (string.IsNullOrWhiteSpace(key)) { reason = "flag.is 缺 flag 参数"; return false; }
                // Expected is true unless "value" is JSON false; a missing value, true, or any
                // other kind all mean true.
                bool expected = !(args != null && args.TryGetValue("value", out var jv) && jv.ValueKind == System.Text.Json.JsonValueKind.False);
                if (_flags != null)
                {
                    // With a snapshot, a missing key counts as false: expecting true for an absent
                    // key gives value false.
                    bool actual = _flags.TryGetValue(key, out var b) && b;
                    value = actual == expected;
                    return true;
                }
                if (_inner != null) return _inner.TryEval(pred, args, out value, out reason);
                value = !expected; // 无 flag 快照也无 inner:flag 视为未设置(false)
                return true;
            }
            // 其他谓词优先透传给 inner provider
            if (_inner != null) return _inner.TryEval(pred, args, out value, out reason);
            // 无 inner 时 quest.* 事实走 QuestOnlyConditionContext + ConditionContextFactProvider
            if (pred is "quest.status" or "quest.can_accept" or "quest.ready")
            {
                // A new context over the same quest state is built per call; the catalog passed on
                // may be null.
                var ctx = new QuestOnlyConditionContext(_state);
                var qp = new ConditionContextFactProvider(ctx, _catalog);
                return qp.TryEval(pred, args, out value, out reason);
            }
            // 未知谓词 + 无 inner provider:返回 false 并给出 reason
            reason = $"TransitionFactProvider 未接入谓词 {pred} 所需宿主事实";
            return false;
        }
    }

    /// <summary>过渡用 IConditionContext:只暴露 quest 状态,其余事实一律返回默认值。</summary>
    sealed class QuestOnlyConditionContext : IConditionContext
    {
        /// <summary>
        /// Only quest state is real here; level, items, flags and attributes always return zero or
        /// false.
        /// </summary>
        public IQuestState QuestState { get; }
        public int Level => 0;
        public QuestOnlyConditionContext(IQuestState questState) => QuestState = questState;
        public bool HasItem(string name, int count) => false;
        public bool GetFlag(string key) => false;
        public long GetAttr(string name) => 0;
    }
}
