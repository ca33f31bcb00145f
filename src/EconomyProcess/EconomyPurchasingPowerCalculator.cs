/*
 * Converts a player's silver plus reserve silver into equivalent amounts of cultivation
 * experience, equipment forging, level-1 gems and escort runs, then scales each to an hourly rate
 * over the given duration. Calculate normalizes its inputs, looks up per-unit prices, divides,
 * rounds, and builds a Chinese summary line. The forge price comes from the player's level bracket
 * and the escort price from the level itself. The gem price is read from the market data file once
 * per process and cached for all later calls. Exp and merit are only scaled to hourly values; they
 * never add to the silver total.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.MarketSinkProcess;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 购买力等效：银两 + 储备银两，按时长折算产出（修炼经验 / 装备打造 / 1 级宝石 / 押镖等效 + 银两时薪）。
/// </summary>
public static class EconomyPurchasingPowerCalculator
{
    /// <summary>银两 / 修炼经验点</summary>
    public const double SilverPerCultivationExpPoint = 2000.0;

    /// <summary>无坊市数据时的 1 级宝石底价。</summary>
    public const double DefaultAvgLv1GemPriceSilver = 79375;

    /// <param name="input">玩家快照与时长（分钟）。</param>
    /// <summary>等效总额 = <seealso cref="PurchasingPowerInputDto.Silver"/> + <seealso cref="PurchasingPowerInputDto.ReserveSilver"/>，再按修炼经验/装备/宝石/押镖折算；经验与功德只折算时薪。</summary>
    public static PurchasingPowerBreakdownDto Calculate(PurchasingPowerInputDto input)
    {
        ArgumentNullException.ThrowIfNull(input);
        // Forwards the DTO fields unchanged, so both overloads normalize their inputs in the same
        // way.
        return Calculate(input.Level, input.Silver, input.ReserveSilver, input.Exp, input.Merit, input.DurationMinutes);
    }

    public static PurchasingPowerBreakdownDto Calculate(int level, long silver, long reserveSilver, long exp = 0, long merit = 0, double durationMinutes = 25)
    {
        // A level of zero or less falls back to 69; any other level is clamped to 1..200.
        var lv = Math.Clamp(level <= 0 ? 69 : level, 1, 200);
        // Non-positive, NaN or infinite durations fall back to 25 minutes. Valid ones are clamped
        // to 0.1 minutes up to one week (10080), which keeps the 60/minutes multiplier finite.
        var minutes = durationMinutes > 0 && !double.IsNaN(durationMinutes) && !double.IsInfinity(durationMinutes)
            ? Math.Clamp(durationMinutes, 0.1, 7 * 24 * 60)
            : 25;
        // Negative balances count as zero, so no equivalent or hourly figure can go negative.
        var s = Math.Max(0L, silver);
        var rs = Math.Max(0L, reserveSilver);
        var e = Math.Max(0L, exp);
        var m = Math.Max(0L, merit);
        var totalSilverEquivalent = s + rs;

        // Example for level 69: bracket 60, forge cost 264600, escort value 75750 + 560*69 =
        // 114390.
        var equipLvBase = ResolveEquipBracketLevel(lv);
        var forgePer = EstimateSingleEquipForgeCostSilver(equipLvBase);
        var gemPer = CachedAvgLv1GemPrice.Value;
        var escPer = EstimateSingleEscortRunSilver(lv);

        // Example: 1,000,000 silver / 2000 gives 500.0 cultivation points.
        var cultivationExpEquivalent = Math.Round(totalSilverEquivalent / SilverPerCultivationExpPoint, 1, MidpointRounding.AwayFromZero);
        // The positive-price checks return 0 instead of dividing by a zero price.
        var equipForgeCountEquivalent = forgePer > 0 ? Math.Round(totalSilverEquivalent / (double)forgePer, 2, MidpointRounding.AwayFromZero) : 0;
        var limitUpLv1GemCount = gemPer > 0 ? Math.Round(totalSilverEquivalent / gemPer, 2, MidpointRounding.AwayFromZero) : 0;
        var escortRunEquivalent = escPer > 0 ? Math.Round(totalSilverEquivalent / (double)escPer, 2, MidpointRounding.AwayFromZero) : 0;

        // Example: 25 minutes gives 60/25 = 2.4, so 1,000,000 silver becomes 2,400,000 per hour.
        // Hourly counts scale the already-rounded equivalents, so both rounding steps carry into
        // the result.
        var hourMul = 60.0 / minutes;
        var hourlySilverEquivalent = (long)Math.Round(totalSilverEquivalent * hourMul, MidpointRounding.AwayFromZero);
        var hourlyCultivationExp = Math.Round(cultivationExpEquivalent * hourMul, 1, MidpointRounding.AwayFromZero);
        var hourlyEquipForgeCount = Math.Round(equipForgeCountEquivalent * hourMul, 2, MidpointRounding.AwayFromZero);
        var hourlyLv1GemCount = Math.Round(limitUpLv1GemCount * hourMul, 2, MidpointRounding.AwayFromZero);
        var hourlyEscortRun = Math.Round(escortRunEquivalent * hourMul, 2, MidpointRounding.AwayFromZero);

        return new PurchasingPowerBreakdownDto
        {
            Level = lv,
            EquipBracketLevel = equipLvBase,
            DurationMinutes = Math.Round(minutes, 2, MidpointRounding.AwayFromZero),
            Silver = s,
            ReserveSilver = rs,
            TotalSilverEquivalent = totalSilverEquivalent,
            Exp = e,
            Merit = m,
            CultivationExpEquivalent = cultivationExpEquivalent,
            EquipForgeCountEquivalent = equipForgeCountEquivalent,
            LimitUpLv1GemCount = limitUpLv1GemCount,
            EscortRunEquivalent = escortRunEquivalent,
            HourlySilverEquivalent = hourlySilverEquivalent,
            HourlyCultivationExp = hourlyCultivationExp,
            HourlyEquipForgeCount = hourlyEquipForgeCount,
            HourlyLv1GemCount = hourlyLv1GemCount,
            HourlyEscortRun = hourlyEscortRun,
            HourlyExp = (long)Math.Round(e * hourMul, MidpointRounding.AwayFromZero),
            HourlyMerit = Math.Round(m * hourMul, 1, MidpointRounding.AwayFromZero),
            UnitCostEquipForgeSilver = forgePer,
            UnitCostLv1GemSilver = Math.Round(gemPer, 1, MidpointRounding.AwayFromZero),
            UnitGainEscortRunSilver = escPer,
            SummaryZh = BuildMultilineSummaryZh(
                equipLvBase,
                minutes,
                cultivationExpEquivalent,
                equipForgeCountEquivalent,
                limitUpLv1GemCount,
                escortRunEquivalent,
                hourlySilverEquivalent,
                e,
                m)
        };
    }

    /// <summary>把玩家等级归入打造常用档（10、20…160）。</summary>
    public static int ResolveEquipBracketLevel(int playerLevel)
    {
        // Floors to a multiple of ten within 10..160, e.g. 5 -> 10, 69 -> 60, 175 -> 160.
        int x = Math.Max(10, playerLevel);
        int bucket = x / 10 * 10;
        return Math.Clamp(bucket, 10, 160);
    }

    public static long EstimateSingleEquipForgeCostSilver(int equipLevel)
    {
        // Cost is L*L*73.5 with a minimum of 10000. L=60 gives 180000 + 84600 = 264600; L=10 gives
        // 7350, which is raised to 10000.
        var L = Math.Clamp(equipLevel, 10, 160);
        long baseCost = (long)L * L * 50L;
        long bonus = (long)Math.Round((double)L * L * 23.5, MidpointRounding.AwayFromZero);
        return Math.Max(10000L, baseCost + bonus);
    }

    /// <summary>
    /// 示意：单趟同级押镖约当银两（系数内定，与具体玩法产出脱钩）。
    /// </summary>
    public static long EstimateSingleEscortRunSilver(int playerLevel)
    {
        // Linear in the clamped level: level 1 gives 76310 and level 200 gives 187750.
        int p = Math.Clamp(playerLevel, 1, 200);
        return 75750 + 560L * p;
    }

    private static double LoadAvgLv1GemPriceFromDiskOrDefault()
    {
        // The catch returns the default price on any failure, such as unreadable or malformed
        // JSON.
        try
        {
            var p = DataPathResolver.ResolveExistingDataFile("market_sinks/gem_and_ceiling_shop.json");
            if (string.IsNullOrEmpty(p) || !File.Exists(p))
                return DefaultAvgLv1GemPriceSilver;

            // The file is the market_sinks gem document; its level-1 gem prices are the dynamic
            // ceiling shop goods.
            var doc = JsonSerializer.Deserialize<GemAndCeilingShopDocument>(File.ReadAllText(p), GemDocJsonOpts);
            var xs = new List<double>();
            foreach (var good in doc?.DynamicCeilingShop?.Goods ?? [])
            {
                // Non-gem goods, other gem levels and entries without a positive FloorPrice are
                // skipped and do not lower the average.
                if (good != null && good.IsGem && good.GemLevel == 1 && good.FloorPrice > 0)
                    xs.Add(good.FloorPrice);
            }

            // Averages the FloorPrice of every qualifying gem, or uses the default when none
            // qualify.
            return xs.Count > 0 ? xs.Average() : DefaultAvgLv1GemPriceSilver;
        }
        catch
        {
            return DefaultAvgLv1GemPriceSilver;
        }
    }

    /// <summary>
    /// Declared before the Lazy below and only used when it loads, so it is always set before the
    /// file is parsed.
    /// </summary>
    private static readonly JsonSerializerOptions GemDocJsonOpts = new() { PropertyNameCaseInsensitive = true };

    // 坊市宝石表中各 1 级宝石 FloorPrice 的均值，读取失败则 DefaultAvgLv1GemPriceSilver
    private static readonly Lazy<double> CachedAvgLv1GemPrice = new(LoadAvgLv1GemPriceFromDiskOrDefault, true);

    /// <summary>
    /// Builds the one-line Chinese summary, with the exp and merit suffix added only for positive
    /// values.
    /// </summary>
    private static string BuildMultilineSummaryZh(
        int equipLvBase,
        double minutes,
        double cultivationExpEquivalent,
        double equipForgeCountEquivalent,
        double limitUpLv1GemCount,
        double escortRunEquivalent,
        long hourlySilverEquivalent,
        long exp,
        long merit)
    {
        // Whole minutes print without decimals (25). Others print with at most one decimal (12.5).
        var m = Math.Abs(minutes - Math.Round(minutes)) < 1e-6
            ? ((int)Math.Round(minutes)).ToString(System.Globalization.CultureInfo.InvariantCulture)
            : minutes.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
        var sideParts = new List<string>(2);
        if (exp > 0) sideParts.Add($"经验 {exp:N0}");
        if (merit > 0) sideParts.Add($"功德 {merit}");
        var sideSuffix = sideParts.Count > 0
            ? "，" + string.Join("、", sideParts)
            : string.Empty;
        return $"{m}分钟产出折合可点 {cultivationExpEquivalent:0.#} 点修炼经验 / 打造 {equipForgeCountEquivalent:0.0} 件 {equipLvBase} 级装备 / " +
               $"购入 {limitUpLv1GemCount:0.0} 颗 1 级宝石 / 约等于 {escortRunEquivalent:0.0} 趟同级押镖" +
               $"（等效时薪 {hourlySilverEquivalent:N0} 两/小时{sideSuffix}）。";
    }
}
