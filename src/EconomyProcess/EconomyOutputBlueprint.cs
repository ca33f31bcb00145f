/*
 * Checks an economy output blueprint and serializes its drop entries. The converter writes each
 * drop entry as a compact [layer, itemIdx, qty] array and reads either that array or a keyed
 * object. The validator takes a loaded document and treats any missing list as empty. It then runs
 * four checks in a fixed sequence: gameplay value conservation, level gate staggering, the
 * universal wheel, and the map chain. Each check appends to one shared error list instead of
 * stopping, so a single report lists every problem found, and the report is healthy only when that
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.JsonProcess;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// Converts a drop entry to and from JSON, accepting two input shapes but always writing one.
/// </summary>
public sealed class BlueprintDropEntryConverter : JsonConverter<BlueprintDropEntry>
{
    public override BlueprintDropEntry Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Positional form: the order is fixed as layer, then itemIdx, then qty. The helper is
        // called once more to close the array.
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            int layer = BlueprintTupleJsonHelper.ReadInt(ref reader);
            int itemIdx = BlueprintTupleJsonHelper.ReadInt(ref reader);
            double qty = BlueprintTupleJsonHelper.ReadDouble(ref reader);
            BlueprintTupleJsonHelper.ExpectEndArray(ref reader);
            return new BlueprintDropEntry { Layer = layer, ItemIdx = itemIdx, Qty = qty };
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // Keyed form: a missing key falls back to 0, so a partial object still yields an
            // entry. For example, an object without qty adds nothing to a tier's value sum.
            var objectProperties = BlueprintTupleJsonHelper.ReadObjectProperties(ref reader);
            return new BlueprintDropEntry
            {
                Layer = objectProperties.TryGetValue("layer", out var layerElement) ? layerElement.GetInt32() : 0,
                ItemIdx = objectProperties.TryGetValue("itemIdx", out var itemIdxElement) ? itemIdxElement.GetInt32() : 0,
                Qty = objectProperties.TryGetValue("qty", out var qtyElement) ? qtyElement.GetDouble() : 0.0
            };
        }

        // Any other token, such as a bare number or a JSON null, is rejected rather than mapped to
        // a default entry.
        throw new JsonException($"BlueprintDropEntry 不支持 token 类型 {reader.TokenType}。");
    }

    public override void Write(
        Utf8JsonWriter writer,
        BlueprintDropEntry value,
        JsonSerializerOptions options)
    {
        // Output is always the positional array, so an entry read from the keyed form comes back
        // as an array on the next write.
        writer.WriteStartArray();

        writer.WriteNumberValue(value.Layer);
        writer.WriteNumberValue(value.ItemIdx);
        writer.WriteNumberValue(value.Qty);

        writer.WriteEndArray();
    }
}

/// <summary>
/// Turns a blueprint document into a report by running stateless checks that only add to an error
/// list.
/// </summary>
public static class EconomyBlueprintValidator
{
    /// <summary>
    /// The count checks below compare against these values exactly, not as minimums.
    /// </summary>
    public const int ExpectedGameplayCount = 68;
    public const int ExpectedCombatGameplayCount = 64;
    public const int ExpectedGateCount = 8;
    public const int ExpectedUniversalWheelCount = 14;
    public const int ExpectedMapChainCount = 3;
    /// <summary>
    /// This index is used twice: once to require the item's name at this slot, and again to require
    /// this item in every combat tier.
    /// </summary>
    public const int UniversalWheelItemIdx = 6;
    /// <summary>
    /// This tolerance is measured in percent, so 0.01 means a relative deviation of 0.01%. Any
    /// deviation at or above it fails.
    /// </summary>
    public const double RelativeErrorTolerancePct = 0.01;
    /// <summary>
    /// This is an absolute bound used for the wheel and map sums. A difference must be strictly
    /// below it to pass.
    /// </summary>
    public const double AbsoluteTolerance = 0.01;
    public const double ExpectedUniversalWheelValueWan = 50.0;

    /// <summary>
    /// Fixed values keyed by map Id. Only map entries whose Id appears here get the anchor check;
    /// other maps are only checked against their own Val.
    /// </summary>
    private static readonly Dictionary<int, double> ExpectedMapChainAnchors =
        new()
        {
            [4] = 15.0,
            [5] = 1800.0,
            [68] = 8000.0
        };

    /// <summary>
    /// Indexed by tier 0..2 for error messages. It must keep three entries because the tier loop
    /// indexes it directly.
    /// </summary>
    private static readonly string[] DiffLabels = ["低难度", "中难度", "高难度"];

    /// <summary>
    /// Returns a report rather than throwing. Counts in the report come from the input lists, even
    /// when those counts are themselves reported as errors.
    /// </summary>
    public static BlueprintValidationReport Validate(EconomyBlueprintDocument doc)
    {
        List<BlueprintValidationError> errors = [];

        // A null document yields an unhealthy report with all counts zero and this single error.
        if (doc == null)
        {
            errors.Add(new BlueprintValidationError(
                "BP_DOCUMENT_NULL",
                "document",
                "经济产出蓝图文档不能为空。",
                "document"));
            return new BlueprintValidationReport(
                IsHealthy: false,
                MaxErrorPct: 0.0,
                GameplayCount: 0,
                CombatGameplayCount: 0,
                GateCount: 0,
                UniversalWheelCount: 0,
                UniversalWheelProbSumPct: 0.0,
                UniversalWheelValueSum: 0.0,
                MapChainCount: 0,
                LowDifficultyExclusiveCount: 0,
                Errors: errors,
                CheckedAtUtc: DateTimeOffset.UtcNow);
        }

        // A null list becomes empty, so it fails the matching count check instead of causing a
        // null dereference later.
        List<BlueprintItemDef> items = doc.Items ?? [];
        List<BlueprintGameplayEntry> gps = doc.Gp ?? [];
        List<BlueprintLevelGate> gates = doc.Gates ?? [];
        List<BlueprintUniversalWheelEntry> universalWheel = doc.UniversalWheel ?? [];
        List<BlueprintMapChainEntry> mapChain = doc.MapChain ?? [];

        double maxErrPct = 0.0;
        int combatCount = 0;
        int lowDiffExclusiveCount = 0;

        // === 1. 独立玩法结构、价值与低难度铁律 ===
        ValidateGameplays(gps, items, errors, ref maxErrPct, ref combatCount, ref lowDiffExclusiveCount);

        // === 2. 等级闸交错不变量 ===
        ValidateLevelGates(gates, errors);

        // === 3. 通用惊喜转盘概率与价值守恒 ===
        var universalWheelStats = ValidateUniversalWheel(universalWheel, items, errors);

        // === 4. 三阶藏宝图概率与价值守恒 ===
        ValidateMapChain(mapChain, items, errors);

        // Health depends only on the error list. MaxErrorPct can be nonzero while the report still
        // passes, as long as every tier stays under tolerance.
        bool passed = errors.Count == 0;

        // UniversalWheelValueSum reports the declared Contrib sum, not the sum recomputed from
        // prices.
        return new BlueprintValidationReport(
            IsHealthy: passed,
            MaxErrorPct: Math.Round(maxErrPct, 6),
            GameplayCount: gps.Count,
            CombatGameplayCount: combatCount,
            GateCount: gates.Count,
            UniversalWheelCount: universalWheel.Count,
            UniversalWheelProbSumPct: Math.Round(universalWheelStats.ProbSum, 6),
            UniversalWheelValueSum: Math.Round(universalWheelStats.ValueSum, 6),
            MapChainCount: mapChain.Count,
            LowDifficultyExclusiveCount: lowDiffExclusiveCount,
            Errors: errors,
            CheckedAtUtc: DateTimeOffset.UtcNow);
    }

    /// <summary>
    /// Walks every gameplay entry and every one of its three tiers. It records the largest relative
    /// value error through maxErrPct and tallies combat entries and low-tier layer-2 drops through
    /// the ref counters.
    /// </summary>
    private static void ValidateGameplays(
        List<BlueprintGameplayEntry> gps,
        List<BlueprintItemDef> items,
        List<BlueprintValidationError> errors,
        ref double maxErrPct,
        ref int combatCount,
        ref int lowDiffExclusiveCount)
    {
        // A wrong total is reported, but the entries are still checked one by one.
        if (gps.Count != ExpectedGameplayCount)
        {
            errors.Add(new BlueprintValidationError(
                "BP_GP_COUNT_INVALID",
                "gp_conservation",
                $"独立玩法总数必须严格为 {ExpectedGameplayCount} 项（当前 {gps.Count} 项）。",
                "gp"));
        }

        // The length test short-circuits first, so an items list of length 6 or less reports this
        // error without indexing past its end.
        if (items.Count <= UniversalWheelItemIdx || !string.Equals(
            items[UniversalWheelItemIdx].Name,
            "三界通用惊喜转盘",
            StringComparison.Ordinal))
        {
            errors.Add(new BlueprintValidationError(
                "BP_WHEEL_ITEM_INDEX_INVALID",
                "combat_wheel",
                $"物品索引 [{UniversalWheelItemIdx}] 必须为「三界通用惊喜转盘」。",
                $"items[{UniversalWheelItemIdx}]"));
        }

        foreach (var gp in gps)
        {
            if (gp == null)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_GP_ENTRY_NULL",
                    "gp_conservation",
                    "存在空玩法条目。",
                    "gp"));
                continue;
            }

            string path = $"gp#{gp.Id}";
            // Kind matching ignores case, so "Combat" and "COMBAT" both count as combat.
            bool isCombat = string.Equals(gp.K, "combat", StringComparison.OrdinalIgnoreCase);
            bool isTicket = string.Equals(gp.K, "ticket", StringComparison.OrdinalIgnoreCase);
            if (isCombat)
            {
                // The combat tally happens before the tier check, so a combat entry with
                // incomplete tiers still counts toward the expected combat total.
                combatCount++;
            }

            // Each entry needs exactly three targets and three drop lists. Otherwise every tier
            // check and the low-tier rule are skipped for that entry.
            if (gp.V == null || gp.V.Count != 3 || gp.D == null || gp.D.Count != 3)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_GP_TIERS_INCOMPLETE",
                    "gp_conservation",
                    $"玩法 #{gp.Id}「{gp.N}」必须完整配置低/中/高 3 档期望(v)与掉落明细(d)。",
                    path));
                continue;
            }

            for (int diff = 0; diff < 3; diff++)
            {
                // A null tier list is treated as empty, giving a sum of 0. That then mismatches
                // any target that is not near zero, and it fails the combat wheel check.
                var drops = gp.D[diff] ?? [];
                double expectedTarget = gp.V[diff];
                double computedSum = 0.0;
                bool hasDropError = false;

                foreach (var drop in drops)
                {
                    // A null drop is reported through the same error as a bad index; its index
                    // shows as blank in the message.
                    if (drop == null || drop.ItemIdx < 0 || drop.ItemIdx >= items.Count)
                    {
                        hasDropError = true;
                        errors.Add(new BlueprintValidationError(
                            "BP_DROP_ITEM_INDEX_OUT_OF_RANGE",
                            "gp_conservation",
                            $"玩法 #{gp.Id}「{gp.N}」{DiffLabels[diff]}包含越界物品索引 {drop?.ItemIdx}。",
                            path));
                        continue;
                    }

                    double price = items[drop.ItemIdx].Price;
                    // A NaN or infinite quantity or price is excluded from the sum and flagged
                    // instead of spreading through the sum.
                    if (!double.IsFinite(drop.Qty) || !double.IsFinite(price))
                    {
                        hasDropError = true;
                        errors.Add(new BlueprintValidationError(
                            "BP_DROP_NON_FINITE",
                            "gp_conservation",
                            $"玩法 #{gp.Id}「{gp.N}」{DiffLabels[diff]}出现非有限数值（NaN/Infinity）。",
                            path));
                        continue;
                    }

                    computedSum += drop.Qty * price;
                }

                // If any drop in a tier was bad, the comparison for that tier is skipped, so a
                // partial sum does not raise an extra mismatch.
                if (!hasDropError)
                {
                    if (!double.IsFinite(expectedTarget) || !double.IsFinite(computedSum))
                    {
                        errors.Add(new BlueprintValidationError(
                            "BP_GP_VALUE_NON_FINITE",
                            "gp_conservation",
                            $"玩法 #{gp.Id}「{gp.N}」{DiffLabels[diff]}目标或折算银两为非有限数值。",
                            path));
                        continue;
                    }

                    // The error is relative when the target is nonzero. For example, target 100
                    // and sum 100.005 give 0.005%, which passes, while 100.02 gives 0.02%, which
                    // fails. A target near zero instead uses |sum|×100, so a sum of 0.0002 gives
                    // 0.02%.
                    double diffErrPct = Math.Abs(expectedTarget) > 1e-9
                        ? (Math.Abs(computedSum - expectedTarget) / Math.Abs(expectedTarget) * 100.0)
                        : (Math.Abs(computedSum) * 100.0);

                    // Only tiers that reach this point update the maximum, so tiers with bad drops
                    // or non-finite values never affect MaxErrorPct.
                    if (diffErrPct > maxErrPct)
                    {
                        maxErrPct = diffErrPct;
                    }

                    if (diffErrPct >= RelativeErrorTolerancePct)
                    {
                        errors.Add(new BlueprintValidationError(
                            "BP_GP_VALUE_MISMATCH",
                            "gp_conservation",
                            $"玩法 #{gp.Id}「{gp.N}」{DiffLabels[diff]}明细折算银两({computedSum:F4}万)与标定总价({expectedTarget:F4}万)偏差 {diffErrPct:F4}% >= 0.01%。",
                            path));
                    }
                }

                // 战斗类玩法：每一档均须出现物品 #6 且压入率 > 0
                if (isCombat && !drops.Any(e => e != null && e.ItemIdx == UniversalWheelItemIdx && e.Qty > 0.0))
                {
                    errors.Add(new BlueprintValidationError(
                        "BP_COMBAT_MISSING_UNIVERSAL_WHEEL",
                        "combat_wheel",
                        $"战斗玩法 #{gp.Id}「{gp.N}」{DiffLabels[diff]}缺失「三界通用惊喜转盘」(itemIdx={UniversalWheelItemIdx})。",
                        path));
                }
            }

            // 低难度(diff=0) 0 王牌铁律：仅票务加速型玩法(ticket)豁免
            if (!isTicket)
            {
                // Only tier 0 is inspected. Each entry on layer 2 adds to the report-wide count,
                // and each affected gameplay adds one error.
                var lowDrops = gp.D[0] ?? [];
                int exclusiveCount = lowDrops.Count(x => x != null && x.Layer == 2);
                if (exclusiveCount > 0)
                {
                    lowDiffExclusiveCount += exclusiveCount;
                    errors.Add(new BlueprintValidationError(
                        "BP_LOW_DIFF_CONTAINS_EXCLUSIVE",
                        "low_diff_exclusive",
                        $"玩法 #{gp.Id}「{gp.N}」低难度(d[0])包含 {exclusiveCount} 条 E 专属王牌(layer=2)，违反低难度 0 王牌铁律。",
                        path));
                }
            }
        }

        // The expected combat count is checked only after every entry has been tallied.
        if (combatCount != ExpectedCombatGameplayCount)
        {
            errors.Add(new BlueprintValidationError(
                "BP_COMBAT_COUNT_INVALID",
                "combat_wheel",
                $"战斗类玩法总数必须为 {ExpectedCombatGameplayCount} 项（当前 {combatCount} 项）。",
                "gp"));
        }
    }

    /// <summary>
    /// Requires that each gate's HHigh strictly exceeds the next gate's HLow, so list order
    /// matters.
    /// </summary>
    private static void ValidateLevelGates(
        List<BlueprintLevelGate> gates,
        List<BlueprintValidationError> errors)
    {
        // With a wrong count, the method returns early and the pairwise stagger check does not run
        // at all.
        if (gates.Count != ExpectedGateCount)
        {
            errors.Add(new BlueprintValidationError(
                "BP_GATES_COUNT_INVALID",
                "gate_stagger",
                $"等级闸总数必须严格为 {ExpectedGateCount} 道（当前 {gates.Count} 道）。",
                "gates"));
            return;
        }

        // Adjacent pairs (0,1) through (6,7) are compared, so the last gate is only ever checked
        // as g2.
        for (int i = 0; i < gates.Count - 1; i++)
        {
            var g1 = gates[i];
            var g2 = gates[i + 1];

            // A null in either gate of a pair is reported under the first gate's index, and that
            // pair is skipped.
            if (g1 == null || g2 == null)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_GATE_NULL",
                    "gate_stagger",
                    $"等级闸索引 [{i}] 存在空对象。",
                    $"gates[{i}]"));
                continue;
            }

            // Equality fails the check. For example, HHigh 10.0 against the next gate's HLow 10.0
            // is an error, while 12.0 against 10.0 passes.
            if (!double.IsFinite(g1.HHigh) || !double.IsFinite(g2.HLow) || g1.HHigh <= g2.HLow)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_GATE_STAGGER_VIOLATION",
                    "gate_stagger",
                    $"等级闸齿状交错失效：{g1.Code} 高难时薪({g1.HHigh:F1}万/H) 必须严格大于 {g2.Code} 低难时薪({g2.HLow:F1}万/H)。",
                    $"{g1.Code}->{g2.Code}"));
            }
        }
    }

    /// <summary>
    /// Accumulates probability, declared contribution, and price-derived contribution across wheel
    /// entries, and returns the first two sums for the report.
    /// </summary>
    private static (double ProbSum, double ValueSum) ValidateUniversalWheel(
        List<BlueprintUniversalWheelEntry> wheel,
        List<BlueprintItemDef> items,
        List<BlueprintValidationError> errors)
    {
        // A wrong entry count is reported, but the sums are still computed over whatever entries
        // exist.
        if (wheel.Count != ExpectedUniversalWheelCount)
        {
            errors.Add(new BlueprintValidationError(
                "BP_WHEEL_COUNT_INVALID",
                "universal_wheel",
                $"三界通用惊喜转盘条目数必须严格为 {ExpectedUniversalWheelCount} 项（当前 {wheel.Count} 项）。",
                "universal_wheel"));
        }

        double probSum = 0.0;
        double valueSum = 0.0;
        double computedValueSum = 0.0;

        for (int i = 0; i < wheel.Count; i++)
        {
            var entry = wheel[i];
            if (entry == null)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_WHEEL_ENTRY_NULL",
                    "universal_wheel",
                    $"通用转盘第 {i + 1} 项为空。",
                    $"universal_wheel[{i}]"));
                continue;
            }

            if (entry.ItemIdx < 0 || entry.ItemIdx >= items.Count)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_WHEEL_ITEM_INDEX_OUT_OF_RANGE",
                    "universal_wheel",
                    $"通用转盘第 {i + 1} 项物品索引 {entry.ItemIdx} 越界。",
                    $"universal_wheel[{i}]"));
                continue;
            }

            double price = items[entry.ItemIdx].Price;
            if (!double.IsFinite(entry.Pct) || !double.IsFinite(entry.Contrib) || !double.IsFinite(price))
            {
                errors.Add(new BlueprintValidationError(
                    "BP_WHEEL_NON_FINITE",
                    "universal_wheel",
                    $"通用转盘第 {i + 1} 项出现非有限数值。",
                    $"universal_wheel[{i}]"));
                continue;
            }

            // Pct is in percent. For example, Pct 10 on an item priced 200 adds 10/100×200 = 20 to
            // the computed sum; invalid entries add nothing to any sum.
            probSum += entry.Pct;
            valueSum += entry.Contrib;
            computedValueSum += (entry.Pct / 100.0 * price);
        }

        // The probabilities must total 100 within the absolute tolerance, so a total of 99.995
        // passes and 99.99 fails.
        if (!double.IsFinite(probSum) || Math.Abs(probSum - 100.0) >= AbsoluteTolerance)
        {
            errors.Add(new BlueprintValidationError(
                "BP_WHEEL_PROB_SUM_INVALID",
                "universal_wheel",
                $"三界通用惊喜转盘 14 项概率之和必须为 100.00%（当前 {probSum:F4}%）。",
                "universal_wheel"));
        }

        // Both the declared sum and the price-derived sum must each sit within tolerance of 50. If
        // either sum is off, this single error is raised.
        if (!double.IsFinite(valueSum) || Math.Abs(valueSum - ExpectedUniversalWheelValueWan) >= AbsoluteTolerance ||
            !double.IsFinite(computedValueSum) || Math.Abs(computedValueSum - ExpectedUniversalWheelValueWan) >= AbsoluteTolerance)
        {
            errors.Add(new BlueprintValidationError(
                "BP_WHEEL_VALUE_SUM_INVALID",
                "universal_wheel",
                $"三界通用惊喜转盘期望贡献之和必须守恒于 {ExpectedUniversalWheelValueWan:F3} 万（当前声明 {valueSum:F4} 万，实算 {computedValueSum:F4} 万）。",
                "universal_wheel"));
        }

        // These are the raw sums; the caller rounds them to six decimals.
        return (probSum, valueSum);
    }

    /// <summary>
    /// Runs the same probability and value-conservation checks as the wheel for each map. Here each
    /// map's own Val is the target, and a fixed anchor applies only where one exists.
    /// </summary>
    private static void ValidateMapChain(
        List<BlueprintMapChainEntry> maps,
        List<BlueprintItemDef> items,
        List<BlueprintValidationError> errors)
    {
        // A wrong map count is reported, and the maps that are present are still checked.
        if (maps.Count != ExpectedMapChainCount)
        {
            errors.Add(new BlueprintValidationError(
                "BP_MAP_CHAIN_COUNT_INVALID",
                "map_chain",
                $"三阶藏宝图配置数量必须为 {ExpectedMapChainCount} 张（当前 {maps.Count} 张）。",
                "map_chain"));
        }

        foreach (var map in maps)
        {
            if (map == null)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_MAP_ENTRY_NULL",
                    "map_chain",
                    "三阶藏宝图存在空条目。",
                    "map_chain"));
                continue;
            }

            string path = $"map#{map.Id}";

            // This check runs only when the map's Id is in the anchor table; a non-finite Val
            // fails it outright.
            if (ExpectedMapChainAnchors.TryGetValue(map.Id, out double anchorRmb) &&
                (!double.IsFinite(map.Val) || Math.Abs(map.Val - anchorRmb) >= AbsoluteTolerance))
            {
                errors.Add(new BlueprintValidationError(
                    "BP_MAP_ANCHOR_INVALID",
                    "map_chain",
                    $"宝图 #{map.Id}「{map.Name}」标定锚点期望({map.Val:F1}万)偏离零套利基准({anchorRmb:F1}万)。",
                    path));
            }

            double probSum = 0.0;
            double valueSum = 0.0;
            double computedValueSum = 0.0;
            // A map with no rows sums to 0, so it fails the probability check.
            var rows = map.Rows ?? [];

            foreach (var row in rows)
            {
                if (row == null || row.ItemIdx < 0 || row.ItemIdx >= items.Count)
                {
                    errors.Add(new BlueprintValidationError(
                        "BP_MAP_ITEM_INDEX_OUT_OF_RANGE",
                        "map_chain",
                        $"宝图 #{map.Id}「{map.Name}」包含越界物品索引 {row?.ItemIdx}。",
                        path));
                    continue;
                }

                double price = items[row.ItemIdx].Price;
                if (!double.IsFinite(row.Pct) || !double.IsFinite(row.Contrib) || !double.IsFinite(price))
                {
                    errors.Add(new BlueprintValidationError(
                        "BP_MAP_NON_FINITE",
                        "map_chain",
                        $"宝图 #{map.Id}「{map.Name}」存在非有限数值。",
                        path));
                    continue;
                }

                probSum += row.Pct;
                valueSum += row.Contrib;
                computedValueSum += (row.Pct / 100.0 * price);
            }

            // Each map must independently total 100 within tolerance.
            if (!double.IsFinite(probSum) || Math.Abs(probSum - 100.0) >= AbsoluteTolerance)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_MAP_PROB_SUM_INVALID",
                    "map_chain",
                    $"宝图 #{map.Id}「{map.Name}」概率之和必须为 100.00%（当前 {probSum:F4}%）。",
                    path));
            }

            // The declared and computed contribution sums are both compared with this map's Val,
            // not with the anchor. A map can therefore pass here and still fail the anchor check
            // above.
            if (!double.IsFinite(valueSum) || Math.Abs(valueSum - map.Val) >= AbsoluteTolerance ||
                !double.IsFinite(computedValueSum) || Math.Abs(computedValueSum - map.Val) >= AbsoluteTolerance)
            {
                errors.Add(new BlueprintValidationError(
                    "BP_MAP_VALUE_MISMATCH",
                    "map_chain",
                    $"宝图 #{map.Id}「{map.Name}」期望之和(声明 {valueSum:F4}万 / 实算 {computedValueSum:F4}万)未守恒于标定值 {map.Val:F1}万。",
                    path));
            }
        }
    }
}

/// <summary>
/// Phase 4 连续蓝图 manifest 序列化形状。
/// </summary>
public sealed record Phase4TableManifestEntry(
    [property: JsonPropertyName("file")]
    string File,
    [property: JsonPropertyName("sourceDomain")]
    string SourceDomain,
    [property: JsonPropertyName("lines")]
    int Lines,
    [property: JsonPropertyName("bytes")]
    long Bytes,
    [property: JsonPropertyName("sha256")]
    string Sha256);

/// <summary>
/// The top-level manifest shape. TableCount is serialized as its own field and is not derived from
/// Tables here.
/// </summary>
public sealed record Phase4ManifestDocument(
    [property: JsonPropertyName("schemaVersion")]
    string SchemaVersion,
    [property: JsonPropertyName("tableCount")]
    int TableCount,
    [property: JsonPropertyName("tables")]
    IReadOnlyList<Phase4TableManifestEntry> Tables)
{
}
