/*
 * Immutable record holding a cooking batch's aggregate counts and totals together with the
 * per-draw outcomes that make up the batch.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Nothing here ties the totals to Draws, so the builder must keep the counts consistent with that
/// list.
/// </summary>
public sealed record CookingBatchEvaluationResult(
    int ActionCount,
    int TotalDraws,
    long TotalVitalityCost,
    int ReserveSoupHitCount,
    int GlobalBuffHitCount,
    int ScrapDishHitCount,
    long TotalReserveHpAdded,
    long TotalReserveMpAdded,
    int TotalScrapDishItemsGranted,
    int ScrapDishItemTemplateId,
    string LatestBuffId,
    string LatestBuffNameZh,
    IReadOnlyList<CookingSingleDrawOutcome> Draws);
