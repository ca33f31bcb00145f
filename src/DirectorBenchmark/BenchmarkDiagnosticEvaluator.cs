/*
 * Turns raw battle-simulation numbers into red/yellow/green diagnostics for one encounter. A
 * caller first locates the encounter with TryResolveEncounterId, which may mine ids from a
 * gameplay blueprint through ExtractEncounterIdsFromBlueprint, and then assigns it a round target
 * with ClassifyEncounterTarget. Each power tier is then judged by EvaluateTierVerdict using
 * averages, ComputeP90 and win and death rates. EvaluateOverallReport folds those per-tier results
 * into one worst-color summary. The round-grade thresholds and anchor rules exist both as literals
 * inside the methods and in the FiveLevelRoundGrades table, so the two must be edited together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.GameplayProcess;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// Detection 诊断演算核心逻辑中心。
/// 承接统计公式、红黄绿判断准则及容错解析逻辑。
/// </summary>
public static class BenchmarkDiagnosticEvaluator
{
    public const int DefaultBattleCount = 50;
    public const int MaxBattleCount = 200;
    public const int MaxBattleRoundsSafetyCap = 30;

    /// <summary>按回合分档解析主锚定档位：G-T4 / G-T5 锚定 80 分单机准毕业，其余锚定 70 分单机进阶。</summary>
    public static (string GradeCode, string LabelZh) ResolveAnchorTierForGrade(string gradeCode)
    {
        // The grade code is compared case-insensitively, so "g-t4" also anchors on the 80-point
        // tier. Any other code, including null or an unknown one, falls back to the 70-point
        // anchor.
        return string.Equals(gradeCode, "G-T4", StringComparison.OrdinalIgnoreCase)
            || string.Equals(gradeCode, "G-T5", StringComparison.OrdinalIgnoreCase)
            ? ("80_graduated", "80分·单机准毕业")
            : ("70_advanced", "70分·单机进阶");
    }

    /// <summary>
    /// Lower bounds are inclusive and upper bounds exclusive, matching FiveLevelRoundGrades: 1.99
    /// gives G-T1, 2.0 gives G-T2, 7.5 gives G-T4 and 15.0 gives G-T5. NaN fails every comparison
    /// and lands in G-T5.
    /// </summary>
    public static (string GradeCode, string LabelZh) ClassifyRoundGrade(double rounds)
    {
        if (rounds < 2.0)
        {
            return ("G-T1", "G-T1: 1回合");
        }

        if (rounds < 4.0)
        {
            return ("G-T2", "G-T2: 3回合");
        }

        if (rounds < 7.5)
        {
            return ("G-T3", "G-T3: 5回合");
        }

        if (rounds < 15.0)
        {
            return ("G-T4", "G-T4: 10回合");
        }

        return ("G-T5", "G-T5: 15+回合");
    }

    /// <summary>按品类/档位解析目标基准回合。</summary>
    public static (string GradeCode, string LabelZh) ResolveTargetRoundGrade(string categoryKey, double targetMinRounds, double targetMaxRounds)
    {
        // The switch on the category key is case-sensitive. Unknown keys are graded by the
        // midpoint of the target range, so 6.0 to 12.0 gives 9.0, which is G-T4.
        return categoryKey switch
        {
            "daily_normal" => ("G-T2", "G-T2: 3回合"),
            "elite_ghost_king" => ("G-T3", "G-T3: 5回合"),
            "weekly_dungeon" => ("G-T3", "G-T3: 5回合"),
            "hardcore_boss" => ("G-T4", "G-T4: 10回合"),
            _ => ClassifyRoundGrade((targetMinRounds + targetMaxRounds) * 0.5)
        };
    }

    /// <summary>
    /// Zero or a negative request means the default of 50, not 1. Larger requests are capped, so
    /// 500 becomes 200. The lower clamp bound is only reached by positive inputs, so it never
    /// changes them.
    /// </summary>
    public static int ClampBattleCount(int requested)
    {
        if (requested <= 0)
        {
            return DefaultBattleCount;
        }

        return Math.Clamp(requested, 1, MaxBattleCount);
    }

    /// <summary>
    /// 解析前置封锁敌群定位。
    /// 支持 encounter 直查、旧名别名映射、gameplay 蓝图内敌源挖掘。
    /// </summary>
    public static bool TryResolveEncounterId(
        BenchmarkTtkRequestDto request,
        EncounterConfigDomainV2 encounterDomain,
        GameplaysConfigDomain gameplayDomain,
        out string resolvedEncounterId,
        out EncounterDefV2 encounterDef,
        out string errorMessage)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(encounterDomain);

        // All out values are reset up front so each return path starts from a known state.
        // errorMessage is only filled on the failure path.
        resolvedEncounterId = string.Empty;
        encounterDef = null;
        errorMessage = null;

        // Lookup order is direct encounter id, then the alias of that id, then the gameplay
        // blueprint. An explicit encounter id therefore wins over gameplay_id whenever it
        // resolves.
        if (!string.IsNullOrWhiteSpace(request.EncounterId))
        {
            var requested = request.EncounterId.Trim();
            if (encounterDomain.TryGetEncounter(requested, out encounterDef))
            {
                // The id is taken from the returned definition rather than from the request
                // string. The reported id therefore reflects the domain's own spelling.
                resolvedEncounterId = encounterDef.EncounterId;
                return true;
            }

            // 旧名兼容（enc_zg_* → 实际 id）
            if (EncounterAliases.TryGetValue(requested, out var aliased))
            {
                if (encounterDomain.TryGetEncounter(aliased, out encounterDef))
                {
                    resolvedEncounterId = encounterDef.EncounterId;
                    return true;
                }
            }
        }

        if (!string.IsNullOrWhiteSpace(request.GameplayId))
        {
            // Without a gameplay domain, a temporary one is built around the encounter domain so
            // blueprint lookup can still be attempted.
            var resolvedGameplayDomain = gameplayDomain ?? new GameplaysConfigDomain(null, encounterDomain, null, null);
            if (resolvedGameplayDomain.TryGetBlueprint(request.GameplayId.Trim(), out var blueprint))
            {
                // Harvested ids are tried in blueprint order, and the first one that resolves
                // directly or through an alias is returned. Later candidates are ignored.
                var harvestedIds = ExtractEncounterIdsFromBlueprint(blueprint);
                foreach (var id in harvestedIds)
                {
                    if (encounterDomain.TryGetEncounter(id, out encounterDef))
                    {
                        resolvedEncounterId = encounterDef.EncounterId;
                        return true;
                    }

                    if (EncounterAliases.TryGetValue(id, out var aliased) &&
                        encounterDomain.TryGetEncounter(aliased, out encounterDef))
                    {
                        resolvedEncounterId = encounterDef.EncounterId;
                        return true;
                    }
                }
            }
        }

        // The message echoes the raw, untrimmed request values and writes "<null>" for missing
        // ones.
        errorMessage = $"未能定位到有效敌群定义（encounter_id={request.EncounterId ?? "<null>"}, gameplay_id={request.GameplayId ?? "<null>"}）。";
        return false;
    }

    /// <summary>
    /// Requires a non-null blueprint. It returns distinct, trimmed ids in first-seen order, walking
    /// stages, then blocks, then the scalar keys, then the array keys.
    /// </summary>
    public static IReadOnlyList<string> ExtractEncounterIdsFromBlueprint(GameplayBlueprint blueprint)
    {
        var results = new List<string>();
        // Deduplication is case-insensitive, but the first spelling seen is the one kept in the
        // results.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        void Add(string id)
        {
            // Blank values are skipped. The trimmed form is both the dedupe key and the stored
            // value, so " a " and "A" count as one entry.
            if (!string.IsNullOrWhiteSpace(id) && seen.Add(id.Trim()))
            {
                results.Add(id.Trim());
            }
        }

        foreach (var stage in blueprint.Stages)
        {
            foreach (var block in stage.Blocks)
            {
                // The three scalar params are read with an empty default, which Add then discards.
                Add(block.GetString("encounter_id", string.Empty));
                Add(block.GetString("encounter_selector", string.Empty));
                Add(block.GetString("boss_encounter_id", string.Empty));

                foreach (var arrayKey in new[] { "encounter_refs", "candidates", "pool", "variants", "encounters" })
                {
                    // A key that is missing or is not a JSON array is skipped silently, so a
                    // scalar stored under "pool" contributes nothing.
                    if (!block.TryGetParam(arrayKey, out var ids) || ids.ValueKind != JsonValueKind.Array)
                    {
                        continue;
                    }

                    foreach (var item in ids.EnumerateArray())
                    {
                        // Array entries may be plain strings or objects with a string
                        // encounter_id. Numbers, nulls and objects without that property are
                        // ignored.
                        if (item.ValueKind == JsonValueKind.String)
                        {
                            Add(item.GetString());
                        }
                        else if (item.ValueKind == JsonValueKind.Object &&
                                 item.TryGetProperty("encounter_id", out var nested) &&
                                 nested.ValueKind == JsonValueKind.String)
                        {
                            Add(nested.GetString());
                        }
                    }
                }
            }
        }

        return results;
    }

    // ======================================================================
    // 基于敌群特征打标落档测速目标
    // ======================================================================
    public static (string CategoryKey, string CategoryLabelZh, double TargetMinRounds, double TargetMaxRounds) ClassifyEncounterTarget(
        EncounterDefV2 encounter,
        string gameplayId = null,
        int star = 1)
    {
        // All identifying fields are joined into one lowercase haystack so one keyword scan covers
        // id, category, name, source tag and gameplay id. Null fields become empty, and
        // lowercasing leaves the Chinese keywords unchanged.
        var id = string.Join(" ", new[]
        {
            encounter.EncounterId,
            encounter.Category,
            encounter.DisplayName,
            encounter.SourceTag,
            gameplayId ?? string.Empty
        }).ToLowerInvariant();

        // Rules are checked from hardest to easiest and the first hit wins. A hardcore keyword
        // therefore beats any dungeon or elite keyword in the same text.
        if (ContainsAny(id, "tiangang", "disha", "guixu", "shenqi", "天罡", "地煞", "归墟", "神器", "生死劫", "hardcore"))
        {
            return ("hardcore_boss", "天罡地煞/归墟", 6.0, 12.0);
        }

        if (ContainsAny(id, "dungeon", "fuben", "wuji", "shuilu", "chechi", "heifeng", "副本", "周常", "乌鸡", "水陆"))
        {
            return ("weekly_dungeon", "周常副本", 4.0, 7.0);
        }

        // Star 2 or higher, or a difficulty multiplier of at least 1.2, promotes an unmatched
        // encounter to elite. For example, an id containing "ghost_king" gets a 2.5 to 5.0 round
        // target.
        if (star >= 2 || encounter.DifficultyMultiplier >= 1.2 ||
            ContainsAny(id, "ghost_king", "鬼王", "brigand_king", "leader", "elite", "精英", "boss", "首领"))
        {
            return ("elite_ghost_king", "精英/鬼王", 2.5, 5.0);
        }

        return ("daily_normal", "日常普通", 1.5, 3.0);
    }

    // ======================================================================
    // 挡位分档落档算法（红黄绿判定）
    // ======================================================================
    public static (string StatusColor, string VerdictZh) EvaluateTierVerdict(
        string tierKey,
        string tierLabelZh,
        string categoryKey,
        double targetMinRounds,
        double targetMaxRounds,
        double avgRounds,
        double p90Rounds,
        double winRatePct,
        double partyDeathRatePct)
    {
        // A win rate above 100 is clamped so the wipe rate never goes negative. A 60% win rate
        // gives a 40% wipe rate.
        var wipeRatePct = Math.Max(0.0, 100.0 - winRatePct);
        // The label in every verdict grades the measured average, not the target. A tier that is
        // running slow can therefore show a higher grade than the benchmark.
        var gradeLabel = ClassifyRoundGrade(avgRounds).LabelZh;
        var benchmarkGradeCode = ResolveTargetRoundGrade(categoryKey, targetMinRounds, targetMaxRounds).GradeCode;
        // The anchor comes from the target grade. daily_normal maps to G-T2 and anchors on
        // 70_advanced, while hardcore_boss maps to G-T4 and anchors on 80_graduated.
        var anchorTier = ResolveAnchorTierForGrade(benchmarkGradeCode).GradeCode;
        var isGraduatedAnchor = string.Equals(anchorTier, "80_graduated", StringComparison.OrdinalIgnoreCase);
        var isAnchorTier = string.Equals(tierKey, anchorTier, StringComparison.OrdinalIgnoreCase);

        // 1. 日常普通战绝对不容许 8 回合以上的迁延刮痧（数值系数超标瓶颈）
        if (string.Equals(categoryKey, "daily_normal", StringComparison.OrdinalIgnoreCase)
            && (isAnchorTier || string.Equals(tierKey, "80_graduated", StringComparison.OrdinalIgnoreCase))
            && avgRounds > 8.0)
        {
            return ("red", $"[{gradeLabel}] 数值木桩刮痧告警：{tierLabelZh} 打日常平均耗时 {avgRounds:0.0} 回合（> 8.0 回合），请排查怪物血防或伤害系数。");
        }

        // 2. 50分平民灭队率控制（阶梯战力墙：天罡等副本允许高难，常规日常/精英灭队率不应 > 30%）
        if (string.Equals(tierKey, "50_starter", StringComparison.OrdinalIgnoreCase) && wipeRatePct > 30.0)
        {
            // The steps are ordered and the first one that matches returns. Wipe-rate checks run
            // before win-rate and pacing checks, so a failing 50-point tier is never judged on
            // rounds.
            if (isGraduatedAnchor)
            {
                // 80 分准毕业锚定副本：50 分灭队属于正常的高难战力墙收口
                return ("yellow", $"[{gradeLabel}] {tierLabelZh} 触发高难战力墙（灭队率 {wipeRatePct:0.0}%，平均 {avgRounds:0.0} 回合），符合天罡/高难准入区分度预期。");
            }

            // When the anchor is not the graduated tier, a wipe rate above 30% and below 50% is
            // yellow and 50% or more is red. A 40% wipe rate is yellow.
            var severity = wipeRatePct >= 50.0 ? "red" : "yellow";
            return (severity, $"[{gradeLabel}] {tierLabelZh} 灭队率过高（灭队率 {wipeRatePct:0.0}% > 30% 警戒线，平均 {avgRounds:0.0} 回合），平民入门门槛过陡。");
        }

        // 3. 70分进阶在 80 分锚定副本中灭队率 > 30% 时，顶多黄灯
        if (isGraduatedAnchor && string.Equals(tierKey, "70_advanced", StringComparison.OrdinalIgnoreCase) && wipeRatePct > 30.0)
        {
            return ("yellow", $"[{gradeLabel}] {tierLabelZh} 在高难攻坚战胜率 {winRatePct:0.0}%（存在战力墙，主锚定看 80分准毕业）。");
        }

        // 4. 锚定档必须85%以上的胜率兜底
        if (isAnchorTier && winRatePct < 85.0)
        {
            return ("red", $"[{gradeLabel}] {tierLabelZh}（主锚定档）胜率不足（仅 {winRatePct:0.0}%，倒地率 {partyDeathRatePct:0.0}%），核心体验存在翻车风险。");
        }

        // 5. 80分准毕业必须在90%以上的胜率（不得容忍战力不足）
        if (!isGraduatedAnchor && string.Equals(tierKey, "80_graduated", StringComparison.OrdinalIgnoreCase) && winRatePct < 90.0)
        {
            return ("red", $"[{gradeLabel}] {tierLabelZh} 胜率不足（仅 {winRatePct:0.0}%，倒地率 {partyDeathRatePct:0.0}%），准毕业阵容打常规本存在翻车风险。");
        }

        // The endgame tier has the strictest floor and is checked whatever the anchor.
        if (string.Equals(tierKey, "95_endgame", StringComparison.OrdinalIgnoreCase) && winRatePct < 95.0)
        {
            return ("red", $"[{gradeLabel}] {tierLabelZh} 胜率偏低（仅 {winRatePct:0.0}%），极限大成配置仍出现战败，请排查秒杀或机制异常。");
        }

        // 6. 回合上限判定（按分档偏移调整：50分允许慢 45%，80分锚定时 70分允许慢 35%，其余保持在目标上限）
        double toleranceMaxRounds;
        if (string.Equals(tierKey, "50_starter", StringComparison.OrdinalIgnoreCase))
        {
            // Slower tiers get a stretched ceiling. With a target maximum of 5.0, the 50-point
            // tier tolerates 7.25 rounds and only turns red above 10.875.
            toleranceMaxRounds = targetMaxRounds * 1.45;
        }
        else if (isGraduatedAnchor && string.Equals(tierKey, "70_advanced", StringComparison.OrdinalIgnoreCase))
        {
            toleranceMaxRounds = targetMaxRounds * 1.35;
        }
        else
        {
            toleranceMaxRounds = targetMaxRounds;
        }

        // 7. 节奏判定
        if (avgRounds > toleranceMaxRounds * 1.5)
        {
            return ("red", $"[{gradeLabel}] {tierLabelZh} 平均耗时 {avgRounds:0.0} 回合（P90 {p90Rounds:0.0}），严重超出参考上限 {toleranceMaxRounds:0.0} 回合。");
        }

        if (avgRounds > toleranceMaxRounds)
        {
            return ("yellow", $"[{gradeLabel}] {tierLabelZh} 节奏略慢：平均 {avgRounds:0.0} 回合（P90 {p90Rounds:0.0}），高于目标上限 {toleranceMaxRounds:0.0} 回合，胜率 {winRatePct:0.0}%。");
        }

        // The too-fast and high-death checks apply only to the anchor tier. Faster non-anchor
        // tiers always pass pacing.
        if (isAnchorTier && avgRounds < targetMinRounds)
        {
            return ("yellow", $"[{gradeLabel}] {tierLabelZh}（主锚定档）秒杀偏快：平均 {avgRounds:0.0} 回合（低于下限 {targetMinRounds:0.0} 回合），玩家出手机会偏少。");
        }

        if (isAnchorTier && partyDeathRatePct > 25.0)
        {
            return ("yellow", $"[{gradeLabel}] {tierLabelZh}（主锚定档）倒地率偏高（{partyDeathRatePct:0.0}%），虽在 {avgRounds:0.0} 回合取胜但怪物爆发偏高。");
        }

        return ("green", $"[{gradeLabel}] 绿灯达标：{tierLabelZh} 平均 {avgRounds:0.0} 回合（P90 {p90Rounds:0.0}），胜率 {winRatePct:0.0}%，场均倒地 {partyDeathRatePct:0.0}%。");
    }

    // ======================================================================
    // 综合总评测报告落档算法（5 级回合分档 + 四分档阶梯区分度验收）
    // ======================================================================
    public static (string StatusColor, string VerdictZh) EvaluateOverallReport(
        string categoryLabelZh,
        double targetMinRounds,
        double targetMaxRounds,
        IReadOnlyList<BenchmarkTtkTierResultDto> tierResults,
        string targetRoundGradeLabelZh = null,
        string targetAnchorTierLabelZh = null)
    {
        // An empty result list is reported red instead of defaulting to green. A null list throws.
        if (tierResults.Count == 0)
        {
            return ("red", "未产生任何分档评估结果。");
        }

        // The overall color is the worst tier color: any red wins, then any yellow, otherwise
        // green.
        var hasRed = tierResults.Any(t => string.Equals(t.StatusColor, "red", StringComparison.OrdinalIgnoreCase));
        var hasYellow = tierResults.Any(t => string.Equals(t.StatusColor, "yellow", StringComparison.OrdinalIgnoreCase));

        var overallColor = hasRed ? "red" : (hasYellow ? "yellow" : "green");

        // 差异化分档阶梯表达
        var tier50 = tierResults.FirstOrDefault(t => t.TierKey == "50_starter");

        // TierKey is matched with case-sensitive equality, and only the first entry for each key
        // is used.
        var tier70 = tierResults.FirstOrDefault(t => t.TierKey == "70_advanced");
        var tier80 = tierResults.FirstOrDefault(t => t.TierKey == "80_graduated");
        var tier95 = tierResults.FirstOrDefault(t => t.TierKey == "95_endgame");

        // Hints are always ordered 50, 70, 80, 95. Absent tiers yield empty strings and are
        // dropped from the joined text.
        var scalingDesc = string.Join(" / ", new[]
        {
            BuildTierGradeHint("50分", tier50),
            BuildTierGradeHint("70分", tier70),
            BuildTierGradeHint("80分", tier80),
            BuildTierGradeHint("95分", tier95)
        }.Where(x => !string.IsNullOrEmpty(x)));

        // Without a supplied grade label, the target range midpoint is graded, which mirrors the
        // fallback in ResolveTargetRoundGrade.
        var resolvedGradeLabel = string.IsNullOrWhiteSpace(targetRoundGradeLabelZh)
            ? ClassifyRoundGrade((targetMinRounds + targetMaxRounds) * 0.5).LabelZh
            : targetRoundGradeLabelZh;
        var anchorSuffix = string.IsNullOrWhiteSpace(targetAnchorTierLabelZh)
            ? string.Empty
            : " · 主锚定 " + targetAnchorTierLabelZh;
        // Every status that is not "green", including unexpected strings, adds its verdict as an
        // issue. Only red and yellow affect the overall color, though.
        var issues = tierResults
            .Where(t => !string.Equals(t.StatusColor, "green", StringComparison.OrdinalIgnoreCase))
            .Select(t => t.VerdictZh)
            .ToArray();

        var verdict = issues.Length > 0
            ? $"[{categoryLabelZh} · 目标 {targetMinRounds:0.0}~{targetMaxRounds:0.0} 回合 · {resolvedGradeLabel}{anchorSuffix}] {scalingDesc} | 告警：{string.Join("；", issues)}"
            : $"[{categoryLabelZh} · 目标 {targetMinRounds:0.0}~{targetMaxRounds:0.0} 回合 · {resolvedGradeLabel}{anchorSuffix}] 四档全部绿灯：{scalingDesc}。";

        return (overallColor, verdict);
    }

    /// <summary>
    /// A stored round grade is preferred, and it is recomputed from the average only when blank. An
    /// average of 4.26 with a 92.4% win rate renders as "50分:4.3T[G-T3](胜92%)".
    /// </summary>
    internal static string BuildTierGradeHint(string prefix, BenchmarkTtkTierResultDto tier)
    {
        if (tier == null)
        {
            return string.Empty;
        }

        var tierGradeCode = string.IsNullOrWhiteSpace(tier.RoundGradeCode)
            ? ClassifyRoundGrade(tier.AvgRounds).GradeCode
            : tier.RoundGradeCode;
        return $"{prefix}:{tier.AvgRounds:0.0}T[{tierGradeCode}](胜{tier.WinRatePct:0}%)";
    }

    /// <summary>
    /// The input must already be sorted ascending because this method does not sort. It uses the
    /// nearest-rank index ceil(n*0.9)-1, so for ten values it returns the ninth.
    /// </summary>
    public static double ComputeP90(IReadOnlyList<double> sortedValues)
    {
        if (sortedValues.Count == 0)
        {
            return 0.0;
        }

        var index = (int)Math.Ceiling((sortedValues.Count * 0.9)) - 1;
        // The clamp keeps a single value at index 0. The result is rounded to two decimals, with
        // midpoints rounded away from zero.
        index = Math.Clamp(index, 0, sortedValues.Count - 1);
        return Math.Round(sortedValues[index], 2, MidpointRounding.AwayFromZero);
    }

    public static double StarScalingMultiplier(int star)
    {
        // Stars are clamped to the range 1 to 10, and each star above 1 adds 0.14. Star 3 gives
        // 1.28, star 10 or higher gives 2.26, and zero or negative stars give 1.0.
        var normalized = Math.Clamp(star, 1, 10);
        return normalized <= 1 ? 1.0 : 1.0 + ((normalized - 1) * 0.14);
    }

    private static bool ContainsAny(string text, params string[] needles)
    {
        foreach (var needle in needles)
        {
            // Matching is ordinal and case-sensitive, which is why ClassifyEncounterTarget
            // lowercases the text before calling this.
            if (text.Contains(needle, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    // 五级回合数分档词典。
    public static readonly IReadOnlyList<RoundGradeTierSpecDto> FiveLevelRoundGrades = new[]
    {
        new RoundGradeTierSpecDto { GradeCode = "G-T1", LabelZh = "G-T1: 1回合", NominalRounds = 1, MinRoundsInclusive = 0.0,  MaxRoundsExclusive = 2.0,   AnchorTierKey = "70_advanced",   AnchorTierLabelZh = "70分·单机进阶",   DescriptionZh = "一回合速清/秒杀档（< 2.0 回合 · 锚定 70分单机进阶，50分允许2~3回合）" },
        new RoundGradeTierSpecDto { GradeCode = "G-T2", LabelZh = "G-T2: 3回合", NominalRounds = 3, MinRoundsInclusive = 2.0,  MaxRoundsExclusive = 4.0,   AnchorTierKey = "70_advanced",   AnchorTierLabelZh = "70分·单机进阶",   DescriptionZh = "日常轻快三回合基准（2.0 ~ <4.0 回合 · 锚定 70分单机进阶，80/95允许1~2回合速通）" },
        new RoundGradeTierSpecDto { GradeCode = "G-T3", LabelZh = "G-T3: 5回合", NominalRounds = 5, MinRoundsInclusive = 4.0,  MaxRoundsExclusive = 7.5,   AnchorTierKey = "70_advanced",   AnchorTierLabelZh = "70分·单机进阶",   DescriptionZh = "精英/鬼王/周常五回合基准（4.0 ~ <7.5 回合 · 锚定 70分单机进阶，50分允许略慢/轻微伤亡）" },
        new RoundGradeTierSpecDto { GradeCode = "G-T4", LabelZh = "G-T4: 10回合", NominalRounds = 10, MinRoundsInclusive = 7.5, MaxRoundsExclusive = 15.0, AnchorTierKey = "80_graduated", AnchorTierLabelZh = "80分·单机准毕业", DescriptionZh = "高难攻坚/天罡地煞十回合基准（7.5 ~ <15.0 回合 · 锚定 80分单机准毕业，50/70允许战力墙）" },
        new RoundGradeTierSpecDto { GradeCode = "G-T5", LabelZh = "G-T5: 15+回合", NominalRounds = 15, MinRoundsInclusive = 15.0, MaxRoundsExclusive = null,    AnchorTierKey = "80_graduated", AnchorTierLabelZh = "80分·单机准毕业", DescriptionZh = "超长消耗/极限挑战档（>= 15.0 回合 · 锚定 80分单机准毕业/95分可破壁）" }
    };

    /// <summary>
    /// Alias keys are case-insensitive. They are consulted both for the requested encounter id and
    /// for each id harvested from a blueprint, and every key maps to one of two target ids.
    /// </summary>
    private static readonly Dictionary<string, string> EncounterAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["enc_zg_normal"] = "enc_zhuagui_xuegui",
        ["zg_normal"] = "enc_zhuagui_xuegui",
        ["zhuagui_normal"] = "enc_zhuagui_xuegui",
        ["enc_zg_ghost_king"] = "enc_zhuagui_ghost_king",
        ["zg_ghost_king"] = "enc_zhuagui_ghost_king",
        ["ghost_king"] = "enc_zhuagui_ghost_king"
    };
}
