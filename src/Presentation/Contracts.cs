/*
 * Immutable records that carry school gauge state: one entry per unit and mode, the flags returned
 * after applying a single update, and the lists and hide flags returned after applying a snapshot.
 */
namespace Lordemex.SharedLogic.Presentation;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

public sealed record Pan11SchoolGaugeEntry(
    int Unit,
    Pan11SchoolGaugeMode Mode,
    string SchoolKey,
    int Value,
    int MaxValue,
    string Label,
    bool Visible,
    string ResourceId,
    int? SubValue,
    int LastTick,
    Pan11GaugeSource LastSource);

public readonly record struct Pan11SchoolGaugeUpdateResult(
    bool Applied,
    bool Deduplicated,
    bool ShouldRender,
    bool PlayAnimatedCue,
    bool UseImmediateVisual,
    Pan11SchoolGaugeEntry? Entry);

/// <summary>
/// AppliedEntries is nullable, so a null value is a separate state from an empty list, while
/// RemovedEntries is never declared nullable.
/// </summary>
public sealed record Pan11SchoolGaugeSnapshotResult(
    IReadOnlyList<Pan11SchoolGaugeEntry> RemovedEntries,
    IReadOnlyList<Pan11SchoolGaugeEntry>? AppliedEntries,
    bool ShouldHideJiuLiCombo,
    bool ShouldHideJiuLiActionCount);
