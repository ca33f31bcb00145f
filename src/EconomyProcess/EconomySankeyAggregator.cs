/*
 * Turns signed ledger records for one asset into a Sankey report. Records are first filtered by
 * asset through MatchesAsset, then split by sign: positive deltas go to a faucet bucket and
 * negative deltas to a sink bucket, each chosen by a keyword classifier. The bucket sums become
 * shares of total inflow or outflow, which are compared with per-asset target shares and graded
 * green, yellow or red. The result holds nodes, links routed through the central pool node, and
 * radar items with suggestion text. BuildSimulated500hRecords builds synthetic records in the same
 * input shape, so its output can be passed straight to AggregateRecords. The static template lists
 * fix both the node order and the set of accumulator keys that the classifiers must hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 账本 → 桑基图聚合。
///
/// 输入：<see cref="EconomyLedgerEntry"/> (L1 真实账本) 或 记录级 <see cref="EconomyLedgerRecordInput"/>
/// 输出：<see cref="EconomySankeyReportDto"/> —— 按 资产(银两/流通银两、储备金、功德、仙玉、精铁、8宝石...) 分流统计。
///
/// 口径：
/// - delta_amount > 0 → 水龙头（产出）；delta_amount < 0 → 熔炉（回笼/消耗）
/// - 产出节点按 system_domain/source_id 识别 R00-R07 日常；
/// - 消耗节点按 system_domain/source_id 识别 MK-2 军火/MK-1 宝石/MK-1 修理/PR 技能打书；
/// - 兜底：没有 system_domain 的旧数据按 source_id 关键词推断。
/// </summary>
public static class EconomySankeyAggregator
{
    /// <summary>默认偏差告警阈值（±15%）。</summary>
    public const double DefaultAlertThresholdPct = 15.0;

    /// <summary>红色告警阈值下限（25%）。</summary>
    public const double RedAlertThresholdPct = 25.0;

    /// <summary>
    /// Shared middle node of the graph. Every faucet link points into it, and every sink link and
    /// the retention link start from it, so inflow and outflow meet at one column.
    /// </summary>
    public const string CentralPoolNodeId = "pool.central_circulation";

    /// <summary>
    /// Order matters here: the first entry (silver) is the fallback descriptor in
    /// GetAssetDescriptor. Currency entries carry empty template-id lists, so template-id matching
    /// in MatchesAsset can only succeed for the material assets.
    /// </summary>
    private static readonly IReadOnlyList<SankeyAssetDescriptor> SupportedAssets =
    [
        // —— 货币类
        new("silver", "流通银两", "currency", "两", []),
        new("reserve_silver", "储备金", "currency", "两", []),
        new("merit", "功德门票", "currency", "点", []),
        new("xianyu", "仙玉", "currency", "点", []),
        // —— 精铁系列
        new("refined_iron", "百炼精铁", "material", "块",
            [14002, 14003, 14004, 14005, 14006, 14007, 14008, 14009, 14010]),
        // —— 8 种宝石（低档 14022-14028 + 14036）
        new("core_gem_8", "8种精简宝石", "material", "颗",
            [14022, 14023, 14024, 14025, 14026, 14027, 14028, 14036]),
        // —— 精魄灵石
        new("jingpo_stone", "精魄灵石(强化催化)", "material", "枚",
            [14015, 14030, 21501, 21505]),
        // —— 器魂晶 / 天工锻造粹
        new("qihun_crystal", "器魂晶/天工锻造粹", "material", "枚",
            [14016, 14017, 21502, 21503, 22001, 22002, 22003, 22004]),
        // —— 兽决 / 魔兽要诀
        new("pet_book", "魔兽要诀/高级兽决", "material", "本",
            [11005, 11006, 20401, 20402])
    ];

    /// <summary>返回桑基图支持的全部资产。</summary>
    public static IReadOnlyList<SankeyAssetDescriptor> GetSupportedAssets() => SupportedAssets;

    /// <summary>
    /// Maps English, pinyin and Chinese aliases onto the nine canonical asset keys after trimming
    /// and lower-casing. Lower-casing only affects Latin letters, so Chinese aliases must match
    /// exactly. Example: " Gems " becomes "gems" and maps to core_gem_8; "gold" matches nothing and
    /// becomes silver.
    /// </summary>
    public static string NormalizeAssetKey(string? rawAssetKey)
    {
        // A null, empty or whitespace key selects the silver report rather than failing.
        if (string.IsNullOrWhiteSpace(rawAssetKey)) return "silver";
        var k = rawAssetKey.Trim().ToLowerInvariant();
        // The default arm sends every unrecognised key to silver, so this method can only ever
        // return one of the nine keys listed in SupportedAssets.
        return k switch
        {
            "silver" or "银两" or "流通银两" => "silver",
            "reserve_silver" or "reservesilver" or "储备金" => "reserve_silver",
            "merit" or "功德" or "功德值" or "功德门票" => "merit",
            "xianyu" or "仙玉" => "xianyu",
            "refined_iron" or "iron" or "bailian_jingtie" or "百炼精铁" or "精铁" => "refined_iron",
            "core_gem_8" or "gem_8" or "gem" or "gems" or "宝石" or "8种宝石" => "core_gem_8",
            "jingpo_stone" or "jingpo" or "jingpo_lingshi" or "精魄灵石" => "jingpo_stone",
            "qihun_crystal" or "qihun" or "duanzaocui" or "器魂晶" or "天工锻造粹" => "qihun_crystal",
            "pet_book" or "petbook" or "shoujue" or "兽决" or "魔兽要诀" or "高级魔兽要诀" => "pet_book",
            _ => "silver"
        };
    }

    /// <summary>
    /// Resolves any raw key to its descriptor by normalising it first.
    /// </summary>
    public static SankeyAssetDescriptor GetAssetDescriptor(string? assetKey)
    {
        var normalized = NormalizeAssetKey(assetKey);
        // Because NormalizeAssetKey only returns keys present in SupportedAssets, the search finds
        // a match. The fallback to the first entry (silver) matches what the normaliser would pick
        // anyway.
        return SupportedAssets.FirstOrDefault(a =>
                   string.Equals(a.AssetKey, normalized, StringComparison.OrdinalIgnoreCase))
               ?? SupportedAssets[0];
    }

    /// <summary>
    /// 把一批账本流水按资产聚合成报表（Web 矩阵用）。
    /// </summary>
    public static EconomySankeyReportDto Aggregate(
        IEnumerable<EconomyLedgerEntry> ledgerEntries,
        string assetKey = "silver",
        string dataSourceMode = "ledger_live",
        double alertThresholdPct = DefaultAlertThresholdPct)
    {
        // The null check runs eagerly, before any enumeration starts.
        ArgumentNullException.ThrowIfNull(ledgerEntries);
        // The projection is lazy, so each entry is converted only when AggregateRecords enumerates
        // it. That enumeration happens once, inside its single foreach.
        var records = ledgerEntries.Select(e =>
            EconomyLedgerRecordInput.FromLedgerEntry(e));
        // All aggregation logic lives in AggregateRecords; this overload only adapts the input
        // type.
        return AggregateRecords(records, assetKey, dataSourceMode, alertThresholdPct);
    }

    /// <summary>
    /// 按记录级账本（含 system_domain / ledger_account_id）聚合桑基图。
    /// </summary>
    public static EconomySankeyReportDto AggregateRecords(
        IEnumerable<EconomyLedgerRecordInput> records,
        string assetKey = "silver",
        string dataSourceMode = "ledger_live",
        double alertThresholdPct = DefaultAlertThresholdPct)
    {
        // Records are enumerated exactly once below, so a one-shot sequence is acceptable.
        ArgumentNullException.ThrowIfNull(records);
        // normalizedKey comes from the resolved descriptor, so target tables and output labels
        // always agree on the same asset.
        var descriptor = GetAssetDescriptor(assetKey);
        var normalizedKey = descriptor.AssetKey;
        // A zero, negative or NaN threshold fails the comparison and falls back to the 15%
        // default. The value actually used is echoed in the report.
        var threshold = alertThresholdPct > 0 ? alertThresholdPct : DefaultAlertThresholdPct;

        // Both accumulators are pre-seeded with every template node id at zero. Every value the
        // two classifiers can return is one of these ids, so the += below never misses a key, and
        // nodes with no traffic still appear in the output.
        var faucetAccum = FaucetTemplates.ToDictionary(t => t.NodeId, _ => 0L, StringComparer.OrdinalIgnoreCase);
        var sinkAccum = SinkTemplates.ToDictionary(t => t.NodeId, _ => 0L, StringComparer.OrdinalIgnoreCase);

        // Counts only records that passed the null, zero-delta and asset filters.
        var matchedCount = 0;
        foreach (var rec in records)
        {
            // Zero deltas carry no flow in either direction and are neither counted nor
            // classified.
            if (rec is null || rec.DeltaAmount == 0) continue;
            // Asset filtering happens before the sign split, so one record is judged against one
            // asset per call. The same record can still count toward several assets across
            // separate calls.
            if (!MatchesAsset(rec, descriptor)) continue;
            matchedCount++;

            // A positive delta is an inflow into the pool; its node is picked from domain, source
            // and stage text.
            if (rec.DeltaAmount > 0)
            {
                var faucetId = ClassifyFaucetNodeId(rec.SystemDomain, rec.SourceId, rec.StageId);
                faucetAccum[faucetId] += rec.DeltaAmount;
            }
            else
            {
                // Sink amounts are stored as positive magnitudes, so both sides sum and share the
                // same way.
                var amount = Math.Abs(rec.DeltaAmount);
                var sinkId = ClassifySinkNodeId(rec.SystemDomain, rec.SourceId, rec.StageId);
                sinkAccum[sinkId] += amount;
            }
        }

        // Totals are taken from the accumulators after the loop. Every node share below is
        // computed against these two sums.
        var totalFaucet = faucetAccum.Values.Sum();
        var totalSink = sinkAccum.Values.Sum();
        // Net retention can be negative when outflow exceeds inflow; it is reported as-is.
        var poolDelta = totalFaucet - totalSink;
        // Outflow as a percentage of inflow, rounded to two places. Example: 8,000,000 in and
        // 6,500,000 out gives 81.25. It can exceed 100, and it reports 0 when there is no inflow,
        // even if sinks exist.
        var drainRatePct = totalFaucet > 0
            ? Math.Round(totalSink / (double)totalFaucet * 100.0, 2)
            : 0.0;

        // silver, reserve_silver and xianyu have no dedicated table, so they get the template
        // default percentages.
        var targetFaucet = GetFaucetTargetShares(normalizedKey);
        var targetSink = GetSinkTargetShares(normalizedKey);

        // Lists are presized from the template counts. Links are only added for nodes with flow,
        // so that list starts empty.
        var faucetNodes = new List<EconomySankeyNodeDto>(FaucetTemplates.Count);
        var sinkNodes = new List<EconomySankeyNodeDto>(SinkTemplates.Count);
        var radarItems = new List<TargetDeviationRadarItemDto>(FaucetTemplates.Count + SinkTemplates.Count);
        var links = new List<EconomySankeyLinkDto>();

        // Iterating templates rather than accumulator entries fixes the output order to the
        // template order.
        foreach (var tpl in FaucetTemplates)
        {
            var amount = faucetAccum[tpl.NodeId];
            // Share of total inflow. Example: 2,800,000 of 8,000,000 gives 35.0.
            var actualPct = totalFaucet > 0 ? Math.Round(amount / (double)totalFaucet * 100.0, 2) : 0.0;
            // Falls back to the template default for any node id absent from the asset's target
            // table.
            var targetPct = targetFaucet.GetValueOrDefault(tpl.NodeId, tpl.DefaultSilverTargetPct);
            // Signed gap in percentage points. Example: actual 35.0 against target 28 gives +7.0,
            // which is green at a 15 threshold.
            var deviation = Math.Round(actualPct - targetPct, 2);
            var alertLevel = ResolveAlertLevel(deviation, threshold);

            // A node is emitted for every template, including zero-amount ones, so the faucet
            // column always has all seven nodes.
            faucetNodes.Add(new EconomySankeyNodeDto(
                tpl.NodeId, tpl.Code, tpl.TitleZh, "faucet", amount,
                actualPct, targetPct, deviation, alertLevel,
                tpl.RecommendedDomainKey, tpl.RecommendedKnobKey));

            // Zero-flow nodes get no link, which keeps empty ribbons out of the diagram.
            if (amount > 0)
            {
                // A faucet link runs node → pool and carries that node's share of total inflow.
                links.Add(new EconomySankeyLinkDto(
                    tpl.NodeId, tpl.TitleZh, CentralPoolNodeId, $"全服{descriptor.DisplayNameZh}总池",
                    amount, actualPct));
            }

            // Nodes with both a zero target and zero flow stay out of the radar. They never raise
            // an alert, because a 0 − 0 deviation is green.
            if (targetPct > 0 || amount > 0)
            {
                // The asset's display name is passed in so the suggestion text names the asset.
                radarItems.Add(BuildRadarItem(tpl, amount, actualPct, targetPct, deviation, alertLevel, threshold, descriptor.DisplayNameZh));
            }
        }

        // Same procedure as the faucet loop, but shares are computed against total outflow.
        foreach (var tpl in SinkTemplates)
        {
            var amount = sinkAccum[tpl.NodeId];
            // The node's own percentage is its share of total outflow, so the sink node shares sum
            // to about 100 on their own.
            var actualPct = totalSink > 0 ? Math.Round(amount / (double)totalSink * 100.0, 2) : 0.0;
            var targetPct = targetSink.GetValueOrDefault(tpl.NodeId, tpl.DefaultSilverTargetPct);
            var deviation = Math.Round(actualPct - targetPct, 2);
            var alertLevel = ResolveAlertLevel(deviation, threshold);

            sinkNodes.Add(new EconomySankeyNodeDto(
                tpl.NodeId, tpl.Code, tpl.TitleZh, "sink", amount,
                actualPct, targetPct, deviation, alertLevel,
                tpl.RecommendedDomainKey, tpl.RecommendedKnobKey));

            if (amount > 0)
            {
                // The link width is expressed against total inflow instead, so sink ribbons and
                // the retention ribbon are read on the same scale as the faucet side. Example:
                // 2,000,000 out of 8,000,000 in gives 25.0. With no inflow, the node's outflow
                // share is used instead.
                var share = totalFaucet > 0
                    ? Math.Round(amount / (double)totalFaucet * 100.0, 2)
                    : actualPct;
                // A sink link runs pool → node, the reverse direction of the faucet links.
                links.Add(new EconomySankeyLinkDto(
                    CentralPoolNodeId, $"全服{descriptor.DisplayNameZh}总池", tpl.NodeId, tpl.TitleZh,
                    amount, share));
            }

            // Same radar inclusion rule as on the faucet side.
            if (targetPct > 0 || amount > 0)
            {
                radarItems.Add(BuildRadarItem(tpl, amount, actualPct, targetPct, deviation, alertLevel, threshold, descriptor.DisplayNameZh));
            }
        }

        // Only a positive surplus gets a retention ribbon. A net drain produces no extra link; it
        // shows only through NetRetention and DrainRatePct.
        if (poolDelta > 0)
        {
            // Example: 8,000,000 in and 6,500,000 out leaves 1,500,000, which is 18.75% of inflow.
            var retainedPct = totalFaucet > 0 ? Math.Round(poolDelta / (double)totalFaucet * 100.0, 2) : 0.0;
            links.Add(new EconomySankeyLinkDto(
                CentralPoolNodeId, $"全服{descriptor.DisplayNameZh}总池",
                "pool.net_retention", "玩家活跃留存蓄水池", poolDelta, retainedPct));
        }

        // Recomputes the node sums and checks them against the totals and the pool delta. This
        // cross-check is reported as IsLedgerBalancedPennyExact.
        var totalsMatch = faucetNodes.Sum(n => n.Amount) == totalFaucet
                          && sinkNodes.Sum(n => n.Amount) == totalSink
                          && (totalFaucet - totalSink) == poolDelta;

        // IsAlertTriggered is true for both yellow and red items, so this counts every non-green
        // radar entry.
        var alertCount = radarItems.Count(r => r.IsAlertTriggered);

        // GeneratedAtUtc is read from the wall clock, so two reports built from identical input
        // still differ in that field.
        return new EconomySankeyReportDto(
            AssetKey: descriptor.AssetKey,
            AssetNameZh: descriptor.DisplayNameZh,
            AssetCategory: descriptor.Category,
            UnitZh: descriptor.UnitZh,
            DataSourceMode: dataSourceMode,
            MatchedRecordCount: matchedCount,
            TotalFaucetInflow: totalFaucet,
            TotalSinkOutflow: totalSink,
            NetRetention: poolDelta,
            DrainRatePct: drainRatePct,
            IsLedgerBalancedPennyExact: totalsMatch,
            DeviationAlertThresholdPct: threshold,
            AlertCount: alertCount,
            FaucetNodes: faucetNodes,
            SinkNodes: sinkNodes,
            Links: links,
            DeviationRadar: radarItems,
            GeneratedAtUtc: DateTimeOffset.UtcNow);
    }

    /// <summary>
    /// [虚拟500h沙盘] 按旋钮覆盖值与账号档（标准/硬核/休闲）生成模拟账本记录（流水号以 sim500h_ 开头）。
    /// 账号档系数对所有产出与消耗统一缩放。
    /// </summary>
    public static IReadOnlyList<EconomyLedgerRecordInput> BuildSimulated500hRecords(
        string profileMix = "standard_500h",
        IReadOnlyDictionary<string, double>? knobOverrides = null)
    {
        // A null override map behaves like an empty one, so every knob falls back to its baseline
        // and its scale becomes 1.
        var k = knobOverrides ?? new Dictionary<string, double>(0);
        // 旋钮倍率 = 当前值 / 基准值
        var capScale = GetKnob(k, "daily_full_reward_cap", 30) / 30.0;
        // Each scale is the current knob value divided by its baseline. Example: a decay rate of
        // 0.45 gives 1.5, turning the 2,000,000 feizei inflow into 3,000,000 before the profile
        // factor.
        var feizeiScale = GetKnob(k, "feizei_ring20_decay_rate", 0.3) / 0.3;
        // 熔炉侧：涨停板商人溢价与共享技能消耗倍率
        var ceilingScale = GetKnob(k, "ceiling_shop_premium_coeff", 1.35) / 1.35;
        // With the baseline of 7, a multiplier of 14 doubles the 1,700,000 skill sink to
        // 3,400,000.
        var skillScale = GetKnob(k, "shared_skill_cost_multiplier", 7) / 7.0;
        // 峰值定格解锁次数 X 以 10 为基准：倍率 = 10 / X，X 越大军火熔炉消耗越低
        var peakScale = 10.0 / Math.Max(1.0, GetKnob(k, "peak_snapshot_interval_x", 10));

        // The profile name is compared case-insensitively. Any unrecognised mix, including the
        // default, uses factor 1.00.
        var profileFactor = string.Equals(profileMix, "hardcore_8h", StringComparison.OrdinalIgnoreCase) ? 1.45
            : string.Equals(profileMix, "casual_2h", StringComparison.OrdinalIgnoreCase) ? 0.65
            : 1.00;

        // Emit closes over this context. It supplies one timestamp for every record, the running
        // sequence and the per-resource running balances.
        var ctx = new Build500hContext
        {
            ProfileFactor = profileFactor,
            Now = DateTimeOffset.UtcNow,
            Records = new List<EconomyLedgerRecordInput>(64)
        };

        // ============================================================
        // 本币-银两 (silver) · 日常 500h 产出
        // ============================================================
        Emit("silver", (long)(2_800_000 * capScale), "gp.daily.zhuagui", "R01_zhuagui_ring", "s3_settle");
        // Routed by the "feizei" keyword to the R02 node. Silver records carry no material tag, so
        // MatchesAsset compares the resource key only.
        Emit("silver", (long)( 2_000_000 * feizeiScale), "gp.daily.feizei", "R02_feizei_ring", "fz_settle");
        // "baotu" routes this record to R03.
        Emit("silver", 1_200_000, "gp.daily.baotu", "R03_wabao_silver", "wb_settle");
        // No earlier keyword matches, so "fengyao" routes this record to R04.
        Emit("silver", 1_400_000, "gp.daily.fengyao", "R04_fengyao_clear", "fy_settle");
        // "shimen" routes this record to R00. "ring20" does not contain the substring "r02", so
        // the R02 check does not catch it.
        Emit("silver", 1_000_000, "gp.daily.shimen", "R00_shimen_ring20", "sm_settle");
        // "weekly" and "jingpo" route this record to R06.
        Emit("silver", 800_000, "gp.weekly.jingpo", "R06_weekly_chain", "jp_step7");
        // "dungeon" and "wuji" route this record to R07.
        Emit("silver", 800_000, "gp.dungeon.wuji_normal", "R07_wuji_normal", "wj_boss");
        // 银两熔炉（MK-2 军火 + 涨停板商人）
        Emit("silver", -(long)(3_200_000 * peakScale), "market_sinks", "sink_forge_120_weapon_and_refine", "mk2_forge");
        // "gem" and "ceiling" route this sink to gem_and_ceiling. Example: a premium coefficient
        // of 2.7 doubles it to 4,500,000.
        Emit("silver", -(long)(2_250_000 * ceilingScale), "market_sinks", "sink_dynamic_ceiling_shop_1001_43", "mk1_gem_ceiling");
        // "repair" routes this sink to cooking_and_repair; it is not knob-scaled.
        Emit("silver", -1_250_000, "market_sinks", "sink_durability_repair_and_cook", "mk1_repair");
        // PR · 双轨技能升级
        Emit("silver", -(long)(1_700_000 * skillScale), "progression", "sink_r24_dual_track_shared_skills", "pr_skill_up");

        // ============================================================
        // 储备金 (reserve_silver)
        // ============================================================
        Emit("reserve_silver", 3_500_000, "gp.daily.zhuagui", "R01_zhuagui_reserve", "s3_settle");
        // Reserve entries use fixed amounts and are scaled only by the profile factor.
        Emit("reserve_silver", 1_800_000, "gp.daily.shimen", "R00_shimen_reserve", "sm_settle");
        // "feizei" routes this record to R02.
        Emit("reserve_silver", 1_500_000, "gp.daily.feizei", "R02_feizei_reserve", "fz_settle");
        // "weekly" and "qingyuan" route this record to R06.
        Emit("reserve_silver", 1_200_000, "gp.weekly.qingyuan", "R06_qingyuan_reserve", "qy_s3");
        // "dungeon" and "shuilu" route this record to R07.
        Emit("reserve_silver", 1_000_000, "gp.dungeon.shuilu_normal", "R07_shuilu_reserve", "sl_s3");
        // "progression" and "skill" route this sink to pet_book_and_skill.
        Emit("reserve_silver", -4_800_000, "progression", "sink_r24_independent_combat_skills", "pr_track_a");
        // No sink keyword matches, and "book_iron" does not contain "pet_book", so this sink lands
        // in the forge default.
        Emit("reserve_silver", -2_200_000, "market_sinks", "sink_forge_book_iron_merge", "mk2_merge");
        // "repair" routes this sink to cooking_and_repair.
        Emit("reserve_silver", -1_100_000, "market_sinks", "sink_repair_tier1_reserve", "mk1_repair");

        // ============================================================
        // 功德门票 (merit)
        // ============================================================
        Emit("merit", 420, "gp.daily.zhuagui", "R01_zhuagui_round10_merit", "s3_settle");
        // Merit amounts are small, so profile rounding has more visible effect here. Example:
        // casual 0.65 × 260 = 169.
        Emit("merit", 260, "gp.daily.feizei", "R02_feizei_round10_merit", "fz_settle");
        // "fengyao" routes this record to R04.
        Emit("merit", 280, "gp.daily.fengyao", "R04_fengyao_rescued_child", "fy_settle");
        // "shimen" routes this record to R00.
        Emit("merit", 340, "gp.daily.shimen", "R00_shimen_daily_merit", "sm_settle");
        // None of the gem, repair or skill keywords occur, so this sink falls to the forge
        // default.
        Emit("merit", -260, "market_sinks", "sink_weekly_jingpo_merit_ticket", "r06_ticket_forge");
        // "gem" is checked before "gate", so this record goes to gem_and_ceiling, not
        // pet_book_and_skill.
        Emit("merit", -160, "market_sinks", "sink_gem_inlay_merit_gate", "mk1_ticket");
        // "cook" routes this sink to cooking_and_repair.
        Emit("merit", -120, "market_sinks", "sink_cooking_vitality_exchange", "mk1_cook");
        // "progression" routes this sink to pet_book_and_skill.
        Emit("merit", -180, "progression", "sink_level_gate_breakthrough", "pr_gate");

        // ============================================================
        // 仙玉 (xianyu)
        // ============================================================
        Emit("xianyu", 1_200, "gp.weekly.jingpo", "R06_milestone_xianyu", "jp_step7");
        // "dungeon" routes this record to R07.
        Emit("xianyu", 800, "gp.dungeon.wuji_normal", "R07_first_clear_xianyu", "wj_boss");
        // No sink keyword matches, so this sink lands in the forge default.
        Emit("xianyu", -750, "market_sinks", "sink_forge_single_lock_lingshi", "mk2_lingshi");
        // "repair" routes this sink to cooking_and_repair.
        Emit("xianyu", -420, "market_sinks", "sink_repair_tier3_xianyu_quick", "mk1_repair3");
        // "progression" and "pet_book" route this sink to pet_book_and_skill.
        Emit("xianyu", -520, "progression", "sink_pet_book_8red_lock_slot", "mk2_pet_lock");

        // ============================================================
        // 百炼精铁 (refined_iron)
        // ============================================================
        Emit("item", 85, "gp.daily.feizei", "R02_feizei_refined_iron_main", "fz_settle", 14002, "refined_iron");
        // Item records carry a material tag, and MatchesAsset decides on that tag alone; the
        // template id is not consulted. No faucet keyword matches, so this falls to R01.
        Emit("item", 25, "gp.daily.zhuagui", "R01_zhuagui_wheel16_iron", "s3_settle", 14002, "refined_iron");
        // "baotu" routes this record to R03.
        Emit("item", 15, "gp.daily.baotu", "R03_wabao_iron_drop", "wb_settle", 14002, "refined_iron");
        // This sink lands in the forge default, matching the 100% forge target for refined iron.
        Emit("item", -110, "market_sinks", "sink_forge_50_90_merge_and_120_weapon", "mk2_forge", 14002, "refined_iron");

        // ============================================================
        // 8 宝石 (core_gem_8)
        // ============================================================
        Emit("item", 140, "gp.daily.fengyao", "R04_fengyao_8gem_main", "fy_settle", 14022, "core_gem_8");
        // The feizei gem drop routes to R02; its target for core_gem_8 is 18%.
        Emit("item", 45, "gp.daily.feizei", "R02_feizei_gem_drop", "fz_settle", 14023, "core_gem_8");
        // "wabao" and "baotu" route this record to R03.
        Emit("item", 35, "gp.daily.baotu", "R03_wabao_gem_drop", "wb_settle", 14026, "core_gem_8");
        // "wuji" and "dungeon" route this record to R07.
        Emit("item", 30, "gp.dungeon.wuji_normal", "R07_wuji_gem_drop", "wj_boss", 14028, "core_gem_8");
        // "gem" and "sub_stone" route this sink to gem_and_ceiling, matching the 100% gem target.
        Emit("item", -210, "market_sinks", "sink_gem_12_20_sub_stone_synthesize", "mk1_gem_syn", 14022, "core_gem_8");

        // ============================================================
        // 精魄灵石 (jingpo_stone)
        // ============================================================
        Emit("item", 24, "gp.weekly.jingpo", "R06_weekly_jingpo_stone_valve", "jp_step7", 14015, "jingpo_stone");
        // This sink lands in the forge default, which holds the 100% target for jingpo stone.
        Emit("item", -20, "market_sinks", "sink_forge_120_150_reinforced_catalyst", "mk2_forge120", 14015, "jingpo_stone");

        // ============================================================
        // 器魂晶 / 天工锻造粹 (qihun_crystal)
        // ============================================================
        Emit("item", 60, "gp.daily.feizei", "R02_feizei_waste_equip_source", "fz_settle", 14016, "qihun_crystal");
        // No faucet keyword matches, so this falls to R01.
        Emit("item", 40, "gp.daily.zhuagui", "R01_zhuagui_waste_equip_source", "s3_settle", 14016, "qihun_crystal");
        // No sink keyword matches; "high_book" does not contain "pet_book", so this lands in
        // forge.
        Emit("item", -85, "market_sinks", "sink_forge_10in1_high_book_and_qiling", "mk2_decompose_redeem", 14016, "qihun_crystal");

        // ============================================================
        // 兽决 / 要诀 (pet_book)
        // ============================================================
        Emit("item", 48, "gp.daily.baotu", "R03_wabao_pet_book_main", "wb_settle", 11005, "pet_book");
        // "wheel16_book" contains no R03 keyword, so this falls to R01, which has a 20% pet-book
        // target.
        Emit("item", 12, "gp.daily.zhuagui", "R01_zhuagui_wheel16_book", "s3_settle", 11005, "pet_book");
        // "progression" routes this sink to pet_book_and_skill.
        Emit("item", -52, "progression", "sink_pet_book_5pet_shared_and_10to1", "mk2_pet_book", 11005, "pet_book");

        // The list is returned in emission order; sequence numbers rise in the same order.
        return ctx.Records;

        // Local helper that scales one delta by the profile factor, updates the running balance
        // for its resource key and appends one record.
        void Emit(
            string resKey,
            long delta,
            string domain,
            string sourceId,
            string stageId,
            int? itemTemplateId = null,
            string? materialTag = null)
        {
            // A zero base delta produces no record at all.
            if (delta == 0) return;
            // Math.Round here uses banker's rounding. Example: hardcore 1.45 × 85 = 123.25 gives
            // 123.
            var scaled = (long)Math.Round(delta * ctx.ProfileFactor);
            // If scaling rounds a nonzero delta to zero, it is forced to ±1. AggregateRecords
            // skips zero deltas, so this keeps the entry visible with its original sign.
            if (scaled == 0) scaled = delta > 0 ? 1 : -1;

            // 虚拟池账户按资源累计余额
            var balanceAfter = ctx.Balances.GetValueOrDefault(resKey) + scaled;
            // Balances are keyed by the resource key, so every material emitted as "item"
            // accumulates into one shared "item" balance.
            ctx.Balances[resKey] = balanceAfter;
            // Ids read sim500h_0001, sim500h_0002 and so on. The post-increment starts at 1, and
            // D4 pads to four digits. Every record gets the same account, pool tier and timestamp.
            ctx.Records.Add(new EconomyLedgerRecordInput(
                LedgerEntryId: $"sim500h_{ctx.Seq++:D4}",
                AccountId: 10001, // 500h 沙盘使用虚拟池账户（实际聚合走全服视角）
                ResourceKey: resKey,
                DeltaAmount: scaled,
                BalanceAfter: balanceAfter,
                PoolTier: EconomyPoolTier.Pool1_CoreGrowthBound,
                SystemDomain: domain,
                SourceId: sourceId,
                StageId: stageId,
                ItemTemplateId: itemTemplateId,
                MaterialTag: materialTag,
                OccurredAtUtc: ctx.Now));
        }
    }

    // ============================================================
    // 单记录归类：账本记录 → 目标资产判定
    // ============================================================
    private static bool MatchesAsset(EconomyLedgerRecordInput rec, SankeyAssetDescriptor descriptor)
    {
        // Checks run in a fixed precedence: material tag, then resource key, then item template
        // id, then keyword guessing. The first applicable rule decides.
        var key = descriptor.AssetKey;
        // A non-blank material tag alone decides the match. An unrecognised tag normalises to
        // silver, so it can only match the silver report.
        if (!string.IsNullOrWhiteSpace(rec.MaterialTag))
            return string.Equals(NormalizeAssetKey(rec.MaterialTag), key, StringComparison.OrdinalIgnoreCase);

        // Currencies compare only the resource key. The alias helper leaves unknown keys
        // unchanged, so "item" never equals a currency key.
        if (descriptor.Category == "currency")
        {
            var rk = NormalizeCurrencyOrAssetKey(rec.ResourceKey);
            return string.Equals(rk, key, StringComparison.OrdinalIgnoreCase);
        }

        // A material asset also matches when the resource key itself names the material, for
        // example "jingtie" for refined_iron.
        if (string.Equals(NormalizeCurrencyOrAssetKey(rec.ResourceKey), key, StringComparison.OrdinalIgnoreCase))
            return true;

        // Past this point only generic item records remain candidates; any other resource key is
        // rejected.
        if (!string.Equals(rec.ResourceKey, "item", StringComparison.OrdinalIgnoreCase))
            return false;

        // Membership in the descriptor's template-id list is the strongest signal for untagged
        // items.
        if (rec.ItemTemplateId.HasValue
            && descriptor.MatchedItemTemplateIds.Contains(rec.ItemTemplateId.Value))
            return true;

        // The last resort is a keyword search over domain, source and stage. Some keywords only
        // count with a given sign, for example feizei inflow counts as refined iron. A negative
        // "forge.build" item matches both refined_iron and jingpo_stone.
        var haystack = $"{rec.SystemDomain}:{rec.SourceId}:{rec.StageId}".ToLowerInvariant();
        return key switch
        {
            "refined_iron" => haystack.Contains("iron") || haystack.Contains("jingtie") || haystack.Contains("精铁")
                               || haystack.Contains("book_iron")
                               || (haystack.Contains("feizei") && rec.DeltaAmount > 0)
                               || (haystack.Contains("zhuagui") && rec.DeltaAmount > 0)
                               || (haystack.Contains("forge.build") && rec.DeltaAmount < 0),
            "core_gem_8" => haystack.Contains("gem") || haystack.Contains("宝石") || haystack.Contains("sub_stone")
                             || (haystack.Contains("fengyao") && rec.DeltaAmount > 0) || haystack.Contains("ceiling_shop"),
            "jingpo_stone" => haystack.Contains("jingpo") || haystack.Contains("精魄") || haystack.Contains("catalyst")
                               || (haystack.Contains("weekly") && rec.DeltaAmount > 0) || haystack.Contains("xingxiu") || haystack.Contains("tiangang")
                               || haystack.Contains("menpai")
                               || (haystack.Contains("forge.build") && rec.DeltaAmount < 0),
            "qihun_crystal" => haystack.Contains("qihun") || haystack.Contains("duanzao") || haystack.Contains("decompose") || haystack.Contains("essence") || haystack.Contains("器魂") || haystack.Contains("锻造粹"),
            "pet_book" => haystack.Contains("pet_book") || haystack.Contains("petbook") || haystack.Contains("shoujue")
                           || haystack.Contains("wabao") || haystack.Contains("baotu") || haystack.Contains("兽决") || haystack.Contains("要诀"),
            _ => false
        };
    }

    /// <summary>
    /// Uses the same alias table as NormalizeAssetKey. Blank input gives an empty string, and
    /// unknown keys come back trimmed and lower-cased instead of turning into silver.
    /// </summary>
    private static string NormalizeCurrencyOrAssetKey(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
        return raw.Trim().ToLowerInvariant() switch
        {
            "silver" or "银两" or "流通银两" => "silver",
            "reserve_silver" or "reservesilver" or "储备金" => "reserve_silver",
            "merit" or "功德" or "功德值" or "功德门票" => "merit",
            "xianyu" or "仙玉" => "xianyu",
            "refined_iron" or "iron" or "bailian_jingtie" or "百炼精铁" or "精铁" => "refined_iron",
            "core_gem_8" or "gem_8" or "gem" or "gems" or "宝石" or "8种宝石" => "core_gem_8",
            "jingpo_stone" or "jingpo" or "jingpo_lingshi" or "精魄灵石" => "jingpo_stone",
            "qihun_crystal" or "qihun" or "duanzaocui" or "器魂晶" or "天工锻造粹" => "qihun_crystal",
            "pet_book" or "petbook" or "shoujue" or "兽决" or "魔兽要诀" or "高级魔兽要诀" => "pet_book",
            _ => raw.Trim().ToLowerInvariant()
        };
    }

    /// <summary>
    /// Joins the three fields with spaces, lower-cases them and tests the keyword groups in a fixed
    /// order; the first hit wins. For example, "gp.weekly.feizei" goes to R02, not R06. Text with
    /// no hit at all goes to R01.
    /// </summary>
    public static string ClassifyFaucetNodeId(string? systemDomain, string? sourceId, string? stageId = null)
    {
        var h = $"{systemDomain} {sourceId} {stageId}".ToLowerInvariant();
        // Bare codes such as "r02" match as substrings anywhere in the joined text, not only in
        // source ids.
        if (h.Contains("feizei") || h.Contains("r02") || h.Contains("飞贼")) return "faucet.r02_feizei";
        if (h.Contains("baotu") || h.Contains("wabao") || h.Contains("treasure") || h.Contains("r03") || h.Contains("宝图") || h.Contains("挖宝")) return "faucet.r03_baotu";
        if (h.Contains("fengyao") || h.Contains("biaoju") || h.Contains("r04") || h.Contains("封妖") || h.Contains("镖局")) return "faucet.r04_fengyao";
        if (h.Contains("shimen") || h.Contains("r00") || h.Contains("师门")) return "faucet.r00_shimen";
        // This weekly group is tested after R00, so a source containing both "shimen" and "weekly"
        // counts as R00.
        if (h.Contains("qingyuan") || h.Contains("silingshou") || h.Contains("jingpo") || h.Contains("weekly")
            || h.Contains("xingxiu") || h.Contains("tiangang") || h.Contains("menpai") || h.Contains("r06")
            || h.Contains("周常") || h.Contains("情缘") || h.Contains("四灵兽") || h.Contains("精魄")
            || h.Contains("星宿") || h.Contains("天罡"))
            return "faucet.r06_weekly";
        if (h.Contains("wuji") || h.Contains("shuilu") || h.Contains("dungeon") || h.Contains("r07")
            || h.Contains("乌鸡") || h.Contains("水陆") || h.Contains("副本")) return "faucet.r07_dungeon";
        // R01 doubles as the catch-all, so unrecognised inflow inflates its share and can raise a
        // deviation alert there.
        return "faucet.r01_zhuagui";
    }

    /// <summary>
    /// Uses the same first-hit scheme as the faucet classifier. The order is gem/ceiling, then
    /// cooking/repair, then skill/pet-book/progression; anything else lands in the forge node.
    /// </summary>
    public static string ClassifySinkNodeId(string? systemDomain, string? sourceId, string? stageId = null)
    {
        var h = $"{systemDomain} {sourceId} {stageId}".ToLowerInvariant();
        // Tested first, so any text containing "gem" lands here even when it also mentions a skill
        // or a gate.
        if (h.Contains("gem") || h.Contains("ceiling") || h.Contains("1001_43")
            || h.Contains("sub_stone") || h.Contains("inlay") || h.Contains("宝石") || h.Contains("涨停"))
            return "sink.gem_and_ceiling";
        if (h.Contains("cook") || h.Contains("repair") || h.Contains("durability") || h.Contains("baotu_fee")
            || h.Contains("bribe") || h.Contains("escape") || h.Contains("烹饪") || h.Contains("修理"))
            return "sink.cooking_and_repair";
        if (h.Contains("skill") || h.Contains("progression") || h.Contains("dual_track") || h.Contains("r24")
            || h.Contains("pet_book") || h.Contains("petbook") || h.Contains("shoujue") || h.Contains("gate")
            || h.Contains("技能") || h.Contains("打书") || h.Contains("兽决"))
            return "sink.pet_book_and_skill";
        // The forge node is the default bucket, so unrecognised sink text is counted as forge.
        return "sink.forge_five_ring";
    }

    /// <summary>
    /// The red bound is the larger of 25 and the threshold plus 10; both comparisons are strict. At
    /// threshold 15, a 15.0 gap is green, 15.1 to 25 is yellow, and anything above 25 is red. At
    /// threshold 20, red starts above 30.
    /// </summary>
    private static string ResolveAlertLevel(double deviationPct, double thresholdPct)
    {
        var abs = Math.Abs(deviationPct);
        if (abs > Math.Max(RedAlertThresholdPct, thresholdPct + 10)) return "red";
        if (abs > thresholdPct) return "yellow";
        return "green";
    }

    /// <summary>
    /// The alert flag is any non-green level. The suggestion text depends on whether the node is a
    /// faucet or a sink and on the sign of the deviation.
    /// </summary>
    private static TargetDeviationRadarItemDto BuildRadarItem(
        NodeTemplate tpl, long actualAmount, double actualSharePct, double targetSharePct,
        double deviationPct, string alertLevel, double thresholdPct, string assetNameZh)
    {
        var alert = !string.Equals(alertLevel, "green", StringComparison.OrdinalIgnoreCase);
        var side = tpl.Side == "faucet" ? "水龙头产出" : "熔炉回笼";
        string suggestion;
        if (!alert)
        {
            // The three-section format prints a leading + for positive values and plain 0.0 for
            // zero.
            suggestion = $"【{assetNameZh}·{side}】当前占比 {actualSharePct:0.0}% 与 500h 设定目标 {targetSharePct:0.0}% 吻合（偏差 {deviationPct:+0.0;-0.0;0.0}% 在 ±{thresholdPct:0}% 安全走廊内）。";
        }
        else if (deviationPct > 0)
        {
            // Over target: a faucet is told to tighten output, a sink to lower its per-use cost.
            // Both name the template's recommended domain and knob.
            var direction = tpl.Side == "faucet" ? "收紧产出或提前软顶衰减" : "适度下调单次消耗倍率";
            suggestion = $"⚠\uFE0F【{assetNameZh}·{side}超标 {deviationPct:+0.0}%】当前占比 {actualSharePct:0.0}% 高于 500h 目标 {targetSharePct:0.0}%（超 ±{thresholdPct:0}% 阈值），建议在 [{tpl.RecommendedDomainKey}] 拧动旋钮 `{tpl.RecommendedKnobKey}`（{tpl.KnobLabelZh}）以{direction}！";
        }
        else
        {
            // Under target: the directions reverse, raising faucet yield or increasing sink
            // pressure. A negative deviation prints with its own minus sign.
            var direction = tpl.Side == "faucet" ? "上调基础产率或放宽软顶环数" : "提高熔炉回收力度或上浮系数";
            suggestion = $"⚠\uFE0F【{assetNameZh}·{side}偏低 {deviationPct:0.0}%】当前占比 {actualSharePct:0.0}% 低于 500h 目标 {targetSharePct:0.0}%（超 ±{thresholdPct:0}% 阈值），建议在 [{tpl.RecommendedDomainKey}] 拧动旋钮 `{tpl.RecommendedKnobKey}`（{tpl.KnobLabelZh}）以{direction}！";
        }

        return new TargetDeviationRadarItemDto(
            tpl.NodeId, tpl.Code, tpl.TitleZh, tpl.Side,
            actualAmount, actualSharePct, targetSharePct, deviationPct,
            alert, alertLevel,
            tpl.RecommendedDomainKey, tpl.RecommendedKnobKey, suggestion);
    }

    // ============================================================
    // 各资产下各节点的 500h "目标账面占比"
    // ============================================================
    private static IReadOnlyDictionary<string, double> GetFaucetTargetShares(string assetKey)
    {
        // Each asset-specific table sums to 100 and lists all seven faucet ids. Assets without a
        // table use the template defaults, which also sum to 100 (28+20+12+14+10+8+8). A new
        // dictionary is built on every call.
        return assetKey switch
        {
            "refined_iron" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r02_feizei"] = 68,
                ["faucet.r01_zhuagui"] = 20,
                ["faucet.r03_baotu"] = 12,
                ["faucet.r04_fengyao"] = 0,
                ["faucet.r00_shimen"] = 0,
                ["faucet.r06_weekly"] = 0,
                ["faucet.r07_dungeon"] = 0,
            },
            "core_gem_8" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r04_fengyao"] = 56,
                ["faucet.r02_feizei"] = 18,
                ["faucet.r03_baotu"] = 14,
                ["faucet.r07_dungeon"] = 12,
                ["faucet.r01_zhuagui"] = 0,
                ["faucet.r00_shimen"] = 0,
                ["faucet.r06_weekly"] = 0,
            },
            "jingpo_stone" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r06_weekly"] = 100,
                ["faucet.r01_zhuagui"] = 0,
                ["faucet.r02_feizei"] = 0,
                ["faucet.r03_baotu"] = 0,
                ["faucet.r04_fengyao"] = 0,
                ["faucet.r00_shimen"] = 0,
                ["faucet.r07_dungeon"] = 0,
            },
            "qihun_crystal" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r02_feizei"] = 60,
                ["faucet.r01_zhuagui"] = 40,
                ["faucet.r03_baotu"] = 0,
                ["faucet.r04_fengyao"] = 0,
                ["faucet.r00_shimen"] = 0,
                ["faucet.r06_weekly"] = 0,
                ["faucet.r07_dungeon"] = 0,
            },
            "pet_book" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r03_baotu"] = 80,
                ["faucet.r01_zhuagui"] = 20,
                ["faucet.r02_feizei"] = 0,
                ["faucet.r04_fengyao"] = 0,
                ["faucet.r00_shimen"] = 0,
                ["faucet.r06_weekly"] = 0,
                ["faucet.r07_dungeon"] = 0,
            },
            "merit" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["faucet.r01_zhuagui"] = 32,
                ["faucet.r02_feizei"] = 20,
                ["faucet.r04_fengyao"] = 22,
                ["faucet.r00_shimen"] = 26,
                ["faucet.r03_baotu"] = 0,
                ["faucet.r06_weekly"] = 0,
                ["faucet.r07_dungeon"] = 0,
            },
            _ => FaucetTemplates.ToDictionary(t => t.NodeId, t => t.DefaultSilverTargetPct, StringComparer.OrdinalIgnoreCase),
        };
    }

    /// <summary>
    /// Each material table puts 100 on a single sink node. The default (38+27+15+20) serves silver,
    /// reserve_silver, merit and xianyu.
    /// </summary>
    private static IReadOnlyDictionary<string, double> GetSinkTargetShares(string assetKey)
    {
        return assetKey switch
        {
            "refined_iron" or "jingpo_stone" or "qihun_crystal" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["sink.forge_five_ring"] = 100,
                ["sink.gem_and_ceiling"] = 0,
                ["sink.cooking_and_repair"] = 0,
                ["sink.pet_book_and_skill"] = 0,
            },
            "core_gem_8" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["sink.gem_and_ceiling"] = 100,
                ["sink.forge_five_ring"] = 0,
                ["sink.cooking_and_repair"] = 0,
                ["sink.pet_book_and_skill"] = 0,
            },
            "pet_book" => new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["sink.pet_book_and_skill"] = 100,
                ["sink.forge_five_ring"] = 0,
                ["sink.gem_and_ceiling"] = 0,
                ["sink.cooking_and_repair"] = 0,
            },
            _ => SinkTemplates.ToDictionary(t => t.NodeId, t => t.DefaultSilverTargetPct, StringComparer.OrdinalIgnoreCase),
        };
    }

    /// <summary>
    /// A missing key returns the baseline, so dividing it by that same baseline yields a scale of
    /// 1.
    /// </summary>
    private static double GetKnob(IReadOnlyDictionary<string, double> overrides, string key, double fallback)
    {
        return overrides is not null && overrides.TryGetValue(key, out var v) ? v : fallback;
    }

    // ============================================================
    // 节点模板
    // ============================================================
    private sealed record NodeTemplate(
        string NodeId,
        string Code,
        string TitleZh,
        string Side,
        double DefaultSilverTargetPct,
        string RecommendedDomainKey,
        string RecommendedKnobKey,
        string KnobLabelZh);

    /// <summary>
    /// Ids here must match the classifier outputs exactly, because accumulation indexes by them.
    /// The list order is the output order of the faucet nodes and radar items.
    /// </summary>
    private static readonly IReadOnlyList<NodeTemplate> FaucetTemplates =
    [
        new NodeTemplate(
            "faucet.r01_zhuagui", "R01", "钟馗捉鬼 (R01)", "faucet",
            DefaultSilverTargetPct: 28,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "daily_full_reward_cap",
            KnobLabelZh: "每日抓鬼全额收益只数"),
        new NodeTemplate(
            "faucet.r02_feizei", "R02", "皇宫飞贼 (R02·精铁主产)", "faucet",
            DefaultSilverTargetPct: 20,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "feizei_ring20_decay_rate",
            KnobLabelZh: "飞贼20环后精铁与银两衰减率"),
        new NodeTemplate(
            "faucet.r03_baotu", "R03", "强盗宝图与挖宝 (R03)", "faucet",
            DefaultSilverTargetPct: 12,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "baotu_drop_prob_top20",
            KnobLabelZh: "前20次强盗出图率"),
        new NodeTemplate(
            "faucet.r04_fengyao", "R04", "远古封妖 (R04·8宝石主产)", "faucet",
            DefaultSilverTargetPct: 14,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "fengyao_daily_clear_cap",
            KnobLabelZh: "封妖每日100%宝石清场轮数"),
        new NodeTemplate(
            "faucet.r00_shimen", "R00", "师门巡守 (R00)", "faucet",
            DefaultSilverTargetPct: 10,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "shimen_high_mult_rings",
            KnobLabelZh: "师门每日高倍环数上限"),
        new NodeTemplate(
            "faucet.r06_weekly", "R06", "画迹三周常叙事链 (R06)", "faucet",
            DefaultSilverTargetPct: 8,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "weekly_jingpo_quota",
            KnobLabelZh: "周常精魄灵石定量投放上限"),
        new NodeTemplate(
            "faucet.r07_dungeon", "R07", "西游普通副本 (R07)", "faucet",
            DefaultSilverTargetPct: 8,
            RecommendedDomainKey: "gameplays",
            RecommendedKnobKey: "dungeon_4d_reward_mult",
            KnobLabelZh: "普通副本4日周期产率系数"),
    ];

    /// <summary>
    /// ToDictionary over these ids throws on duplicates, so each sink node id must stay unique. The
    /// same holds for the faucet list.
    /// </summary>
    private static readonly IReadOnlyList<NodeTemplate> SinkTemplates =
    [
        new NodeTemplate(
            "sink.forge_five_ring", "MK-2", "军火打造与五连环定格 (MK-2)", "sink",
            DefaultSilverTargetPct: 38,
            RecommendedDomainKey: "market_sinks",
            RecommendedKnobKey: "peak_snapshot_interval_x",
            KnobLabelZh: "脉冲峰值定格解锁次数X"),
        new NodeTemplate(
            "sink.gem_and_ceiling", "MK-1A", "8宝石合成与涨停板商人 (MK-1)", "sink",
            DefaultSilverTargetPct: 27,
            RecommendedDomainKey: "market_sinks",
            RecommendedKnobKey: "ceiling_shop_premium_coeff",
            KnobLabelZh: "涨停板商人基准溢价系数"),
        new NodeTemplate(
            "sink.cooking_and_repair", "MK-1B", "烹饪3连抽与耐久3档修理 (MK-1)", "sink",
            DefaultSilverTargetPct: 15,
            RecommendedDomainKey: "market_sinks",
            RecommendedKnobKey: "repair_normal_fail_lock_limit",
            KnobLabelZh: "普修失败锁死次数阈值"),
        new NodeTemplate(
            "sink.pet_book_and_skill", "MK-2/PR", "5宠共享打书与19角双轨技能 (R24)", "sink",
            DefaultSilverTargetPct: 20,
            RecommendedDomainKey: "progression",
            RecommendedKnobKey: "shared_skill_cost_multiplier",
            KnobLabelZh: "10项账号共享技能升级消耗倍率"),
    ];

    /// <summary>
    /// Holds the mutable state shared by successive Emit calls within one BuildSimulated500hRecords
    /// run.
    /// </summary>
    private sealed class Build500hContext
    {
        /// <summary>
        /// This starts as null and is always assigned in the object initializer before Emit runs.
        /// </summary>
        public List<EconomyLedgerRecordInput> Records { get; set; } = null!;
        public double ProfileFactor { get; set; }
        public DateTimeOffset Now { get; set; }
        /// <summary>
        /// Starting at 1 makes the first id sim500h_0001.
        /// </summary>
        public int Seq { get; set; } = 1;
        /// <summary>
        /// Keys are compared ordinally, so resource keys must match case exactly to share one
        /// running balance.
        /// </summary>
        public Dictionary<string, long> Balances { get; } = new(StringComparer.Ordinal);
    }
}
