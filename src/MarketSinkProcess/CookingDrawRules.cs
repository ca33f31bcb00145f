/*
 * Configuration and per-draw result types for a cooking action. The defaults spend 20 vitality for
 * 3 draws, and each draw lands as reserve soup (HP and MP), a 24-hour global buff from a pool, or
 * a scrap dish item.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// One buff a cooking draw can grant. StatKey names the stat and StatDelta the amount added.
/// </summary>
public sealed class CookingGlobalBuffEntry
{
    public string BuffId { get; set; } = "cook_buff_crit_1";
    public string NameZh { get; set; } = "食神余香·暴击微增";
    public int DurationHours { get; set; } = 24;
    public string StatKey { get; set; } = "crit_rate_pct";
    public double StatDelta { get; set; } = 1.0;
}

public sealed class CookingThreeDrawConfig
{
    public int VitalityCostPerAction { get; set; } = 20;
    public int DrawsPerAction { get; set; } = 3;
    /// <summary>
    /// The three defaults sum to 1.0; nothing here enforces that.
    /// </summary>
    public double ReserveSoupProbability { get; set; } = 0.45;
    public double GlobalBuff24hProbability { get; set; } = 0.15;
    public double ScrapDishProbability { get; set; } = 0.40;
    public long ReserveHpPerSoupHit { get; set; } = 3000L;
    public long ReserveMpPerSoupHit { get; set; } = 1500L;
    public int ScrapDishItemTemplateId { get; set; } = 22005;
    /// <summary>
    /// The default pool has three 24-hour buffs; assigning a new list replaces them all.
    /// </summary>
    public List<CookingGlobalBuffEntry> BuffPool24h { get; set; } = new()
    {
        new CookingGlobalBuffEntry { BuffId = "cook_buff_crit_1", NameZh = "食神余香·暴击微增", DurationHours = 24, StatKey = "crit_rate_pct", StatDelta = 1.0 },
        new CookingGlobalBuffEntry { BuffId = "cook_buff_spd_1", NameZh = "清风茗膳·身法轻盈", DurationHours = 24, StatKey = "speed_flat", StatDelta = 12.0 },
        new CookingGlobalBuffEntry { BuffId = "cook_buff_hp_1", NameZh = "八珍固本·气血充盈", DurationHours = 24, StatKey = "max_hp_flat", StatDelta = 150.0 }
    };
}

/// <summary>
/// Outcome of one draw, identified by its index within the action.
/// </summary>
public sealed record CookingSingleDrawOutcome(
    int DrawIndex, CookingOutcomeKind OutcomeKind, long ReserveHpAdded, long ReserveMpAdded,
    string? GrantedBuffId, string? GrantedBuffNameZh, int ScrapDishTemplateId, int ScrapDishCount);
