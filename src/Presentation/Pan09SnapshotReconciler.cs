/*
 * Tracks the latest authoritative visual state of one battle and decides, for each incoming
 * snapshot, whether to reject it, treat it as a legacy boss-phase-only update, or replace all five
 * tracked groups and the battle environment at once. Reconcile checks battle identity first, then
 * completeness, then ordering by action sequence with snapshot timing as the tiebreak. Only after
 * every check passes does it build fresh keyed maps and swap them in. The stored battle id, last
 * sequence and last timing persist between calls and act as the ordering cursor; BeginBattle and
 * Reset clear it. Accepted full results carry a diff of removed keys and complete replacement
 * lists for the caller to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 全量权威快照 reconcile 协调器。
/// 对齐 L1 <c>BATTLE_INTERACTION_REQUIREMENTS.md</c> §2.1 契约：
/// <list type="bullet">
///   <item><description>全量权威快照 = <see cref="BattleVisualSnapshotDto.IsFull"/> 为非空且 true</description></item>
///   <item><description><see cref="BattleVisualSnapshotDto.AuthoritativeActionSeq"/> 解析后必须非递减（等于相同 seq 则要求同一 <see cref="BattleVisualSnapshotDto.SnapshotTiming"/> 已应用，否则视为 stale）</description></item>
///   <item><description>五维覆盖：stance / school gauge / boss phase / active mark / buff badge</description></item>
///   <item><description>与本场不一致（<c>battleId</c> 不匹配）必须拒收，禁止跨战残留</description></item>
///   <item><description>legacy（缺 <c>IsFull</c>）依旧可仅覆盖 <c>BossPhases</c>，保向后兼容</description></item>
/// </list>
/// 本类仅负责 Application 子集状态管理与判定，产出 <see cref="Pan09SnapshotApplyResult"/>；
/// 调用方（观战访问层）据此覆写 L0 <c>SceneDynamicPatchContract</c> 与 HUD 快照。
/// 纯函数边界：本类无 glTF 依赖、无 DOM、无异步，可单测。
/// </summary>
public sealed class Pan09SnapshotReconciler
{
    /// <summary>
    /// Keyed by unit number. Entries for unit 0 never enter this map or the boss-phase map. These
    /// dictionary instances are never reassigned, so the read-only views exposed below always
    /// reflect current state.
    /// </summary>
    private readonly Dictionary<int, BattleUnitStanceSnapshotDto> _unitStances = new();
    /// <summary>
    /// Gauge and mark keys are normalized by BuildGaugeKey and BuildMarkKey. DTOs that differ only
    /// in casing, whitespace or, in jiuli modes, resource id therefore share one entry, and the
    /// later one wins.
    /// </summary>
    private readonly Dictionary<Pan09SchoolGaugeKey, BattleSchoolGaugeSnapshotDto> _schoolGauges = new();
    private readonly Dictionary<int, BattleBossPhaseSnapshotDto> _bossPhases = new();
    private readonly Dictionary<Pan09ActiveMarkKey, BattleActiveMarkSnapshotDto> _activeMarks = new();
    private readonly Dictionary<Pan09BuffBadgeKey, BattleBuffBadgeSnapshotDto> _buffBadges = new();
    private BattleEnvSnapshotDto? _battleEnv;
    private string? _currentBattleId;
    /// <summary>
    /// Together with _lastAppliedTiming this forms the ordering cursor for full snapshots. A full
    /// snapshot without a sequence leaves this value unchanged but still overwrites the timing.
    /// </summary>
    private long? _lastAppliedActionSeq;
    private string? _lastAppliedTiming;

    /// <summary>当前本场 battleId（已应用全量后为非空）。</summary>
    public string? CurrentBattleId => _currentBattleId;

    /// <summary>最近一次应用成功的 action seq（null 表示未应用过 full snapshot）。</summary>
    public long? LastAppliedActionSeq => _lastAppliedActionSeq;

    /// <summary>最近一次应用成功的 snapshot_timing 规范化字符串。</summary>
    public string? LastAppliedTiming => _lastAppliedTiming;

    /// <summary>本场内已接受的 full snapshot 次数（诊断）。</summary>
    public int AppliedFullCount { get; private set; }

    /// <summary>legacy partial 覆盖次数（诊断：确认不会把 legacy 当 full 误应用）。</summary>
    public int AppliedLegacyCount { get; private set; }

    /// <summary>因上下文不一致 / 时序回退被拒收的次数（诊断）。</summary>
    public int RejectedCount { get; private set; }

    /// <summary>当前累计 stances（只读视图）。</summary>
    public IReadOnlyDictionary<int, BattleUnitStanceSnapshotDto> UnitStances => _unitStances;

    /// <summary>当前累计 school gauges（只读视图）。</summary>
    public IReadOnlyDictionary<Pan09SchoolGaugeKey, BattleSchoolGaugeSnapshotDto> SchoolGauges => _schoolGauges;

    /// <summary>当前累计 boss phases（只读视图）。</summary>
    public IReadOnlyDictionary<int, BattleBossPhaseSnapshotDto> BossPhases => _bossPhases;

    /// <summary>当前累计 active marks（只读视图）。</summary>
    public IReadOnlyDictionary<Pan09ActiveMarkKey, BattleActiveMarkSnapshotDto> ActiveMarks => _activeMarks;

    /// <summary>当前累计 buff badges（只读视图）。</summary>
    public IReadOnlyDictionary<Pan09BuffBadgeKey, BattleBuffBadgeSnapshotDto> BuffBadges => _buffBadges;

    /// <summary>当前 battle env（最近一次 full snapshot 中的快照）。</summary>
    public BattleEnvSnapshotDto? BattleEnv => _battleEnv;

    /// <summary>
    /// 显式开启一场战斗（比如 battle joined 事件）：清空 tracked state，允许下一次 full 快照成为起点。
    /// 若调用方未调用，首次 full 快照会自然成为起点。
    /// </summary>
    public void BeginBattle(string? battleId)
    {
        // The counters are not reset here, so AppliedFullCount, AppliedLegacyCount and
        // RejectedCount accumulate across battles.
        ClearTrackedCollections();
        // A blank id leaves the battle unbound. The next snapshot that carries an id then adopts
        // it instead of being checked against it.
        _currentBattleId = string.IsNullOrWhiteSpace(battleId) ? null : battleId.Trim();
        _lastAppliedActionSeq = null;
        _lastAppliedTiming = null;
    }

    /// <summary>
    /// 显式重置：用于断线重连后等需从服务端重新拉取的场景。
    /// </summary>
    public void Reset()
    {
        // Unlike BeginBattle, the id is always cleared, so a snapshot from any battle is accepted
        // next.
        ClearTrackedCollections();
        _currentBattleId = null;
        _lastAppliedActionSeq = null;
        _lastAppliedTiming = null;
    }

    /// <summary>
    /// 判定快照是否属于"全量权威"候选（仅看字段完整度，不看上下文）。
    /// 调用方可能先用本方法决定是否走 full 流程，再用 <see cref="Reconcile"/> 完整核验。
    /// </summary>
    public static bool IsValidFullSnapshot(BattleVisualSnapshotDto snapshot, out Pan09SnapshotRejectReason rejectReason)
    {
        if (snapshot == null)
        {
            rejectReason = Pan09SnapshotRejectReason.NullSnapshot;
            return false;
        }

        // All five collections must be present, but any of them may be empty. An empty list is
        // valid and makes Reconcile remove every tracked key of that group.
        if (snapshot.UnitStances == null
            || snapshot.SchoolGauges == null
            || snapshot.BossPhases == null
            || snapshot.ActiveMarks == null
            || snapshot.BuffBadges == null)
        {
            rejectReason = Pan09SnapshotRejectReason.NullCollectionInFullSnapshot;
            return false;
        }

        if (snapshot.BattleEnv == null)
        {
            rejectReason = Pan09SnapshotRejectReason.NullBattleEnvInFullSnapshot;
            return false;
        }

        rejectReason = Pan09SnapshotRejectReason.None;
        return true;
    }

    /// <summary>
    /// 获取 snapshot_timing 的内部排序权重。
    /// 未识别或空串返回 0（视为最低；不会影响已知时序比较，因为 seq 仍会先行区分）。
    /// </summary>
    public static int GetTimingRank(string? snapshotTiming)
    {
        // Blank and unrecognized values share rank 0 with "start", so at an equal sequence they
        // count as the same timing as "start".
        if (string.IsNullOrWhiteSpace(snapshotTiming)) return 0;
        // Matching ignores case and surrounding whitespace: " After_Action " ranks 3.
        var t = snapshotTiming.Trim().ToLowerInvariant();
        return t switch
        {
            "start" => 0,
            "before_action" => 1,
            "sync" => 2,
            "after_action" => 3,
            "resume" => 4,
            _ => 0,
        };
    }

    /// <summary>
    /// 主入口：对一条已到达的 <see cref="BattleVisualSnapshotDto"/> 做 reconcile。
    /// 1. 非 full：legacy partial，仅回报 boss_phases 中 <c>UnitNumber != 0</c> 的条目供调用方覆盖。
    /// 2. full 路径：在临时副本上完成全量替换与 seq 校验通过后，**才**整体提交状态，杜绝半截覆写；
    ///    任一步骤失败都不会污染 L1 状态机与 L0 合同（QC: 原子性）。
    /// 返回值 <see cref="Pan09SnapshotApplyResult.ShouldClearMissingGroups"/> 恒等于
    /// <c>mode == Pan09SnapshotApplyMode.FullAtomic &amp;&amp; accepted</c>；<c>legacy</c>/<c>rejected</c> 均为 <c>false</c>。
    /// </summary>
    public Pan09SnapshotApplyResult Reconcile(BattleVisualSnapshotDto? snapshot)
    {
        if (snapshot == null)
        {
            return Reject(Pan09SnapshotRejectReason.NullSnapshot, "snapshot is null", null, null, null);
        }

        // Blank ids and timings become null, so they take no part in the mismatch check and are
        // never stored as text.
        var incomingBattleId = string.IsNullOrWhiteSpace(snapshot.BattleId) ? null : snapshot.BattleId.Trim();
        var incomingTiming = string.IsNullOrWhiteSpace(snapshot.SnapshotTiming) ? null : snapshot.SnapshotTiming.Trim();

        // 0) battleId 一致性：abandon/force_reset/重开后必须 fresh；不一致时拒收
        if (!string.IsNullOrEmpty(_currentBattleId)
            && !string.IsNullOrEmpty(incomingBattleId)
            && !string.Equals(_currentBattleId, incomingBattleId, StringComparison.Ordinal))
        {
            // Reached only when both ids are non-blank and differ under ordinal comparison, so
            // "B1" and "b1" count as different battles. A snapshot with no id always passes this
            // check.
            return Reject(
                Pan09SnapshotRejectReason.CrossBattleMismatch,
                $"cross-battle snapshot rejected: current='{_currentBattleId}' incoming='{incomingBattleId}'",
                incomingBattleId,
                snapshot.AuthoritativeActionSeq,
                incomingTiming);
        }

        // 1) legacy partial：isFull 非 true，仅回报 UnitNumber != 0 的 boss_phases
        if (snapshot.IsFull != true)
        {
            // Legacy snapshots never touch the tracked collections, the sequence or the timing.
            // Only the filtered boss phases are handed back for the caller to overlay.
            var bossLegacy = snapshot.BossPhases == null
                ? Array.Empty<BattleBossPhaseSnapshotDto>()
                : snapshot.BossPhases.Where(static b => b != null && b.UnitNumber != 0).ToArray();

            // A legacy snapshot may bind the battle id but never replaces an existing one; a
            // differing id was already rejected above.
            if (!string.IsNullOrEmpty(incomingBattleId) && string.IsNullOrEmpty(_currentBattleId))
            {
                _currentBattleId = incomingBattleId;
            }

            AppliedLegacyCount++;
            return new Pan09SnapshotApplyResult(
                Accepted: true,
                Mode: Pan09SnapshotApplyMode.LegacyPartial,
                RejectReason: Pan09SnapshotRejectReason.None,
                Diagnostic: $"legacy_partial boss_phases={bossLegacy.Length}",
                SuppressTransientReplay: true,
                ShouldClearMissingGroups: false,
                BattleId: incomingBattleId ?? _currentBattleId,
                AuthoritativeActionSeq: snapshot.AuthoritativeActionSeq,
                SnapshotTiming: incomingTiming,
                Diff: null,
                LegacyBossPhases: bossLegacy);
        }

        // 2) full 快照字段完整性
        if (!IsValidFullSnapshot(snapshot, out var validation))
        {
            // The battle-id check has already run, so a cross-battle snapshot is reported as
            // CrossBattleMismatch even if it is also incomplete.
            return Reject(validation, $"full snapshot rejected: {validation}", incomingBattleId, snapshot.AuthoritativeActionSeq, incomingTiming);
        }

        // 3) seq 单调守卫（允许相等 seq 时以 timing 为第二序做权威区分：不准 timing 回退，不准重复落相同 timing+seq）
        if (snapshot.AuthoritativeActionSeq.HasValue)
        {
            // Only reached when a sequence is present. A full snapshot without one skips every
            // ordering check below and is applied.
            var incomingSeq = snapshot.AuthoritativeActionSeq.Value;
            if (incomingSeq < 0)
            {
                return Reject(
                    Pan09SnapshotRejectReason.InvalidSequence,
                    $"negative authoritative_action_seq={incomingSeq}",
                    incomingBattleId,
                    incomingSeq,
                    incomingTiming);
            }

            // The first full snapshot after BeginBattle or Reset has no cursor, so it is accepted
            // at any non-negative sequence.
            if (_lastAppliedActionSeq.HasValue)
            {
                var lastSeq = _lastAppliedActionSeq.Value;
                if (incomingSeq < lastSeq)
                {
                    return Reject(
                        Pan09SnapshotRejectReason.StaleSequence,
                        $"stale authoritative_action_seq={incomingSeq} < last={lastSeq}",
                        incomingBattleId,
                        incomingSeq,
                        incomingTiming);
                }

                // Example with last seq 5 and timing "sync" (rank 2): incoming 5 "before_action"
                // (rank 1) is stale, 5 "sync" is a duplicate, 5 "after_action" (rank 3) is
                // applied, and 6 is applied with any timing.
                if (incomingSeq == lastSeq)
                {
                    var incomingRank = GetTimingRank(incomingTiming);
                    var lastRank = GetTimingRank(_lastAppliedTiming);
                    if (incomingRank < lastRank)
                    {
                        return Reject(
                            Pan09SnapshotRejectReason.StaleSequence,
                            $"stale snapshot_timing='{incomingTiming}' (rank {incomingRank}) < last='{_lastAppliedTiming}' (rank {lastRank}) at seq={incomingSeq}",
                            incomingBattleId,
                            incomingSeq,
                            incomingTiming);
                    }

                    if (incomingRank == lastRank)
                    {
                        // 重复应用：seq+timing 完全相同且数据相同由调用方视为幂等 noop；
                        // 这里给出 dedupe reason 让观战层记日志。
                        return Reject(
                            Pan09SnapshotRejectReason.DuplicateSequence,
                            $"duplicate snapshot at battle='{incomingBattleId ?? _currentBattleId}' seq={incomingSeq} timing='{incomingTiming}'",
                            incomingBattleId,
                            incomingSeq,
                            incomingTiming);
                    }
                }
            }
        }

        // 4) 原子应用：先在临时副本上构建/替换，全部通过后才一次性写回全量状态。
        //    任一步骤异常或校验失败均不污染 _unitStances/_schoolGauges/_bossPhases/_activeMarks/_buffBadges/_battleEnv，
        //    从而保证 L1 状态机与 L0 合同保持同步。
        var nextStances = new Dictionary<int, BattleUnitStanceSnapshotDto>();
        // Null entries and unit 0 are dropped. When a unit appears twice, the later entry replaces
        // the earlier one; the same rule holds for the other groups below.
        foreach (var kv in snapshot.UnitStances)
        {
            if (kv != null && kv.UnitNumber != 0) nextStances[kv.UnitNumber] = kv;
        }

        var nextGauges = new Dictionary<Pan09SchoolGaugeKey, BattleSchoolGaugeSnapshotDto>();
        foreach (var item in snapshot.SchoolGauges)
        {
            if (item == null || item.UnitNumber == 0) continue;
            // Example: mode " JIULI_COMBO ", school "九黎" and resource "R1" give the key (unit,
            // "jiuli_combo", "jiulicheng", "").
            var key = BuildGaugeKey(item);
            nextGauges[key] = item;
        }

        var nextBosses = new Dictionary<int, BattleBossPhaseSnapshotDto>();
        foreach (var item in snapshot.BossPhases)
        {
            if (item == null || item.UnitNumber == 0) continue;
            nextBosses[item.UnitNumber] = item;
        }

        var nextMarks = new Dictionary<Pan09ActiveMarkKey, BattleActiveMarkSnapshotDto>();
        foreach (var item in snapshot.ActiveMarks)
        {
            if (item == null || item.UnitNumber == 0) continue;
            var key = BuildMarkKey(item);
            nextMarks[key] = item;
        }

        var nextBuffs = new Dictionary<Pan09BuffBadgeKey, BattleBuffBadgeSnapshotDto>();
        foreach (var item in snapshot.BuffBadges)
        {
            // Buff ids are trimmed but keep their case, so "Burn" and "burn" are separate badges.
            // Entries with a blank id are skipped.
            if (item == null || item.UnitNumber == 0 || string.IsNullOrWhiteSpace(item.BuffId)) continue;
            var key = new Pan09BuffBadgeKey(item.UnitNumber, item.BuffId.Trim());
            nextBuffs[key] = item;
        }

        // 5) 原子提交：判定成功后一次性覆盖
        var removedStances = _unitStances.Keys.Where(k => !nextStances.ContainsKey(k)).OrderBy(k => k).ToArray();
        var removedGauges = _schoolGauges.Keys.Where(k => !nextGauges.ContainsKey(k)).ToArray();
        var removedBosses = _bossPhases.Keys.Where(k => !nextBosses.ContainsKey(k)).OrderBy(k => k).ToArray();
        var removedMarks = _activeMarks.Keys.Where(k => !nextMarks.ContainsKey(k)).ToArray();
        var removedBuffs = _buffBadges.Keys.Where(k => !nextBuffs.ContainsKey(k)).ToArray();

        // Clearing and refilling keeps the same dictionary instances, so the read-only views
        // returned by the properties keep pointing at the new state.
        ReplaceDictionary(_unitStances, nextStances);
        ReplaceDictionary(_schoolGauges, nextGauges);
        ReplaceDictionary(_bossPhases, nextBosses);
        ReplaceDictionary(_activeMarks, nextMarks);
        ReplaceDictionary(_buffBadges, nextBuffs);
        // The earlier validation guarantees that the environment is non-null at this point.
        _battleEnv = snapshot.BattleEnv;
        // A full snapshot without an id keeps the current battle id.
        if (!string.IsNullOrEmpty(incomingBattleId)) _currentBattleId = incomingBattleId;
        if (snapshot.AuthoritativeActionSeq.HasValue) _lastAppliedActionSeq = snapshot.AuthoritativeActionSeq.Value;
        // The timing is overwritten even when the sequence is absent. The cursor can then pair an
        // older sequence with this snapshot's timing.
        _lastAppliedTiming = incomingTiming;
        AppliedFullCount++;

        // The upsert lists hold every entry of the new state, not only the changed ones. Together
        // with the removal arrays they let the caller rebuild each group exactly.
        var diff = new Pan09ReconcileDiff(
            removedStances,
            nextStances.Values.ToArray(),
            removedGauges,
            nextGauges.Values.ToArray(),
            removedBosses,
            nextBosses.Values.ToArray(),
            removedMarks,
            nextMarks.Values.ToArray(),
            removedBuffs,
            nextBuffs.Values.ToArray(),
            _battleEnv);

        return new Pan09SnapshotApplyResult(
            Accepted: true,
            Mode: Pan09SnapshotApplyMode.FullAtomic,
            RejectReason: Pan09SnapshotRejectReason.None,
            Diagnostic: $"full_atomic battle='{_currentBattleId}' seq={_lastAppliedActionSeq} timing='{_lastAppliedTiming}'",
            SuppressTransientReplay: true,
            ShouldClearMissingGroups: true,
            BattleId: _currentBattleId,
            AuthoritativeActionSeq: _lastAppliedActionSeq,
            SnapshotTiming: _lastAppliedTiming,
            Diff: diff,
            LegacyBossPhases: Array.Empty<BattleBossPhaseSnapshotDto>());
    }

    private Pan09SnapshotApplyResult Reject(Pan09SnapshotRejectReason reason, string diagnostic, string? battleId, long? seq, string? timing)
    {
        // Every rejection is counted, including a null snapshot. No tracked state or cursor
        // changes on this path.
        RejectedCount++;

        // The echoed battle id, sequence and timing are the incoming values, not the stored
        // cursor.
        return new Pan09SnapshotApplyResult(
            Accepted: false,
            Mode: Pan09SnapshotApplyMode.Rejected,
            RejectReason: reason,
            Diagnostic: diagnostic,
            SuppressTransientReplay: true,
            ShouldClearMissingGroups: false,
            BattleId: battleId,
            AuthoritativeActionSeq: seq,
            SnapshotTiming: timing,
            Diff: null,
            LegacyBossPhases: Array.Empty<BattleBossPhaseSnapshotDto>());
    }

    private void ClearTrackedCollections()
    {
        _unitStances.Clear();
        _schoolGauges.Clear();
        _bossPhases.Clear();
        _activeMarks.Clear();
        _buffBadges.Clear();
        _battleEnv = null;
    }

    /// <summary>
    /// Copies entries into the existing instance because the fields are readonly and exposed
    /// through live views.
    /// </summary>
    private static void ReplaceDictionary<TKey, TValue>(Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source) where TKey : notnull
    {
        target.Clear();
        foreach (var kv in source) target[kv.Key] = kv.Value;
    }

    /// <summary>
    /// gauge 的 (unit, mode, schoolKey, resourceId) 身份键。
    /// <para>jiuli 模式（<c>jiuli_combo</c> / <c>jiuli_action_count</c>）下，空或 jiuli 别名的 schoolKey 统一为
    /// <c>jiulicheng</c>，并把 <c>resourceId</c> 清空；其他模式保留按 (unit, mode, schoolKey, resourceId) 区分。
    /// </para>
    /// </summary>
    private static Pan09SchoolGaugeKey BuildGaugeKey(BattleSchoolGaugeSnapshotDto item)
    {
        // A blank mode becomes "generic". All three parts are trimmed and lower-cased before
        // keying.
        var mode = string.IsNullOrWhiteSpace(item.Mode) ? "generic" : item.Mode.Trim().ToLowerInvariant();
        var schoolKey = (item.SchoolKey ?? string.Empty).Trim().ToLowerInvariant();
        var resourceId = (item.ResourceId ?? string.Empty).Trim().ToLowerInvariant();
        var isJiuliMode = mode switch
        {
            "jiuli_combo" => true,
            "jiuli_action_count" => true,
            _ => false
        };
        if (isJiuliMode)
        {
            // In jiuli modes, other school keys are kept as given, but the resource id is always
            // dropped.
            if (string.IsNullOrEmpty(schoolKey)
                || schoolKey is "jiuli" or "jiulicheng" or "九黎" or "九黎城")
            {
                schoolKey = "jiulicheng";
            }
            resourceId = string.Empty;
        }

        return new Pan09SchoolGaugeKey(item.UnitNumber, mode, schoolKey, resourceId);
    }

    /// <summary>
    /// mark key 额外带 kind（skill / tactics / recovery），避免 skill id 与策略 id 冲突。
    /// </summary>
    private static Pan09ActiveMarkKey BuildMarkKey(BattleActiveMarkSnapshotDto item)
    {
        // A blank kind defaults to "tactics". The mark id is trimmed but stays case-sensitive, and
        // a null id keys as an empty string.
        var kind = string.IsNullOrWhiteSpace(item.Kind) ? "tactics" : item.Kind.Trim().ToLowerInvariant();
        var markId = (item.MarkId ?? string.Empty).Trim();
        return new Pan09ActiveMarkKey(item.UnitNumber, kind, markId);
    }
}
