/*
 * Holds per-quest progress in memory, together with an index from (objective type, target) to the
 * current-stage objectives of in-progress quests. QuestProgressState keeps one entry per quest id,
 * plus a set of in-progress ids that its mutators keep in step with each entry's status. Each
 * mutator that changes status, stage or which entries exist marks the index dirty. The index
 * rebuilds lazily on the next query, or when the catalog object or its Version changes. Objective
 * counts and dynamic targets do not mark it dirty, because the index reads only status and stage.
 * Records restore the state or merge into it, and ToRecords exports it.
 */
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 任务活跃 objective 所属 Stage 离散索引。
/// Key = (objective.Type, Target)；仅收录进行中任务当前 Stage 的 objective · 跨 Quest 合并。
/// </summary>
public sealed class ActiveObjectiveIndex
{
    /// <summary>
    /// Empty and "*" targets share the "*" bucket. Within a bucket, entries follow the enumeration
    /// order of InProgressQuestIds and then each stage's objective order.
    /// </summary>
    private readonly Dictionary<(string Type, string Target), List<(int QuestId, int StageId, string ObjectiveId)>> _buckets = new();
    /// <summary>
    /// Starts dirty so the first Query builds the buckets.
    /// </summary>
    private bool _dirty = true;
    private Data.QuestCatalog? _catalog;
    private int _catalogVersion;

    /// <summary>验证用：是否处于 dirty 待重建状态。</summary>
    public bool IsDirty => _dirty;

    /// <summary>验证用：Bucket 重建次数（成功重建后自增 1）。</summary>
    public int RebuildCount { get; private set; }

    /// <summary>验证用：只读 bucket 快照。</summary>
    public IReadOnlyDictionary<(string Type, string Target), List<(int QuestId, int StageId, string ObjectiveId)>> Buckets => _buckets;

    public void MarkDirty() => _dirty = true;

    /// <summary>
    /// Dropping the catalog reference and setting dirty means the next Query rebuilds, even with
    /// the same catalog.
    /// </summary>
    public void Reset()
    {
        _buckets.Clear();
        _catalog = null;
        _catalogVersion = 0;
        _dirty = true;
    }

    /// <summary>
    /// An empty eventKind returns nothing without building. A null, empty or "*" target reads only
    /// the wildcard bucket. The result is a new list each time, so callers cannot alter the buckets
    /// through it. Example: ("kill","wolf") with concrete [(7,2,"a")] and wildcard [(3,1,"x")]
    /// returns [(7,2,"a"),(3,1,"x")] unchanged, because no quest appears twice.
    /// </summary>
    public IReadOnlyList<(int QuestId, int StageId, string ObjectiveId)> Query(QuestProgressState state, Data.QuestCatalog catalog, string eventKind, string target)
    {
        if (string.IsNullOrEmpty(eventKind)) return Array.Empty<(int, int, string)>();
        EnsureBuilt(state, catalog);
        bool hasConcrete = !string.IsNullOrEmpty(target) && target != "*";
        List<(int QuestId, int StageId, string ObjectiveId)>? concrete = null;
        if (hasConcrete) _buckets.TryGetValue((eventKind, target), out concrete);
        _buckets.TryGetValue((eventKind, "*"), out var wildcard);
        int cc = concrete?.Count ?? 0;
        int wc = wildcard?.Count ?? 0;
        if (cc == 0 && wc == 0) return Array.Empty<(int, int, string)>();
        var merged = new List<(int QuestId, int StageId, string ObjectiveId)>(cc + wc);
        if (cc > 0) merged.AddRange(concrete!);
        if (wc > 0) merged.AddRange(wildcard!);
        // Only when both buckets contribute can one quest appear in both, so the reordering pass
        // is skipped otherwise.
        if (cc > 0 && wc > 0) PreserveStageObjectiveOrder(merged, catalog);
        return merged;
    }

    private void EnsureBuilt(QuestProgressState state, Data.QuestCatalog catalog)
    {
        // The cached buckets are reused only if nothing was marked dirty and the same catalog
        // instance still has the same Version.
        if (!_dirty && ReferenceEquals(_catalog, catalog) && _catalogVersion == catalog.Version) return;
        _buckets.Clear();
        foreach (int qid in state.InProgressQuestIds)
        {
            // The status is checked again so that an id left in the in-progress set with another
            // status is not indexed.
            if (state.GetStatus(qid) != QuestStatus.InProgress) continue;
            var def = catalog.TryGet(qid);
            if (def == null) continue;
            // GetStep gives 0 for quests not in progress. A quest whose stage id the definition
            // does not resolve contributes no objectives.
            var stage = def.StageById(state.GetStep(qid));
            if (stage == null) continue;
            foreach (var obj in stage.Objectives)
            {
                if (string.IsNullOrEmpty(obj.Type)) continue;
                string t = string.IsNullOrEmpty(obj.Target) || obj.Target == "*" ? "*" : obj.Target;
                var key = (obj.Type, t);
                if (!_buckets.TryGetValue(key, out var list))
                {
                    list = new List<(int, int, string)>();
                    _buckets[key] = list;
                }
                list.Add((qid, stage.Id, obj.Id));
            }
        }
        _catalog = catalog;
        _catalogVersion = catalog.Version;
        _dirty = false;
        RebuildCount++;
    }

    /// <summary>
    /// The pairwise duplicate scan is quadratic, but result lists are small. When some quest id
    /// repeats, the whole list is sorted by quest id and then by each objective's position in its
    /// stage. Example: quest 5 with objectives [a, b], b concrete and a wildcard, gives merged
    /// [(5,b),(5,a)], which sorts to [(5,a),(5,b)]. List.Sort is not stable, so pairs that compare
    /// equal may swap.
    /// </summary>
    private static void PreserveStageObjectiveOrder(List<(int QuestId, int StageId, string ObjectiveId)> results, Data.QuestCatalog catalog)
    {
        if (results.Count <= 1) return;
        bool hasDup = false;
        for (int i = 0; i < results.Count && !hasDup; i++)
            for (int j = i + 1; j < results.Count; j++)
                if (results[i].QuestId == results[j].QuestId) { hasDup = true; break; }
        if (!hasDup) return;
        results.Sort((a, b) =>
        {
            int c = a.QuestId.CompareTo(b.QuestId);
            if (c != 0) return c;
            var stage = catalog.TryGet(a.QuestId)?.StageById(a.StageId);
            // a's stage is used for both items. Both come from the quest's current stage, since
            // the index holds only current-stage objectives.
            if (stage == null) return 0;
            return IndexOfObjective(stage.Objectives, a.ObjectiveId).CompareTo(IndexOfObjective(stage.Objectives, b.ObjectiveId));
        });
    }

    private static int IndexOfObjective(List<Data.QuestObjective> objectives, string objectiveId)
    {
        for (int i = 0; i < objectives.Count; i++) if (objectives[i].Id == objectiveId) return i;
        // Ids not found in the stage sort after every found objective.
        return int.MaxValue;
    }
}

/// <summary>
/// 任务进度真相源（ECS Component · 技术无关 · Client/Server 共用）。
/// 不引擎类型 · 不依赖 DB；持久化经 Server 读写。
/// 持久化编解码见 <see cref="QuestProgressCodec"/>（SRP · 剥离）。
/// </summary>
public sealed class QuestProgressState : IQuestState
{
    /// <summary>
    /// Mutable per-quest progress. ObjCurrent maps objective id to its count. DynamicTargets is
    /// keyed by target Id.
    /// </summary>
    private sealed class Entry
    {
        public QuestStatus Status;
        public int CurrentStageId;
        public long AcceptedAtUnix;
        public int Revision = 1;
        public readonly Dictionary<string, int> ObjCurrent = new();
        public readonly Dictionary<string, QuestDynamicTarget> DynamicTargets = new();
    }

    /// <summary>
    /// Set by BindInstance and reset to empty by Clear.
    /// </summary>
    public string ContentInstanceId { get; private set; } = string.Empty;
    /// <summary>
    /// Quest ids tied to the bound instance. SelectInstanceQuest uses this set to decide whether an
    /// id is new; Remove does not take ids out.
    /// </summary>
    public HashSet<int> InstanceQuestIds { get; } = new();

    private readonly Dictionary<int, Entry> _entries = new();
    private readonly HashSet<int> _inProgressQuestIds = new();
    private readonly ActiveObjectiveIndex _objectiveIndex = new();

    public ActiveObjectiveIndex ObjectiveIndex => _objectiveIndex;
    public IReadOnlyCollection<int> InProgressQuestIds => _inProgressQuestIds;

    public IReadOnlyList<(int QuestId, int StageId, string ObjectiveId)> QueryActiveObjectives(Data.QuestCatalog catalog, string eventKind, string target)
        => _objectiveIndex.Query(this, catalog, eventKind, target);

    /// <summary>
    /// Merges rather than replaces. Quests missing from the records keep their entries, while each
    /// recorded quest's entry is replaced whole and its in-progress membership is set from its
    /// status. A temporary state from FromRecords is used only to reuse the restore logic.
    /// </summary>
    public void BindInstance(string instanceId, IEnumerable<QuestProgressRecord> records)
    {
        ContentInstanceId = instanceId;
        var next = FromRecords(records);
        foreach (var pair in next._entries)
        {
            _entries[pair.Key] = pair.Value;
            InstanceQuestIds.Add(pair.Key);
            if (pair.Value.Status == QuestStatus.InProgress) _inProgressQuestIds.Add(pair.Key);
            else _inProgressQuestIds.Remove(pair.Key);
        }
        _objectiveIndex.MarkDirty();
    }

    /// <summary>
    /// Only the first selection of an id wipes its entry, after which GetStatus returns NotStarted.
    /// Repeated calls return early and leave progress alone.
    /// </summary>
    public void SelectInstanceQuest(int questId)
    {
        if (!InstanceQuestIds.Add(questId)) return;
        _entries.Remove(questId);
        _inProgressQuestIds.Remove(questId);
        _objectiveIndex.MarkDirty();
    }

    public QuestStatus GetStatus(int questId) => _entries.TryGetValue(questId, out var e) ? e.Status : QuestStatus.NotStarted;
    /// <summary>
    /// Returns 0 for any quest not in progress, even if a stage id is stored.
    /// </summary>
    public int GetStep(int questId) => _entries.TryGetValue(questId, out var e) && e.Status == QuestStatus.InProgress ? e.CurrentStageId : 0;
    public int GetObjectiveCurrent(int questId, string objId) => _entries.TryGetValue(questId, out var e) && e.ObjCurrent.TryGetValue(objId, out var v) ? v : 0;
    public long GetAcceptedAt(int questId) => _entries.TryGetValue(questId, out var e) ? e.AcceptedAtUnix : 0L;
    /// <summary>
    /// Absent entries and non-positive stored revisions both read as 1.
    /// </summary>
    public int GetRevision(int questId) => _entries.TryGetValue(questId, out var e) && e.Revision > 0 ? e.Revision : 1;
    public void SetRevision(int questId, int revision) => Ensure(questId).Revision = revision > 0 ? revision : 1;
    /// <summary>
    /// Values is a live view of the entry's dictionary, so later adds and removes show through it.
    /// </summary>
    public IReadOnlyCollection<QuestDynamicTarget> GetDynamicTargets(int questId) => _entries.TryGetValue(questId, out var e) ? e.DynamicTargets.Values : Array.Empty<QuestDynamicTarget>();
    public bool HasDynamicTargets(int questId, int? stageId = null)
        => GetDynamicTargets(questId).Any(target => stageId == null || target.StageId == stageId.Value);
    /// <summary>
    /// Creates the entry if it is missing. A second target with an Id already present is silently
    /// ignored, and the first one is kept.
    /// </summary>
    public void AddDynamicTarget(int questId, QuestDynamicTarget target) => Ensure(questId).DynamicTargets.TryAdd(target.Id, target);
    /// <summary>
    /// Removes only when the target's ContentInstanceId matches; otherwise, or when the quest or id
    /// is absent, it returns false.
    /// </summary>
    public bool RemoveDynamicTarget(int questId, string id, string contentInstanceId)
        => _entries.TryGetValue(questId, out var e) && e.DynamicTargets.TryGetValue(id, out var target)
            && target.ContentInstanceId == contentInstanceId && e.DynamicTargets.Remove(id);

    /// <summary>
    /// Accepting again starts from zero, because objective counts and dynamic targets are cleared.
    /// </summary>
    public void SetInProgress(int questId, int stageId, long acceptedAtUnix, int revision = 1)
    {
        var e = Ensure(questId);
        e.Status = QuestStatus.InProgress;
        e.CurrentStageId = stageId;
        e.AcceptedAtUnix = acceptedAtUnix;
        e.Revision = revision > 0 ? revision : 1;
        e.ObjCurrent.Clear();
        e.DynamicTargets.Clear();
        _inProgressQuestIds.Add(questId);
        _objectiveIndex.MarkDirty();
    }

    /// <summary>
    /// Neither status nor objective counts change, so a quest that is not in progress stays out of
    /// the index after this call.
    /// </summary>
    public void SetStage(int questId, int stageId)
    {
        var e = Ensure(questId);
        e.CurrentStageId = stageId;
        _objectiveIndex.MarkDirty();
    }

    public void SetObjective(int questId, string objId, int current) => Ensure(questId).ObjCurrent[objId] = current;

    /// <summary>
    /// The result is clamped at zero. For example, count 2 with delta -5 stores 0 and returns 0.
    /// </summary>
    public int AddObjective(int questId, string objId, int delta)
    {
        var e = Ensure(questId);
        int cur = e.ObjCurrent.TryGetValue(objId, out var v) ? v : 0;
        int next = cur + delta;
        if (next < 0) next = 0;
        e.ObjCurrent[objId] = next;
        return next;
    }

    public void SetStatus(int questId, QuestStatus status)
    {
        Ensure(questId).Status = status;
        if (status == QuestStatus.InProgress) _inProgressQuestIds.Add(questId);
        else _inProgressQuestIds.Remove(questId);
        _objectiveIndex.MarkDirty();
    }

    /// <summary>
    /// InstanceQuestIds keeps the id, so a later SelectInstanceQuest for it returns early.
    /// </summary>
    public void Remove(int questId)
    {
        _entries.Remove(questId);
        _inProgressQuestIds.Remove(questId);
        _objectiveIndex.MarkDirty();
    }
    /// <summary>
    /// Also drops the instance binding and resets the index, not only marking it dirty.
    /// </summary>
    public void Clear()
    {
        _entries.Clear();
        _inProgressQuestIds.Clear();
        InstanceQuestIds.Clear();
        ContentInstanceId = string.Empty;
        _objectiveIndex.Reset();
    }

    /// <summary>
    /// Clear runs first, so the instance id and InstanceQuestIds are lost. Dictionary.Add throws if
    /// one record holds two targets with the same Id, unlike AddDynamicTarget, which ignores
    /// duplicates.
    /// </summary>
    public void RestoreFromRecords(IEnumerable<QuestProgressRecord> records)
    {
        Clear();
        foreach (var r in records)
        {
            var e = new Entry
            {
                Status = r.Status,
                CurrentStageId = r.CurrentStageId,
                AcceptedAtUnix = r.AcceptedAtUnix,
                Revision = r.Revision > 0 ? r.Revision : 1
            };
            // Counts are copied into the entry's own dictionary, so later changes do not reach the
            // record.
            foreach (var kv in r.Objectives) e.ObjCurrent[kv.Key] = kv.Value;
            foreach (var target in r.DynamicTargets) e.DynamicTargets.Add(target.Id, target);
            _entries[r.QuestId] = e;
            if (r.Status == QuestStatus.InProgress) _inProgressQuestIds.Add(r.QuestId);
        }
        _objectiveIndex.MarkDirty();
    }
    /// <summary>
    /// A created entry is NotStarted and is not added to the in-progress set, so setters on an
    /// unknown quest never make it active.
    /// </summary>
    private Entry Ensure(int questId)
    {
        if (!_entries.TryGetValue(questId, out var e))
        {
            e = new Entry { Status = QuestStatus.NotStarted, CurrentStageId = 0, AcceptedAtUnix = 0 };
            _entries[questId] = e;
        }
        return e;
    }

    /// <summary>导出全部记录。</summary>
    public IReadOnlyList<QuestProgressRecord> ToRecords()
    {
        var list = new List<QuestProgressRecord>(_entries.Count);
        foreach (var pair in _entries)
            list.Add(new QuestProgressRecord
            {
                QuestId = pair.Key,
                Status = pair.Value.Status,
                CurrentStageId = pair.Value.CurrentStageId,
                AcceptedAtUnix = pair.Value.AcceptedAtUnix,
                Revision = pair.Value.Revision > 0 ? pair.Value.Revision : 1,
                Objectives = new Dictionary<string, int>(pair.Value.ObjCurrent),
                DynamicTargets = System.Linq.Enumerable.ToArray(pair.Value.DynamicTargets.Values)
            });
        return list;
    }

    /// <summary>从记录构建新状态。</summary>
    public static QuestProgressState FromRecords(IEnumerable<QuestProgressRecord> records)
    {
        var s = new QuestProgressState();
        s.RestoreFromRecords(records);
        return s;
    }
}

public sealed class QuestEventOutcome
{
    public int QuestId { get; init; }
    public string ObjectiveId { get; init; } = string.Empty;
    public int StageId { get; init; }
    public int Current { get; init; }
    public int Required { get; init; }
    public bool ObjectiveDone { get; init; }
    public bool StageAdvanced { get; init; }
    public int NewStageId { get; init; }
    public bool AllStagesDone { get; init; }
}
