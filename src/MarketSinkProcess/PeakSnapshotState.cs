using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 洗炼系统峰值追踪与快照状态 DTO。
/// 用于追踪实例的当前属性与峰值定格历史，可与实例的 InstanceJson 相互转换。
/// </summary>
public sealed class PeakSnapshotState
{
    /// <summary>
    /// 自上次定格或初始状态以来已洗炼的总条数/次数。
    /// 默认峰值快照间隔 X = 10，当 OpsSinceLock >= X 时解锁定格权力。
    /// </summary>
    [JsonPropertyName("ops_since_lock")]
    public int OpsSinceLock { get; set; }

    /// <summary>
    /// 是否满足解锁定格权力条件（OpsSinceLock >= X）。
    /// </summary>
    [JsonPropertyName("can_snapshot")]
    public bool CanSnapshot { get; set; }

    /// <summary>
    /// 该实例历史累计洗炼并计数的次数。
    /// </summary>
    [JsonPropertyName("total_ops_count")]
    public int TotalOpsCount { get; set; }

    /// <summary>
    /// 該物理實例歷史累計發生回退定格的次數。
    /// </summary>
    [JsonPropertyName("rollback_count")]
    public int RollbackCount { get; set; }

    /// <summary>
    /// 已定格锁定的历史峰值属性快照集合（如 {"atk": 45.2, "spd": 38.5, "crit": 12.0}）。
    /// </summary>
    [JsonPropertyName("locked_peak_snapshot")]
    public Dictionary<string, double>? LockedPeakSnapshot { get; set; }

    /// <summary>
    /// 已定格锁定峰值属性的总和评价分。
    /// </summary>
    [JsonPropertyName("locked_peak_score")]
    public double LockedPeakScore { get; set; }

    /// <summary>
    /// 指示当前实例是否已拥有有效的峰值定格快照。
    /// </summary>
    public bool HasLockedSnapshot => LockedPeakSnapshot is not null && LockedPeakSnapshot.Count > 0;

    /// <summary>
    /// 峰值定格的那一刻的时间戳。
    /// </summary>
    [JsonPropertyName("locked_at_utc")]
    public DateTimeOffset? LockedAtUtc { get; set; }

    /// <summary>
    /// 支持不同小游戏映射业务属性的系统类型。
    /// </summary>
    [JsonPropertyName("system_kind")]
    public PeakSnapshotSystemKind SystemKind { get; set; } = PeakSnapshotSystemKind.WhiteStatReforge;

    /// <summary>
    /// 当前该实例上最新、正在流转使用的业务属性字典。
    /// </summary>
    [JsonPropertyName("current_attributes")]
    public Dictionary<string, double> CurrentAttributes { get; set; } = new(StringComparer.Ordinal);
}
