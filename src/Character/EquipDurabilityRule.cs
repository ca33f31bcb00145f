/*
 * Pure static rules for equipment durability: how much wear a weapon or armour piece takes, the
 * chance and cost of a repair, whether a pearl qualifies, and when repair is locked after
 * failures. The methods share no state and are independent. PearlQualified's result is meant for
 * RepairSuccessRate's first parameter, and RepairLocked compares a caller-kept failure count
 * against MaxRepairFails. Effect lists are matched by exact string equality, so a variant spelling
 * or an extra space has no effect.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 装备耐久的纯计算核心：磨损量、维修成功率、维修费、合格珍珠判定与失败锁维。
/// 效果串按字面全等匹配。
/// </summary>
public static class EquipDurabilityRule
{
    // 装备效果串
    private const string FxNoWear    = "永不磨损";
    private const string FxSturdy    = "坚固";
    private const string FxEasyRepair = "易修理";

    // ---- 磨损 ----
    /// <summary>「坚固」的磨损系数。</summary>
    public const double SturdyCoef = 0.5;

    // ---- 维修 ----
    /// <summary>维修失败上限，达 3 次锁维。</summary>
    public const int MaxRepairFails = 3;
    /// <summary>基础维修成功率（不合格珍珠）。</summary>
    public const int BaseRepairRate = 60;
    /// <summary>「易修理」的维修加成。</summary>
    public const int YiXiuLiBonus = 20;

    // ================= 磨损 =================

    /// <summary>
    /// 武器磨损量 = (出手次数/8 + 施法次数/20) × 磨损因子。
    /// 防具磨损量 = 受击次数/10 × 磨损因子。
    /// 磨损因子 = 门派系数（≤0 时按 1.0）；每条「坚固」砍半；「永不磨损」整件免磨。
    /// </summary>
    public static double WearAmount(bool isWeapon, int attackHits, int castActions, int hitsTaken,
        IEnumerable<string>? effects, double menpaiCoef = 1.0)
    {
        // Dividing by 8.0 and 20.0 keeps fractional wear. For example, a weapon with 16 attack
        // hits and 40 casts gives 16/8 + 40/20 = 4.0. Armour ignores attackHits and castActions
        // and uses only hitsTaken.
        var raw = isWeapon
            ? attackHits / 8.0 + castActions / 20.0
            : hitsTaken / 10.0;
        // Zero or negative counts return 0 before effects are scanned, so wear is never negative.
        if (raw <= 0) return 0;

        // A zero or negative sect coefficient falls back to 1.0 rather than zeroing or flipping
        // the wear.
        var factor = menpaiCoef <= 0 ? 1.0 : menpaiCoef;
        if (effects is not null)
        {
            foreach (var fx in effects)
            {
                // The no-wear effect returns at once, overriding any sturdy entries seen before or
                // after it in the list.
                if (fx == FxNoWear) return 0;   // 永不磨损：整件免磨
                // Each sturdy entry halves the factor again. Two entries with coefficient 1.0 give
                // 0.25, so a raw wear of 4.0 becomes 1.0.
                if (fx == FxSturdy) factor *= SturdyCoef; // 坚固：磨损砍半
            }
        }
        return raw * factor;
    }

    // ================= 维修 =================

    /// <summary>
    /// 维修成功率（百分比 0..100）。
    /// 合格珍珠传入时恒=100（由调用方用 <see cref="PearlQualified"/> 判定）；
    /// 否则基础60%，持有「易修理」+20%。
    /// </summary>
    public static int RepairSuccessRate(bool hasQualifiedPearl, IEnumerable<string>? effects)
    {
        // A qualified pearl short-circuits, and effects are not consulted.
        if (hasQualifiedPearl) return 100;
        var rate = BaseRepairRate;
        if (effects is not null)
            foreach (var fx in effects) if (fx == FxEasyRepair) { rate += YiXiuLiBonus; break; }
        // With the current constants the rate is 60 or 80; the clamp keeps the ceiling at 100 if
        // the constants are raised.
        return rate > 100 ? 100 : rate;
    }

    /// <summary>
    /// 维修费：等级²×ceil(已磨损量)×3。已磨损量=durabilityMax−当前耐久。
    /// 无磨损返回0；有磨损至少按1点计。
    /// </summary>
    public static long RepairCost(int level, double durability, int durabilityMax)
    {
        // Durability is a double because wear accumulates in fractions.
        var worn = durabilityMax - durability;
        // Durability at or above the maximum costs nothing.
        if (worn <= 0) return 0;
        // Example: level 10, max 100, durability 97.2 gives worn 2.8, rounded up to 3, so the cost
        // is 10 × 10 × 3 × 3 = 900.
        long wornAmt = (long)Math.Ceiling(worn);   // ceil(已磨损量)
        if (wornAmt < 1) wornAmt = 1;
        // Casting level to long before multiplying keeps level² and the product from overflowing
        // int.
        return (long)level * level * wornAmt * 3;
    }

    /// <summary>
    /// 合格珍珠判定：珍珠等级 ≥ 装备限制等级。
    /// </summary>
    public static bool PearlQualified(int pearlLevel, int equipLevelRequire) =>
        pearlLevel >= equipLevelRequire;

    /// <summary>
    /// 锁维判定：失败次数达<see cref="MaxRepairFails"/>即锁维。
    /// </summary>
    public static bool RepairLocked(int repairFails) => repairFails >= MaxRepairFails;
}
