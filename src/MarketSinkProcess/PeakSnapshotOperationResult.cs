using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 峰值定格快照系统的操作执行结果及返回值模型。
/// </summary>
public sealed record PeakSnapshotOperationResult(
    bool Success,
    int OpsSinceLock,
    bool CanSnapshot,
    bool HasLockedPeak,
    IReadOnlyDictionary<string, double> ActiveAttributes,
    IReadOnlyDictionary<string, double>? LockedPeakSnapshot,
    double ActiveScore,
    double LockedPeakScore,
    string? ErrorCode = null,
    string? ErrorMessage = null);
