/*
 * Keeps, for each target unit and trimmed status key, a per-source reference record, so a status
 * stays present while any source still holds it. Acquire and RefreshSource both go through
 * MutateAdd and differ only in whether a source that already exists gets its count raised.
 * Release, ReleaseAllFromSource, ClearUnit and ForceClearStatus take references away, and they
 * drop the outer entry once no source is left. Add and release results carry a summary from
 * BuildSummary that merges every source of one status. A target of 0 or a blank status key is
 * rejected by every keyed method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 战斗状态多来源引用计数追踪器
/// 
/// [核心职责]
/// 支撑"同一状态被多个来源携带"的机制：
/// 单个来源移除时不影响其他来源对同一状态的持有。
///
/// [语义]
/// - Key=(targetUnit,statusKey) 唯一标识一个"可被多源叠加"的状态实例
/// - Source 维度记录每个来源的引用计数
/// - 当某来源回合刷新时只更新自己的 source，其他来源不受影响
/// - 当源单位阵亡时，遍历并释放该源的全部引用
/// </summary>
public sealed class BattleMultiSourceStatusTracker
{
    /// <summary>
    /// This is a mutable class stored by reference in the inner dictionary, so MutateAdd's writes
    /// through the looked-up state change the stored entry in place.
    /// </summary>
    private sealed class SourceState
    {
        /// <summary>
        /// This counts adds from this source that have not been released yet; a new source starts
        /// at 1, and Release removes the source when this is 1 or less.
        /// </summary>
        public int RefCount;
        /// <summary>
        /// This is clamped to at least 0 and is overwritten by every add from this source.
        /// </summary>
        public int Stacks;
        public int RemainingTurns;
        public bool IsPermanent;
        public bool ShowRedDot;
        /// <summary>
        /// 单调递增序号，用作"该持有者最近一次授予该状态实例的相对时刻"哨兵。
        /// 仅用于 BuildSummary 在多来源并存时按"最近授予"决定摘要 Label 的确定性取值，
        /// 消除 Dictionary 枚举顺序带来的不确定性。
        /// </summary>
        public long OrderSeq;
        /// <summary>
        /// MutateAdd always sets this on creation, to the given label or else the trimmed status
        /// key, so it stays empty only if nothing has set it.
        /// </summary>
        public string Label = string.Empty;
    }

    /// <summary>
    /// The outer key is the target and the trimmed status key; the inner key is the source unit.
    /// Source 0 is a valid key, and it is the default for Acquire and RefreshSource.
    /// </summary>
    private readonly Dictionary<(int targetUnit, string statusKey), Dictionary<int, SourceState>> _entries = new();
    /// <summary>
    /// This is pre-incremented on use, so the first add gets 1. ClearAll does not reset it.
    /// </summary>
    private long _nextOrderSeq;

    /// <summary>
    /// This counts (target, status) pairs, not sources.
    /// </summary>
    public int ActiveStatusCount => _entries.Count;
    public bool HasAny => _entries.Count > 0;

    /// <summary>
    /// 对 targetUnit 授予 statusKey 的 sourceUnit 一个引用。
    /// 同一来源再次授予时引用计数加一，并以最新值覆盖层数/回合等字段。
    /// </summary>
    public BattleMultiSourceMutationResult Acquire(
        int targetUnit,
        string statusKey,
        int sourceUnit = 0,
        int stacks = 1,
        int remainingTurns = 0,
        bool isPermanent = false,
        bool showRedDot = false,
        string? label = null)
    {
        // When a source already exists, its count goes up, so two Acquires from source 5 give
        // RefCount 2, and one Release leaves the status active.
        return MutateAdd(targetUnit, statusKey, sourceUnit, stacks, remainingTurns, isPermanent, showRedDot, label, incrementIfExists: true);
    }

    /// <summary>
    /// 每回合来源刷新：仍视为该来源维持状态。已存在的来源不增加引用计数，
    /// 仅以最新值覆盖层数/回合等字段；来源尚不存在时以引用计数 1 加入。
    /// </summary>
    public BattleMultiSourceMutationResult RefreshSource(
        int targetUnit,
        string statusKey,
        int sourceUnit = 0,
        int stacks = 1,
        int remainingTurns = 0,
        bool isPermanent = false,
        bool showRedDot = false,
        string? label = null)
    {
        // When a source already exists, its count is unchanged, so ten refreshes from source 5
        // still give RefCount 1, and a single Release removes that source.
        return MutateAdd(targetUnit, statusKey, sourceUnit, stacks, remainingTurns, isPermanent, showRedDot, label, incrementIfExists: false);
    }

    /// <summary>
    /// 释放 sourceUnit 对 targetUnit.statusKey 的引用。
    /// releaseAllFromSource=true 时一次释放该源的全部引用；
    /// 所有来源都释放后整个状态实例被移除。
    /// </summary>
    public BattleMultiSourceMutationResult Release(
        int targetUnit,
        string statusKey,
        int sourceUnit = 0,
        bool releaseAllFromSource = false)
    {
        // This returns the default result, whose flags are all false, whose counts are 0 and whose
        // summary is null.
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return default;

        // Trimming makes " burn" and "burn" share one entry; every keyed method trims the same
        // way.
        var normalized = statusKey.Trim();
        var key = (targetUnit, normalized);
        if (!_entries.TryGetValue(key, out var sources) || sources.Count == 0)
            return default;

        // This source holds nothing here, so nothing changes: the result reports 0 for this source
        // and the summary of the sources that remain.
        if (!sources.TryGetValue(sourceUnit, out var source))
        {
            var summaryAfterMiss = BuildSummary(targetUnit, normalized, sources);
            return new BattleMultiSourceMutationResult(
                false,
                false,
                false,
                true,
                0,
                summaryAfterMiss.ActiveSourceCount,
                summaryAfterMiss.TotalRefCount,
                summaryAfterMiss);
        }

        // A full release or the last reference removes the source. For example, RefCount 3 becomes
        // 2 with a plain release, while releaseAllFromSource removes it outright.
        if (releaseAllFromSource || source.RefCount <= 1)
        {
            sources.Remove(sourceUnit);
        }
        else
        {
            source.RefCount -= 1;
        }

        // When the last source is gone, the whole status is dropped, and the result has zero
        // counts and a null summary.
        if (sources.Count == 0)
        {
            _entries.Remove(key);
            return new BattleMultiSourceMutationResult(
                true,
                false,
                true,
                false,
                0,
                0,
                0,
                null);
        }

        // This is 0 when this source was removed but others remain.
        var sourceAfter = sources.TryGetValue(sourceUnit, out var updated) ? updated.RefCount : 0;
        var summary = BuildSummary(targetUnit, normalized, sources);
        return new BattleMultiSourceMutationResult(
            true,
            false,
            false,
            true,
            sourceAfter,
            summary.ActiveSourceCount,
            summary.TotalRefCount,
            summary);
    }

    /// <summary>
    /// 强制清除 targetUnit.statusKey 的全部来源。
    /// 返回是否确实被移除（便于上层仅在存在旧实例时才刷新 UI）。
    /// </summary>
    public bool ForceClearStatus(int targetUnit, string statusKey)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return false;

        // This removes all sources at once, whatever their counts.
        return _entries.Remove((targetUnit, statusKey.Trim()));
    }

    /// <summary>
    /// 释放所有携带该 sourceUnit 来源的状态（源阵亡专用）。
    /// 返回被清空的 (target, normalizedStatusKey) 列表，便于上层 UI 刷新。
    /// </summary>
    public IReadOnlyList<(int TargetUnit, string StatusKey)> ReleaseAllFromSource(int sourceUnit)
    {
        // Source 0 is rejected here, so references made with the default source are not released
        // by this method.
        if (sourceUnit == 0 || _entries.Count == 0)
            return Array.Empty<(int, string)>();

        var cleared = new List<(int, string)>();
        // The keys are copied first because the loop removes entries from _entries, and changing a
        // Dictionary while enumerating it throws.
        foreach (var key in _entries.Keys.ToArray())
        {
            if (!_entries.TryGetValue(key, out var sources))
                continue;

            // Statuses this source never held are skipped. A status that still has other sources
            // is kept and left out of the returned list.
            if (!sources.Remove(sourceUnit))
                continue;

            if (sources.Count == 0)
            {
                _entries.Remove(key);
                cleared.Add(key);
            }
        }

        return cleared;
    }

    /// <summary>
    /// 清除以 unitId 为目标的全部状态条目（不论来源）。
    /// releaseAuthoredStatuses=true 时，额外释放 unitId 作为来源施加在其他单位上的全部引用。
    /// 返回被移除的 (target, normalizedStatusKey) 列表用于 UI 刷新。
    /// </summary>
    public IReadOnlyList<(int TargetUnit, string StatusKey)> ClearUnit(int unitId, bool releaseAuthoredStatuses = false)
    {
        if (unitId == 0 || _entries.Count == 0)
            return Array.Empty<(int, string)>();

        var removed = new List<(int, string)>();
        // The first pass removes every status aimed at the unit, whatever its sources.
        foreach (var key in _entries.Keys.Where(k => k.targetUnit == unitId).ToArray())
        {
            if (_entries.Remove(key))
                removed.Add(key);
        }

        // 等价于批量 Release releaseAllFromSource=true，避免调用方自己再枚举源列表。
        if (releaseAuthoredStatuses)
        {
            // The second pass removes references that the unit applied to others; the Contains
            // check keeps each key only once in the result.
            foreach (var fromSource in ReleaseAllFromSource(unitId))
            {
                if (!removed.Contains(fromSource))
                    removed.Add(fromSource);
            }
        }

        return removed;
    }

    public void ClearAll() => _entries.Clear();

    public bool IsActive(int targetUnit, string statusKey)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return false;
        // The key is trimmed here as it is in MutateAdd, so the lookup matches.
        return _entries.TryGetValue((targetUnit, statusKey.Trim()), out var sources) && sources.Count > 0;
    }

    public int GetSourceRefCount(int targetUnit, string statusKey, int sourceUnit)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return 0;
        if (!_entries.TryGetValue((targetUnit, statusKey.Trim()), out var sources))
            return 0;
        return sources.TryGetValue(sourceUnit, out var source) ? source.RefCount : 0;
    }

    public int GetActiveSourceCount(int targetUnit, string statusKey)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return 0;
        return _entries.TryGetValue((targetUnit, statusKey.Trim()), out var sources) ? sources.Count : 0;
    }

    public int GetTotalRefCount(int targetUnit, string statusKey)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return 0;
        if (!_entries.TryGetValue((targetUnit, statusKey.Trim()), out var sources))
            return 0;
        // This is the plain sum of RefCount, unlike AggregatedStacks, which also weighs Stacks.
        var total = 0;
        foreach (var source in sources.Values)
            total += source.RefCount;
        return total;
    }

    public BattleStatusVisualSummary? GetSummary(int targetUnit, string statusKey)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return null;

        var normalized = statusKey.Trim();
        if (!_entries.TryGetValue((targetUnit, normalized), out var sources) || sources.Count == 0)
            return null;

        return BuildSummary(targetUnit, normalized, sources);
    }

    public IReadOnlyList<BattleStatusVisualSummary> GetUnitSummaries(int targetUnit)
    {
        if (targetUnit == 0 || _entries.Count == 0)
            return Array.Empty<BattleStatusVisualSummary>();

        // This scans every entry, keeps those for the target, and sorts them by status key with
        // ordinal comparison so the order is stable.
        return _entries
            .Where(pair => pair.Key.targetUnit == targetUnit && pair.Value.Count > 0)
            .OrderBy(pair => pair.Key.statusKey, StringComparer.Ordinal)
            .Select(pair => BuildSummary(pair.Key.targetUnit, pair.Key.statusKey, pair.Value))
            .ToArray();
    }

    /// <summary>
    /// 公共 Add 路径（Acquire / RefreshSource 共用）。
    /// incrementIfExists 决定已存在的来源是否增加引用计数。
    /// </summary>
    private BattleMultiSourceMutationResult MutateAdd(
        int targetUnit,
        string statusKey,
        int sourceUnit,
        int stacks,
        int remainingTurns,
        bool isPermanent,
        bool showRedDot,
        string? label,
        bool incrementIfExists)
    {
        if (targetUnit == 0 || string.IsNullOrWhiteSpace(statusKey))
            return default;

        var normalized = statusKey.Trim();
        var key = (targetUnit, normalized);
        // This is read before any insert, so the second result flag is true only when this add
        // made the status present.
        var wasActive = _entries.TryGetValue(key, out var existing) && existing.Count > 0;

        // When the lookup fails, existing is null, and a new inner dictionary is stored before the
        // source is added.
        if (existing == null)
        {
            existing = new Dictionary<int, SourceState>();
            _entries[key] = existing;
        }

        // Negative stacks or turns become 0.
        var normalizedStacks = Math.Max(0, stacks);
        var normalizedTurns = Math.Max(0, remainingTurns);
        // This fallback is used only for a new source; an existing source keeps its old label when
        // the given label is blank.
        var effectiveLabel = string.IsNullOrWhiteSpace(label) ? normalized : label!.Trim();

        if (existing.TryGetValue(sourceUnit, out var state))
        {
            if (incrementIfExists)
                state.RefCount += 1;
            // 视为"该来源仍然维持效果"，以最新的层数/回合覆盖该来源的字段。
            state.Stacks = normalizedStacks;
            state.RemainingTurns = normalizedTurns;
            state.IsPermanent = isPermanent;
            state.ShowRedDot = showRedDot;
            if (!string.IsNullOrWhiteSpace(label))
                state.Label = label!.Trim();
            // Every add, refresh included, marks this source as the latest, so its label wins in
            // BuildSummary.
            state.OrderSeq = ++_nextOrderSeq;
        }
        else
        {
            existing[sourceUnit] = new SourceState
            {
                RefCount = 1,
                Stacks = normalizedStacks,
                RemainingTurns = normalizedTurns,
                IsPermanent = isPermanent,
                ShowRedDot = showRedDot,
                Label = effectiveLabel,
                OrderSeq = ++_nextOrderSeq
            };
        }

        // This is read back from the dictionary so both the existing and the new branch report the
        // same way.
        var sourceAfter = existing[sourceUnit].RefCount;
        var summary = BuildSummary(targetUnit, normalized, existing);

        return new BattleMultiSourceMutationResult(
            true,
            !wasActive,
            false,
            true,
            sourceAfter,
            summary.ActiveSourceCount,
            summary.TotalRefCount,
            summary);
    }

    /// <summary>
    /// 摘要合并规则：
    /// - RefCount 求和；AggregatedStacks 为各来源 max(RefCount, Stacks) 之和；RemainingTurns 取最大剩余；
    /// - IsPermanent / ShowRedDot 为 OR —— 任一来源要求就亮起；
    /// - Label 取 OrderSeq 最大（最近授予）且非空的来源标签，全部为空时回落到 statusKey；
    /// - 各来源按 SourceUnit 升序输出 Sources，便于 UI 排队/绘图。
    /// </summary>
    private static BattleStatusVisualSummary BuildSummary(
        int targetUnit,
        string statusKey,
        Dictionary<int, SourceState> sources)
    {
        var totalRef = 0;
        // Each source adds max(RefCount, Stacks). For example, A with RefCount 2 and Stacks 1 adds
        // 2, and B with RefCount 1 and Stacks 3 adds 3, for 5 in total.
        var totalStackChip = 0;   // 一个来源 3 层算作 3 颗红点
        var maxRemaining = 0;
        var anyPermanent = false;
        var anyRedDot = false;

        // 标签沿用"最近一次授予"的来源标签（Dictionary 枚举顺序是未定义的，
        // 必须用 OrderSeq 显式选最近那条）；若全部来源 Label 为空则回落到 statusKey 本身。
        var defaultLabel = statusKey;
        // Starting at long.MinValue lets any sequence number win the first comparison.
        var bestLabelSeq = long.MinValue;

        var entries = new List<BattleStatusSourceEntry>(sources.Count);
        // 按 SourceUnit 升序保证输出稳定，便于 UI 排队/绘图与测试断言。
        foreach (var pair in sources.OrderBy(p => p.Key))
        {
            var source = pair.Value;
            totalRef += source.RefCount;
            totalStackChip += Math.Max(source.RefCount, source.Stacks);
            if (source.RemainingTurns > maxRemaining)
                maxRemaining = source.RemainingTurns;
            if (source.IsPermanent)
                anyPermanent = true;
            if (source.ShowRedDot)
                anyRedDot = true;
            // Blank labels are skipped, so an older source's label can win over a newer source
            // whose label is blank.
            if (source.OrderSeq >= bestLabelSeq && !string.IsNullOrWhiteSpace(source.Label))
            {
                bestLabelSeq = source.OrderSeq;
                defaultLabel = source.Label;
            }

            entries.Add(new BattleStatusSourceEntry(
                TargetUnit: targetUnit,
                StatusKey: statusKey,
                SourceUnit: pair.Key,
                RefCount: source.RefCount,
                Stacks: source.Stacks,
                RemainingTurns: source.RemainingTurns,
                IsPermanent: source.IsPermanent,
                ShowRedDot: source.ShowRedDot,
                Label: source.Label));
        }

        return new BattleStatusVisualSummary(
            TargetUnit: targetUnit,
            StatusKey: statusKey,
            Label: defaultLabel,
            ActiveSourceCount: sources.Count,
            TotalRefCount: totalRef,
            AggregatedStacks: totalStackChip,
            MaxRemainingTurns: maxRemaining,
            IsPermanent: anyPermanent,
            ShowRedDot: anyRedDot,
            Sources: entries);
    }
}
