/*
 * Supplies default data and validation for upgrading the eight core gems by one grade at a time,
 * plus a cost roll-up from grade 1 up to a target grade. The default synthesis curve is the table
 * that EvaluateStepSynthesis and ComputeCumulativeRequirementFromGrade1 both read. Either method
 * can take an override curve instead. When the curve in use has no row for a grade, each method
 * builds the same formula rule for it. Core-gem membership is checked against ResourceCatalog,
 * while display names come from a fixed switch in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.EconomyProcess;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public static class EightGemSynthesisRules
{
    /// <summary>
    /// Returns a fresh list on each call, so callers may change it freely. Each entry pairs a
    /// template ID with a name, a stat key, the stat gained per grade and a base seven-day silver
    /// price.
    /// </summary>
    public static List<CoreGemDefinition> CreateDefaultCoreGems() => new()
    {
        new CoreGemDefinition { TemplateId = 14022, Name = "太阳石", StatKey = "伤害", StatPerGrade = 8, Base7DaySilverPrice = 80_000L },
        new CoreGemDefinition { TemplateId = 14023, Name = "月亮石", StatKey = "防御", StatPerGrade = 12, Base7DaySilverPrice = 75_000L },
        new CoreGemDefinition { TemplateId = 14024, Name = "光芒石", StatKey = "气血", StatPerGrade = 40, Base7DaySilverPrice = 50_000L },
        new CoreGemDefinition { TemplateId = 14025, Name = "神秘石", StatKey = "躲避", StatPerGrade = 20, Base7DaySilverPrice = 35_000L },
        new CoreGemDefinition { TemplateId = 14026, Name = "黑宝石", StatKey = "速度", StatPerGrade = 8, Base7DaySilverPrice = 85_000L },
        new CoreGemDefinition { TemplateId = 14027, Name = "红玛瑙", StatKey = "命中", StatPerGrade = 25, Base7DaySilverPrice = 65_000L },
        new CoreGemDefinition { TemplateId = 14028, Name = "舍利子", StatKey = "灵力", StatPerGrade = 6, Base7DaySilverPrice = 78_000L },
        new CoreGemDefinition { TemplateId = 14036, Name = "翡翠石", StatKey = "法术防御", StatPerGrade = 12, Base7DaySilverPrice = 40_000L },
    };

    /// <summary>
    /// In this table, every step takes two main gems. Stamina costs start at grade 6, sub-gems
    /// start at grade 12 and rise by one every two grades, and silver roughly doubles per grade.
    /// </summary>
    public static List<GemSynthesisGradeRule> CreateDefaultSynthesisCurve() => new()
    {
        new GemSynthesisGradeRule { TargetGrade = 2, MainGemCount = 2, SubGemCount = 0, StaminaCost = 0, SilverCost = 5_000L },
        new GemSynthesisGradeRule { TargetGrade = 3, MainGemCount = 2, SubGemCount = 0, StaminaCost = 0, SilverCost = 10_000L },
        new GemSynthesisGradeRule { TargetGrade = 4, MainGemCount = 2, SubGemCount = 0, StaminaCost = 0, SilverCost = 20_000L },
        new GemSynthesisGradeRule { TargetGrade = 5, MainGemCount = 2, SubGemCount = 0, StaminaCost = 0, SilverCost = 40_000L },
        new GemSynthesisGradeRule { TargetGrade = 6, MainGemCount = 2, SubGemCount = 0, StaminaCost = 20, SilverCost = 80_000L },
        new GemSynthesisGradeRule { TargetGrade = 7, MainGemCount = 2, SubGemCount = 0, StaminaCost = 30, SilverCost = 150_000L },
        new GemSynthesisGradeRule { TargetGrade = 8, MainGemCount = 2, SubGemCount = 0, StaminaCost = 40, SilverCost = 300_000L },
        new GemSynthesisGradeRule { TargetGrade = 9, MainGemCount = 2, SubGemCount = 0, StaminaCost = 50, SilverCost = 600_000L },
        new GemSynthesisGradeRule { TargetGrade = 10, MainGemCount = 2, SubGemCount = 0, StaminaCost = 60, SilverCost = 1_200_000L },
        new GemSynthesisGradeRule { TargetGrade = 11, MainGemCount = 2, SubGemCount = 0, StaminaCost = 80, SilverCost = 2_400_000L },
        new GemSynthesisGradeRule { TargetGrade = 12, MainGemCount = 2, SubGemCount = 1, StaminaCost = 100, SilverCost = 5_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 13, MainGemCount = 2, SubGemCount = 1, StaminaCost = 120, SilverCost = 10_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 14, MainGemCount = 2, SubGemCount = 2, StaminaCost = 150, SilverCost = 20_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 15, MainGemCount = 2, SubGemCount = 2, StaminaCost = 180, SilverCost = 40_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 16, MainGemCount = 2, SubGemCount = 3, StaminaCost = 220, SilverCost = 80_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 17, MainGemCount = 2, SubGemCount = 3, StaminaCost = 260, SilverCost = 150_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 18, MainGemCount = 2, SubGemCount = 4, StaminaCost = 300, SilverCost = 280_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 19, MainGemCount = 2, SubGemCount = 4, StaminaCost = 350, SilverCost = 500_000_000L },
        new GemSynthesisGradeRule { TargetGrade = 20, MainGemCount = 2, SubGemCount = 5, StaminaCost = 400, SilverCost = 880_000_000L },
    };

    public static bool IsCoreEightGem(int templateId) =>
        ResourceCatalog.CoreGemTemplateIds.Contains(templateId);

    /// <summary>
    /// Template IDs outside the eight core gems get a fixed fallback name instead of an exception.
    /// Failure results therefore still carry a printable name.
    /// </summary>
    public static string GetCoreGemName(int templateId) => templateId switch
    {
        14022 => "太阳石",
        14023 => "月亮石",
        14024 => "光芒石",
        14025 => "神秘石",
        14026 => "黑宝石",
        14027 => "红玛瑙",
        14028 => "舍利子",
        14036 => "翡翠石",
        _ => "未知宝石"
    };

    /// <summary>
    /// The checks run in order and return at the first failure: core-gem membership, then source
    /// grade range, then the sub-gem template, grade and count. Only a fully valid request returns
    /// true with a null error code and message.
    /// </summary>
    public static GemSynthesisEvaluationResult EvaluateStepSynthesis(
        int mainGemTemplateId,
        int sourceGrade,
        int? subGemTemplateId = null,
        int? subGemGrade = null,
        int providedSubGemCount = 0,
        IReadOnlyCollection<GemSynthesisGradeRule>? curveOverride = null)
    {
        if (!IsCoreEightGem(mainGemTemplateId))
        {
            // Early failures carry no rule yet, so they report two main gems, zero sub-gems and
            // zero costs.
            return new GemSynthesisEvaluationResult(
                false, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, sourceGrade + 1, 2, 0, null, null, 0, 0,
                "MK_GEM_NOT_IN_CORE_EIGHT",
                $"模板 ID {mainGemTemplateId} 不属于精简 8 种核心宝石范围 (14022~14028, 14036)。");
        }

        // The source grade must be between 1 and 19, so the target grade stays between 2 and 20.
        if (sourceGrade < 1 || sourceGrade >= 20)
        {
            return new GemSynthesisEvaluationResult(
                false, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, sourceGrade + 1, 2, 0, null, null, 0, 0,
                "MK_GEM_GRADE_OUT_OF_RANGE",
                $"源宝石锻数 {sourceGrade} 越界，仅支持 1~19 锻合成升阶至 2~20 锻。");
        }

        var targetGrade = sourceGrade + 1;
        // An empty override also falls through to the formula rule below, because only a null
        // override selects the default curve.
        var curve = curveOverride ?? CreateDefaultSynthesisCurve();
        var rule = curve.FirstOrDefault(r => r.TargetGrade == targetGrade);
        if (rule == null)
        {
            // The formula rule matches part of the table. For target 14: sub-gems (14-10)/2=2,
            // stamina (14-4)*15=150, silver 5,000*2^12=20,480,000, where the table's silver is
            // 20,000,000. The shift is capped at 15, so silver never exceeds 5,000*32,768.
            rule = new GemSynthesisGradeRule
            {
                TargetGrade = targetGrade,
                MainGemCount = 2,
                SubGemCount = targetGrade >= 12 ? (targetGrade - 10) / 2 : 0,
                StaminaCost = targetGrade >= 6 ? (targetGrade - 4) * 15 : 0,
                SilverCost = 5_000L * (1L << Math.Min(15, targetGrade - 2))
            };
        }

        // These checks apply only when the rule needs sub-gems, so below grade 12 the sub-gem
        // arguments are ignored.
        if (rule.SubGemCount > 0)
        {
            if (!subGemTemplateId.HasValue || !IsCoreEightGem(subGemTemplateId.Value))
            {
                return new GemSynthesisEvaluationResult(
                    false, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, targetGrade, rule.MainGemCount, rule.SubGemCount, subGemTemplateId, subGemGrade, rule.StaminaCost, rule.SilverCost,
                    "MK_GEM_SUB_STONE_MISSING",
                    $"合成 {targetGrade} 锻【{GetCoreGemName(mainGemTemplateId)}】必须额外吞噬 {rule.SubGemCount} 颗同锻任意种类核心宝石作副石！");
            }
            // A null sub-gem grade is taken to equal the source grade. The check then accepts a
            // sub-gem at either the source grade or the target grade.
            var actualSubGrade = subGemGrade ?? sourceGrade;
            if (actualSubGrade != sourceGrade && actualSubGrade != targetGrade)
            {
                return new GemSynthesisEvaluationResult(
                    false, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, targetGrade, rule.MainGemCount, rule.SubGemCount, subGemTemplateId, actualSubGrade, rule.StaminaCost, rule.SilverCost,
                    "MK_GEM_SUB_STONE_GRADE_MISMATCH",
                    $"副石【{GetCoreGemName(subGemTemplateId.Value)}】锻数 ({actualSubGrade}) 与主石锻数 ({sourceGrade}) 不匹配，必须使用同锻副石！");
            }
            // The provided count must reach the rule's count, and a larger count passes.
            if (providedSubGemCount < rule.SubGemCount)
            {
                return new GemSynthesisEvaluationResult(
                    false, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, targetGrade, rule.MainGemCount, rule.SubGemCount, subGemTemplateId, actualSubGrade, rule.StaminaCost, rule.SilverCost,
                    "MK_GEM_SUB_STONE_COUNT_INSUFFICIENT",
                    $"合成 {targetGrade} 锻需 {rule.SubGemCount} 颗同锻副石（当前仅提供 {providedSubGemCount} 颗）。");
            }
        }

        // On success, the sub-gem template and grade are reported only when the rule uses
        // sub-gems, and are null otherwise.
        return new GemSynthesisEvaluationResult(
            true, mainGemTemplateId, GetCoreGemName(mainGemTemplateId), sourceGrade, targetGrade, rule.MainGemCount,
            rule.SubGemCount, rule.SubGemCount > 0 ? subGemTemplateId : null, rule.SubGemCount > 0 ? (subGemGrade ?? sourceGrade) : null, rule.StaminaCost, rule.SilverCost,
            null, null);
    }

    /// <summary>
    /// Walks down from the target grade, turning each grade's demand into demand for the grade
    /// below. Silver and stamina accumulate as cost per step times the number of steps at that
    /// grade.
    /// </summary>
    public static (long BaseGrade1Demand, long TotalSilverCost, long TotalStaminaCost, IReadOnlyDictionary<int, int> RequiredSubGems) ComputeCumulativeRequirementFromGrade1(int targetGrade, IReadOnlyCollection<GemSynthesisGradeRule>? curveOverride = null)
    {
        // Targets below 1 are treated as 1, which needs one grade-1 gem and nothing else. Targets
        // above 20 are capped at 20.
        var clamped = Math.Clamp(targetGrade, 1, 20);
        if (clamped == 1)
        {
            return (1L, 0L, 0L, new Dictionary<int, int>());
        }

        // ToDictionary throws if an override curve repeats a TargetGrade.
        var curve = (curveOverride ?? CreateDefaultSynthesisCurve()).ToDictionary(r => r.TargetGrade);
        var subGemsRequirement = new Dictionary<int, int>();
        // Index g holds how many gems of grade g are needed. Indexes 0 and 1 are only filled by
        // the loop.
        long[] demandByGrade = new long[clamped + 1];
        demandByGrade[clamped] = 1L;
        long accumulatedSilver = 0L;
        long accumulatedStamina = 0L;

        for (var g = clamped; g >= 2; g--)
        {
            var currentDemand = demandByGrade[g];
            if (!curve.TryGetValue(g, out var rule))
            {
                rule = new GemSynthesisGradeRule
                {
                    TargetGrade = g,
                    MainGemCount = 2,
                    SubGemCount = g >= 12 ? (g - 10) / 2 : 0,
                    StaminaCost = g >= 6 ? (g - 4) * 15 : 0,
                    SilverCost = 5_000L * (1L << Math.Min(15, g - 2))
                };
            }

            // With the default curve and target 3, grade 3 needs 1, which makes grade 2 need 2 and
            // grade 1 need 4. Silver is 1*10,000+2*5,000=20,000.
            demandByGrade[g - 1] += currentDemand * rule.MainGemCount;
            accumulatedSilver += currentDemand * rule.SilverCost;
            accumulatedStamina += currentDemand * rule.StaminaCost;
            if (rule.SubGemCount > 0)
            {
                var subGrade = g - 1;
                // Sub-gems are tallied by the grade they must have (g-1). They are kept out of
                // demandByGrade, so the grade-1 count covers only the main-gem chain.
                subGemsRequirement[subGrade] = subGemsRequirement.GetValueOrDefault(subGrade) + (int)(currentDemand * rule.SubGemCount);
            }
        }

        // The grade-1 demand is 2^(target-1) when every rule takes two main gems, for example
        // 524,288 for grade 20.
        return (demandByGrade[1], accumulatedSilver, accumulatedStamina, subGemsRequirement);
    }
}
