/*
 * Tracks how many attribute-changing operations an instance has had and, once a threshold is
 * reached, grants a permission to lock the current attributes as a peak snapshot that can later be
 * restored. RecordOperation, LockCurrentAsPeak and RollbackToPeak all mutate a caller-owned
 * PeakSnapshotState and report the outcome as a PeakSnapshotOperationResult, whose dictionaries
 * are fresh copies on success. The state is meant to travel inside an instance's JSON text:
 * ParseFromInstanceJson builds it, the operations change it, and WriteStateToInstanceJson merges
 * it back into the same JSON while keeping unrelated properties. Scores everywhere come from
 * ComputeAttributeScore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 抽象水印定格与锁定快照机制守卫。
/// </summary>
public static class PeakSnapshotGuard
{
    /// <summary>
    /// 定格权力解锁所需的默认间隔阈值 X。
    /// </summary>
    public const int DefaultSnapshotIntervalX = 10;

    /// <summary>
    /// 存储于 InstanceJson 中的自动定格操作计数属性键。
    /// </summary>
    public const string JsonKeyOpsSinceLock = "ops_since_lock";

    /// <summary>
    /// 存储于 InstanceJson 中的快照锁定状态属性键。
    /// </summary>
    public const string JsonKeyCanSnapshot = "can_snapshot";

    /// <summary>
    /// 存储于 InstanceJson 中的锁定峰值属性键。
    /// </summary>
    public const string JsonKeyLockedPeakSnapshot = "locked_peak_snapshot";

    /// <summary>
    /// 存储于 InstanceJson 中的当前属性字典属性键。
    /// </summary>
    public const string JsonKeyCurrentAttributes = "current_attributes";

    /// <summary>
    /// 存储于 InstanceJson 中的历史累计操作次数键。
    /// </summary>
    public const string JsonKeyTotalOpsCount = "total_ops_count";

    /// <summary>
    /// 存储于 InstanceJson 中的历史累计回退次数键。
    /// </summary>
    public const string JsonKeyRollbackCount = "rollback_count";

    /// <summary>
    /// 记录一次属性变化操作（如洗炼），累加操作步数。
    /// 当操作步数 >= X (透传参数，默认 10)，权力 CanSnapshot 变为 true。
    /// </summary>
    /// <param name="state">目标峰值追踪状态。</param>
    /// <param name="newlyRolledAttributes">本次操作后的全量新属性映射。</param>
    /// <param name="intervalX">定格权力解锁所需的操作间隔阈值，默认为 10。</param>
    /// <returns>操作结果。</returns>
    public static PeakSnapshotOperationResult RecordOperation(PeakSnapshotState state, IReadOnlyDictionary<string, double> newlyRolledAttributes, int intervalX = DefaultSnapshotIntervalX)
    {
        ArgumentNullException.ThrowIfNull(state);
        ArgumentNullException.ThrowIfNull(newlyRolledAttributes);

        // A zero or negative interval is clamped to 1, so every call unlocks the permission; for
        // example intervalX 0 gives x 1, and the first call takes OpsSinceLock to 1, which is >=
        // 1.
        var x = Math.Max(1, intervalX);
        // OpsSinceLock keeps growing past the threshold, and CanSnapshot is never cleared here,
        // only by LockCurrentAsPeak. With x 10, the tenth call sets CanSnapshot and the eleventh
        // leaves it true with a count of 11.
        state.OpsSinceLock += 1;
        state.TotalOpsCount += 1;

        if (state.OpsSinceLock >= x)
        {
            state.CanSnapshot = true;
        }

        // The whole map is replaced rather than merged, and it is copied, so later changes to the
        // caller's dictionary do not reach the state.
        state.CurrentAttributes = new Dictionary<string, double>(newlyRolledAttributes, StringComparer.Ordinal);

        var currentScore = ComputeAttributeScore(state.CurrentAttributes);
        return new PeakSnapshotOperationResult(
            Success: true,
            OpsSinceLock: state.OpsSinceLock,
            CanSnapshot: state.CanSnapshot,
            HasLockedPeak: state.HasLockedSnapshot,
            ActiveAttributes: new Dictionary<string, double>(state.CurrentAttributes, StringComparer.Ordinal),
            LockedPeakSnapshot: state.LockedPeakSnapshot is not null ? new Dictionary<string, double>(state.LockedPeakSnapshot, StringComparer.Ordinal) : null,
            ActiveScore: currentScore,
            LockedPeakScore: state.LockedPeakScore);
    }

    /// <summary>
    /// 执行"定格峰值快照"操作。检验当前是否已拥有定格权力 (CanSnapshot == true)。
    /// 通过后，将当前属性定格保存为历史峰值锁定快照，并重置系统计数及失效已用定格权力。
    /// 条件不满足时返回带错误码的失败结果。
    /// </summary>
    /// <param name="state">目标峰值追踪状态。</param>
    /// <returns>操作结果。</returns>
    public static PeakSnapshotOperationResult LockCurrentAsPeak(PeakSnapshotState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        // Permission is checked before emptiness, so a state that has neither permission nor
        // attributes reports MK_PEAK_SNAPSHOT_NOT_READY.
        if (!state.CanSnapshot)
        {
            return new PeakSnapshotOperationResult(
                Success: false,
                OpsSinceLock: state.OpsSinceLock,
                CanSnapshot: false,
                HasLockedPeak: state.HasLockedSnapshot,
                ActiveAttributes: state.CurrentAttributes,
                LockedPeakSnapshot: state.LockedPeakSnapshot,
                ActiveScore: ComputeAttributeScore(state.CurrentAttributes),
                LockedPeakScore: state.LockedPeakScore,
                ErrorCode: "MK_PEAK_SNAPSHOT_NOT_READY",
                ErrorMessage: $"当前洗炼累计次数 ({state.OpsSinceLock}) 尚未点亮定格按钮 (can_snapshot=false)，无法执行峰值定格。");
        }

        // Attributes can be empty after parsing JSON that lacks current_attributes. This failure
        // leaves CanSnapshot and OpsSinceLock untouched, so the permission is kept.
        if (state.CurrentAttributes.Count == 0)
        {
            return new PeakSnapshotOperationResult(
                Success: false,
                OpsSinceLock: state.OpsSinceLock,
                CanSnapshot: state.CanSnapshot,
                HasLockedPeak: state.HasLockedSnapshot,
                ActiveAttributes: state.CurrentAttributes,
                LockedPeakSnapshot: state.LockedPeakSnapshot,
                ActiveScore: 0.0,
                LockedPeakScore: state.LockedPeakScore,
                ErrorCode: "MK_PEAK_EMPTY_ATTRIBUTES",
                ErrorMessage: "当前实例无可定格的有效属性数据。");
        }

        // The snapshot is an independent copy, so later edits to CurrentAttributes, including
        // in-place writes, do not alter the locked peak.
        state.LockedPeakSnapshot = new Dictionary<string, double>(state.CurrentAttributes, StringComparer.Ordinal);
        state.LockedPeakScore = ComputeAttributeScore(state.LockedPeakSnapshot);
        // The JSON methods in this class neither read nor write LockedAtUtc, so it lives only on
        // the in-memory state.
        state.LockedAtUtc = DateTimeOffset.UtcNow;

        // 消耗定格权力并重置计数
        state.CanSnapshot = false;
        // After the reset, another x RecordOperation calls are needed before the next lock;
        // TotalOpsCount is not reset.
        state.OpsSinceLock = 0;

        // ActiveScore equals LockedPeakScore because the current attributes were just copied into
        // the snapshot.
        return new PeakSnapshotOperationResult(
            Success: true,
            OpsSinceLock: state.OpsSinceLock,
            CanSnapshot: state.CanSnapshot,
            HasLockedPeak: true,
            ActiveAttributes: new Dictionary<string, double>(state.CurrentAttributes, StringComparer.Ordinal),
            LockedPeakSnapshot: new Dictionary<string, double>(state.LockedPeakSnapshot, StringComparer.Ordinal),
            ActiveScore: state.LockedPeakScore,
            LockedPeakScore: state.LockedPeakScore);
    }

    /// <summary>
    /// 执行"回退历史峰值"操作。若拥有有效的历史峰值定格快照，
    /// 则直接将系统中的当前属性覆盖为该历史值，自动记录回退次数但不清空已用定格权力。
    /// 没有快照时返回带错误码的失败结果。
    /// </summary>
    /// <param name="state">目标峰值追踪状态。</param>
    /// <returns>操作结果。</returns>
    public static PeakSnapshotOperationResult RollbackToPeak(PeakSnapshotState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        // The same test as HasLockedSnapshot, so an empty snapshot dictionary counts as none.
        if (state.LockedPeakSnapshot is null || state.LockedPeakSnapshot.Count == 0)
        {
            return new PeakSnapshotOperationResult(
                Success: false,
                OpsSinceLock: state.OpsSinceLock,
                CanSnapshot: state.CanSnapshot,
                HasLockedPeak: false,
                ActiveAttributes: state.CurrentAttributes,
                LockedPeakSnapshot: null,
                ActiveScore: ComputeAttributeScore(state.CurrentAttributes),
                LockedPeakScore: 0.0,
                ErrorCode: "MK_PEAK_NO_SNAPSHOT_TO_ROLLBACK",
                ErrorMessage: "当前尚未保存任何峰值定格快照 (locked_peak_snapshot 为空)，无法执行回退。");
        }

        // Rollback leaves OpsSinceLock and CanSnapshot as they were, so a held permission survives
        // and the count continues from its value.
        state.CurrentAttributes = new Dictionary<string, double>(state.LockedPeakSnapshot, StringComparer.Ordinal);
        state.RollbackCount += 1;

        var rolledScore = ComputeAttributeScore(state.CurrentAttributes);
        return new PeakSnapshotOperationResult(
            Success: true,
            OpsSinceLock: state.OpsSinceLock,
            CanSnapshot: state.CanSnapshot,
            HasLockedPeak: true,
            ActiveAttributes: new Dictionary<string, double>(state.CurrentAttributes, StringComparer.Ordinal),
            LockedPeakSnapshot: new Dictionary<string, double>(state.LockedPeakSnapshot, StringComparer.Ordinal),
            ActiveScore: rolledScore,
            LockedPeakScore: state.LockedPeakScore);
    }

    /// <summary>
    /// 从外部游戏实例的 InstanceJson 字符串中解析快照追踪状态。
    /// 采用容错解析，JSON 残缺或非法时返回已解析出的部分或默认状态。
    /// </summary>
    /// <param name="instanceJson">原始的 InstanceJson 字符串。</param>
    /// <param name="defaultSystem">写入结果状态的系统类型。</param>
    /// <returns>解析出的追踪状态。</returns>
    public static PeakSnapshotState ParseFromInstanceJson(string? instanceJson, PeakSnapshotSystemKind defaultSystem = PeakSnapshotSystemKind.WhiteStatReforge)
    {
        // SystemKind always comes from the parameter; the JSON is never consulted for it.
        var state = new PeakSnapshotState
        {
            SystemKind = defaultSystem
        };

        // Null, empty or whitespace input yields the default state with zero counters and empty
        // attributes.
        if (string.IsNullOrWhiteSpace(instanceJson))
            return state;

        try
        {
            // Text that is the JSON literal null yields a null node and returns the default state;
            // a root that is not an object makes AsObject throw, which the catch turns into the
            // default state.
            var node = JsonNode.Parse(instanceJson)?.AsObject();
            if (node is null) return state;

            // GetValue throws when the value does not convert to the requested type, for example a
            // fractional number for an int field. Fields are read in order, so a bad value keeps
            // everything read before it and drops everything after; a bad can_snapshot keeps
            // ops_since_lock but loses the counts and dictionaries.
            if (node.TryGetPropertyValue(JsonKeyOpsSinceLock, out var opsNode) && opsNode is not null)
                state.OpsSinceLock = opsNode.GetValue<int>();

            if (node.TryGetPropertyValue(JsonKeyCanSnapshot, out var canNode) && canNode is not null)
                state.CanSnapshot = canNode.GetValue<bool>();

            if (node.TryGetPropertyValue(JsonKeyTotalOpsCount, out var totalOpsNode) && totalOpsNode is not null)
                state.TotalOpsCount = totalOpsNode.GetValue<int>();

            if (node.TryGetPropertyValue(JsonKeyRollbackCount, out var rollbackNode) && rollbackNode is not null)
                state.RollbackCount = rollbackNode.GetValue<int>();

            if (node.TryGetPropertyValue(JsonKeyCurrentAttributes, out var attrsNode) && attrsNode is JsonObject attrsObject)
            {
                foreach (var kv in attrsObject)
                {
                    // Each value is tested through its text, so an entry that does not parse as a
                    // double is skipped on its own instead of aborting the whole parse.
                    if (kv.Value is not null && double.TryParse(kv.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
                    {
                        state.CurrentAttributes[kv.Key] = val;
                    }
                }
            }

            if (node.TryGetPropertyValue(JsonKeyLockedPeakSnapshot, out var peakNode) && peakNode is JsonObject peaksObject)
            {
                var peakDict = new Dictionary<string, double>(StringComparer.Ordinal);
                foreach (var kv in peaksObject)
                {
                    if (kv.Value is not null && double.TryParse(kv.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
                    {
                        peakDict[kv.Key] = val;
                    }
                }
                // An empty or fully unparseable snapshot object leaves LockedPeakSnapshot null and
                // the score 0. The score is recomputed from the values, so any stored
                // locked_peak_score is not used.
                if (peakDict.Count > 0)
                {
                    state.LockedPeakSnapshot = peakDict;
                    state.LockedPeakScore = ComputeAttributeScore(peakDict);
                }
            }
        }
        catch
        {
            // 容错处理，JSON 损坏则保留已解析的状态
        }

        return state;
    }

    /// <summary>
    /// 将峰值定格追踪状态序列化合并回外部游戏实例的 InstanceJson。
    /// 会在保持 original InstanceJson 其他业务私有字段不受影响的前提下，平滑注入/更新洗炼专属追踪状态。
    /// </summary>
    /// <param name="originalJson">原始的 JSON 字符串（若为空则新建 JsonObject）。</param>
    /// <param name="state">持久化追踪状态对象。</param>
    /// <returns>合并更新并序列化后的 JSON 字符串。</returns>
    public static string WriteStateToInstanceJson(string? originalJson, PeakSnapshotState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        JsonObject node;
        try
        {
            // Invalid JSON or a non-object root falls back to a new object, which discards the
            // original content.
            node = string.IsNullOrWhiteSpace(originalJson)
                ? new JsonObject()
                : JsonNode.Parse(originalJson)?.AsObject() ?? new JsonObject();
        }
        catch
        {
            node = new JsonObject();
        }

        // The indexer adds or overwrites only these keys; other properties already in the object
        // are kept.
        node[JsonKeyOpsSinceLock] = state.OpsSinceLock;
        node[JsonKeyCanSnapshot] = state.CanSnapshot;
        node[JsonKeyTotalOpsCount] = state.TotalOpsCount;
        node[JsonKeyRollbackCount] = state.RollbackCount;

        var attrsObj = new JsonObject();
        foreach (var kv in state.CurrentAttributes)
        {
            var key = kv.Key;
            var value = kv.Value;
            // Root-level copies are written after the four counters, so an attribute with the same
            // name as a counter key replaces that counter at the root. Root keys from earlier
            // writes whose attribute is no longer present are not removed.
            attrsObj[key] = value;

            // 同步写入根节点的同名顶级字段
            node[key] = value;
        }
        // current_attributes is always written, as an empty object when there are no attributes.
        node[JsonKeyCurrentAttributes] = attrsObj;

        // Without a snapshot, any locked_peak_snapshot and locked_peak_score already in the
        // original JSON are left in place, so a later parse would read that older snapshot back.
        if (state.LockedPeakSnapshot is not null && state.LockedPeakSnapshot.Count > 0)
        {
            var peakObj = new JsonObject();
            foreach (var kv in state.LockedPeakSnapshot)
            {
                var key = kv.Key;
                var value = kv.Value;
                peakObj[key] = value;
            }
            node[JsonKeyLockedPeakSnapshot] = peakObj;
            node["locked_peak_score"] = state.LockedPeakScore;
        }

        return node.ToJsonString();
    }

    /// <summary>
    /// 通用的属性评分公式（各属性值求和，保留两位小数）。
    /// </summary>
    /// <param name="attributes">属性字典。</param>
    /// <returns>评分。</returns>
    public static double ComputeAttributeScore(IReadOnlyDictionary<string, double>? attributes)
    {
        // Null or empty input scores 0, which LockCurrentAsPeak and ParseFromInstanceJson rely on
        // for missing data.
        if (attributes is null || attributes.Count == 0)
            return 0.0;

        double sum = 0.0;
        foreach (var val in attributes.Values)
            sum += val;

        // The sum is rounded to two places with midpoints away from zero; 0.125 becomes 0.13, and
        // 45.2 + 38.5 + 12.0 gives 95.7.
        return Math.Round(sum, 2, MidpointRounding.AwayFromZero);
    }
}
