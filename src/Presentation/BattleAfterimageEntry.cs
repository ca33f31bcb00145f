using System.Collections.Generic;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 残影条目：dash 起始帧的单位快照副本；字段边界与 BattleAfterimageEvent 表现层契约一致。
/// </summary>
public sealed class BattleAfterimageEntry
{
    /// <summary>
    /// Used as the key in ExpiredIds, so it must be unique among live entries.
    /// </summary>
    public required long Id { get; init; }

    public required int UnitId { get; init; }

    public required float X { get; init; }

    public required float Y { get; init; }

    public required float ScaleX { get; init; }

    public required float ScaleY { get; init; }

    public required int ZIndex { get; init; }

    public required BattleAfterimageStyle Style { get; init; }

    public required float InitialAlpha { get; init; }

    /// <summary>
    /// A lifetime of 0 or less paired with a positive UnitId marks an explicit stop, which is
    /// reported in FinishedTrailUnits.
    /// </summary>
    public required double LifetimeSec { get; init; }

    /// <summary>已經過秒数；调用方每帧累加。</summary>
    public double ElapsedSec { get; set; }

    /// <summary>当前纯函数 alpha。</summary>
    public float CurrentAlpha { get; set; }
}

/// <summary>
/// 残影 Tick 结果：AliveEntries = 存活条目；ExpiredIds = 本帧自然过期 id（调用方在**每帧快照里过滤掉它们**，防止 PixiJS sprite 漏删）；
/// FinishedTrailUnits = 前端应在源单位上自动回/清空的 unit id（lifetime ≤ 0 + unitId > 0 时映射为现行 afterimages[] 的"显式停"兜底）。
/// </summary>
public readonly record struct BattleAfterimageTickResult(
    IReadOnlyList<BattleAfterimageEntry> AliveEntries,
    IReadOnlyList<long> ExpiredIds,
    IReadOnlyList<int> FinishedTrailUnits);
