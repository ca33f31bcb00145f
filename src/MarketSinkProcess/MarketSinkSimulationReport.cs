/*
 * Holds the result of one market sink simulation run: resource totals consumed, items returned,
 * output counts keyed by string, and optional sub-gem counts by grade.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic;

namespace Lordemex.SharedLogic.MarketSinkProcess;
/// <summary>
/// SubGemsByGrade defaults to null and SummaryZh to empty, so callers may omit them. Record
/// equality compares the dictionaries by reference, not by contents.
/// </summary>
public sealed record MarketSinkSimulationReport(
    MarketSinkSimulationKind SimulationKind,
    int IterationCount,
    long ElapsedMilliseconds,
    bool IsDryRunZeroDirtyData,
    long TotalSilverConsumed,
    long TotalStaminaConsumed,
    long TotalVitalityConsumed,
    long TotalXianyuConsumed,
    int TotalJingpoCatalystConsumed,
    long TotalLevel1MainGemsConsumed,
    int TotalSubGemsConsumed,
    int TotalSpiritCrystalReturned,
    int TotalForgeEssenceReturned,
    int HighBooksExchangedFromEssence,
    IReadOnlyDictionary<string, int> OutputDistribution,
    IReadOnlyDictionary<int, int>? SubGemsByGrade = null,
    string SummaryZh = "");
