/*
 * Bundles one report's summary figures, node, link and deviation-radar lists, and a generation
 * timestamp into a single immutable positional record with no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// Record equality compares the list members by reference, so two reports holding equal items in
/// different list instances are unequal.
/// </summary>
public sealed record EconomySankeyReportDto(
    string AssetKey,
    string AssetNameZh,
    string AssetCategory,
    string UnitZh,
    string DataSourceMode,
    int MatchedRecordCount,
    long TotalFaucetInflow,
    long TotalSinkOutflow,
    long NetRetention,
    double DrainRatePct,
    bool IsLedgerBalancedPennyExact,
    double DeviationAlertThresholdPct,
    int AlertCount,
    IReadOnlyList<EconomySankeyNodeDto> FaucetNodes,
    IReadOnlyList<EconomySankeyNodeDto> SinkNodes,
    IReadOnlyList<EconomySankeyLinkDto> Links,
    IReadOnlyList<TargetDeviationRadarItemDto> DeviationRadar,
    DateTimeOffset GeneratedAtUtc);
