/*
 * Immutable records describing a unit's timed Pan11HuanMo entry and the outcomes of updating,
 * advancing and clearing per-unit state.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan11HuanMoEntry(
    long Sequence,
    int Unit,
    string Action,
    string FormKey,
    int SourceUnit,
    string AssetId,
    int Stage,
    double DurationSeconds,
    double RemainingSeconds)
{
    /// <summary>
    /// A zero or negative duration marks an entry that never runs out.
    /// </summary>
    public bool IsIndefinite => DurationSeconds <= 0d;

    /// <summary>
    /// Indefinite entries are never expired, e.g. duration 0 with remaining -3 gives false.
    /// </summary>
    public bool IsExpired => !IsIndefinite && RemainingSeconds <= 0d;
}

public readonly record struct Pan11HuanMoUpdateResult(
    bool Accepted,
    bool Cleared,
    Pan11HuanMoEntry Previous,
    Pan11HuanMoEntry Current);

public sealed record Pan11AdvanceResult(
    bool Changed,
    Pan11QtePromptEntry ExpiredQte,
    IReadOnlyList<int> ExpiredSpeedupUnits,
    IReadOnlyList<Pan11HuanMoEntry> ExpiredHuanMoEntries);

public sealed record Pan11UnitClearResult(
    int Unit,
    IReadOnlyList<Pan11SchoolGaugeEntry> RemovedGauges,
    bool ShouldHideJiuLiCombo,
    bool ShouldHideJiuLiActionCount,
    Pan11QtePromptEntry RemovedQte,
    bool SpeedupReset,
    Pan11HuanMoEntry RemovedHuanMo);
