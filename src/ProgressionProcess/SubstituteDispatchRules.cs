/*
 * Rule functions for substitute dispatch that only compute results: a speed-clear badge check, a
 * gameplay allow/deny check, a partner eligibility check, a plan builder that chains these checks,
 * and a capped experience settlement. BuildDispatchPlan clamps its numeric inputs first. It then
 * checks gameplay, the caller-supplied badge flag and the partner in that order, and at the first
 * failure returns a denied plan with zero tokens, zero notes and a zero multiplier. No method here
 * changes shared state; each call returns a fresh result record.
 */
namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// 替补派遣基础规则引擎。
///
/// 设计合同：
/// 1. 三星碾压徽章：在指定玩法内 3 回合（≤3）内获胜、无团灭，即判定「该玩法通关一次」。
/// 2. 替补派遣扫荡：高难压轴与团本序列 gp.hardcore.* / gp.raid.* / gp.extraction.* 及其分类，对替补完全隔绝，
///    无论 allowSweep 标志如何一律拒绝。
///    其余玩法须在默认白名单中或显式开放 allowSweep = true，并已点亮三星碾压徽章，
///    才能以闲置的替补伙伴（不在出战阵容中）发起派遣。
/// 3. 派遣结算比例 = 基础派遣收益比例（0.85~1.0）× B11 衰减乘数（0~2），保留 4 位小数。
/// 4. 配套物资：每轮消耗 1 枚巡查令（默认模板 39015），产出 1 份办差札记（默认模板 39016）。
///
/// 本层只输出结构化计划，不执行实际扣费与发放。
/// </summary>
public static class SubstituteDispatchRules
{
    public const int DefaultCrushMaxTurns = 3;
    /// <summary>
    /// Bounds used to clamp the requested ratio in BuildDispatchPlan. The default of 0.9 lies
    /// within them.
    /// </summary>
    public const double MinDispatchRewardRatio = 0.85;
    public const double MaxDispatchRewardRatio = 1d;
    public const double DefaultDispatchRewardRatio = 0.9;
    /// <summary>
    /// Share of a level's upgrade experience that the cage may hold, applied in SettleBeastCageExp.
    /// </summary>
    public const double BeastCageLevelExpCapRatio = 0.3;
    public const int DefaultPatrolTokenTemplateId = 39015;
    public const int DefaultDispatchNoteTemplateId = 39016;

    /// <summary>三星碾压徽章判定：获胜、无团灭、回合&gt;0 且 ≤ 上限回合，即判定本轮通关一次。</summary>
    /// <param name="isVictory">战斗是否以胜利结算。</param>
    /// <param name="isWipe">队伍是否团灭。</param>
    /// <param name="turnCount">通关回合数，用于判定是否在上限回合内速通。</param>
    /// <param name="crushMaxTurns">碾压徽章回合上限，默认 3（含 3 回合），最小按 1 计。</param>
    public static CrushBadgeEvaluationResult EvaluateCrushBadge(bool isVictory, bool isWipe, int turnCount, int crushMaxTurns = DefaultCrushMaxTurns)
    {
        // The limit cannot go below 1: a passed 0 or -5 becomes 1, so a one-turn win still
        // qualifies.
        var limit = Math.Max(1, crushMaxTurns);
        // A loss or a wipe is checked before the turn count, so it produces this message whatever
        // the turns were.
        if (!isVictory || isWipe)
        {
            return new CrushBadgeEvaluationResult(
                QualifiesForBadge: false,
                TurnCount: turnCount,
                MaxAllowedTurns: limit,
                ReasonZh: "战斗未获胜或发生团灭，未满足三星碾压徽章条件。"
            );
        }

        // A turn count of 0 or less is rejected as invalid even after a victory. With a limit of
        // 3, turns 1 to 3 qualify and 4 fails.
        if (turnCount <= 0 || turnCount > limit)
        {
            return new CrushBadgeEvaluationResult(
                QualifiesForBadge: false,
                TurnCount: turnCount,
                MaxAllowedTurns: limit,
                ReasonZh: $"通关耗时 {turnCount} 回合，超出三星碾压徽章上限（≤{limit} 回合）。"
            );
        }

        return new CrushBadgeEvaluationResult(
            QualifiesForBadge: true,
            TurnCount: turnCount,
            MaxAllowedTurns: limit,
            ReasonZh: $"已在 {turnCount} 回合内（≤{limit} 回合）完美通关，成功点亮【三星碾压徽章】！"
        );
    }

    /// <summary>
    /// 派遣玩法白名单/黑名单合规性校验。
    /// 高难压轴与团本序列（gp.hardcore.* / gp.raid.* / gp.extraction.*）及其分类无论 allowSweep 标志如何，一律拒绝派遣。
    /// 其余玩法在显式开放 allowSweep = true 或位于默认白名单中时，才允许发起派遣。
    /// </summary>
    /// <param name="gameplayId">玩法标识，例如 "gp.daily.shimen"。</param>
    /// <param name="gameplayCategory">玩法分类，例如 "daily" / "hardcore"；可为空。</param>
    /// <param name="explicitAllowSweepFlag">可选显式覆盖：true = 允许派遣；false = 禁止派遣；null = 按默认白名单判定。</param>
    public static (bool Allowed, string Reason) ValidateGameplaySweepEligibility(
        string gameplayId,
        string? gameplayCategory = null,
        bool? explicitAllowSweepFlag = null)
    {
        if (string.IsNullOrWhiteSpace(gameplayId))
        {
            return (false, "玩法标识(gameplayId)不能为空。");
        }

        // Prefix and whitelist matching use this trimmed id and ignore case. The category is
        // trimmed separately.
        var normalized = gameplayId.Trim();

        // The category is checked before the id prefixes and the explicit flag. A forbidden
        // category such as "raid" therefore denies even when explicitAllowSweepFlag is true.
        if (!string.IsNullOrWhiteSpace(gameplayCategory) && ForbiddenSweepCategories.Contains(gameplayCategory!.Trim()))
        {
            return (false, $"玩法【{normalized}】属于高难/团本分类 [{gameplayCategory}]，按护肝防脚本铁律严禁替补扫荡。");
        }

        foreach (var prefix in ForbiddenGameplayIdPrefixes)
        {
            // The prefixes are matched ignoring case, so "GP.Raid.x" is denied the same way as
            // "gp.raid.x".
            if (normalized.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return (false, $"玩法【{normalized}】属于高难压轴或团本序列（{prefix}*），严禁替补伙伴派遣扫荡。");
            }
        }

        // An explicit false denies even an id that is on the whitelist.
        if (explicitAllowSweepFlag.HasValue && !explicitAllowSweepFlag.Value)
        {
            return (false, $"玩法【{normalized}】蓝图已显式关闭替补派遣扫荡开关。");
        }

        // An explicit true allows any id that passed the checks above, and null falls back to the
        // whitelist. With null, "gp.daily.shimen" is allowed, while an id not on the list is
        // denied.
        if (explicitAllowSweepFlag == true || DefaultSweepWhitelistedGameplays.Contains(normalized))
        {
            return (true, "该日常/周常玩法允许替补伙伴派遣扫荡。");
        }

        return (false, $"玩法【{normalized}】不在替补派遣白名单中，仅限已开放扫荡的低压日常/周常使用。");
    }

    /// <summary>替补伙伴资格校验：不能处于主力出战阵容中；若给出已招募名单，则必须在名单内。</summary>
    public static (bool Allowed, string Reason) ValidateSubstitutePartner(
        string? substituteRoleId,
        IReadOnlyCollection<string>? activePartyRoleIds,
        IReadOnlyCollection<string>? recruitedOrUnlockedRoleIds = null)
    {
        if (string.IsNullOrWhiteSpace(substituteRoleId))
        {
            return (false, "未指定替补派遣伙伴(substituteRoleId)。");
        }

        // Only the requested id is trimmed. Entries in both lists are compared as they are,
        // ignoring case, so an entry with surrounding spaces does not match.
        var roleId = substituteRoleId!.Trim();

        // Membership in the active party is checked first, so such a role is denied even if it
        // also appears on the recruited list.
        if (activePartyRoleIds is not null && activePartyRoleIds.Any(r => string.Equals(r, roleId, StringComparison.OrdinalIgnoreCase)))
        {
            return (false, $"伙伴【{roleId}】当前处于主力 5 人出战阵容中，仅限替补池（第 6~19 号位）闲置伙伴执行派遣办差。");
        }

        // An empty recruited list skips the membership check, just as null does.
        if (recruitedOrUnlockedRoleIds is not null && recruitedOrUnlockedRoleIds.Count > 0 &&
            !recruitedOrUnlockedRoleIds.Any(r => string.Equals(r, roleId, StringComparison.OrdinalIgnoreCase)))
        {
            return (false, $"伙伴【{roleId}】尚未招募入队或未点亮角色图鉴，无法派遣办差。");
        }

        return (true, $"替补伙伴【{roleId}】资格核验通过。");
    }

    /// <summary>
    /// 构建单条替补派遣结算计划：合规后消耗配套物资、产出派遣本金 + 配套记录。
    /// </summary>
    /// <param name="ringCount">本单轮次，限定在 1~50 轮。</param>
    /// <param name="requestedRewardRatio">请求的基础派遣结算比例，限定在 0.85~1.0。</param>
    /// <param name="b11DecayMultiplier">B11 跨系统衰减因子，限定在 0~2；无衰减传 1.0。</param>
    /// <param name="patrolTokenTemplateId">巡查令模板 ID。</param>
    /// <param name="dispatchNoteTemplateId">办差札记模板 ID。</param>
    public static SubstituteDispatchPlan BuildDispatchPlan(
        string gameplayId,
        string? gameplayCategory,
        bool? explicitAllowSweepFlag,
        bool hasCrushBadge,
        string? substituteRoleId,
        IReadOnlyCollection<string>? activePartyRoleIds,
        IReadOnlyCollection<string>? recruitedOrUnlockedRoleIds,
        int ringCount = 1,
        double requestedRewardRatio = DefaultDispatchRewardRatio,
        double b11DecayMultiplier = 1.0,
        int patrolTokenTemplateId = DefaultPatrolTokenTemplateId,
        int dispatchNoteTemplateId = DefaultDispatchNoteTemplateId)
    {
        // Clamping examples: a ring count of 0 becomes 1 and 80 becomes 50, a ratio of 0.7 becomes
        // 0.85, and a multiplier of 3 becomes 2.
        var normalizedRingCount = Math.Clamp(ringCount, 1, 50);
        var normalizedRequestedRatio = Math.Clamp(requestedRewardRatio, MinDispatchRewardRatio, MaxDispatchRewardRatio);
        var normalizedB11 = Math.Clamp(b11DecayMultiplier, 0d, 2d);
        // Math.Round here rounds halves to the nearest even digit. Examples: 0.9 × 0.5 = 0.45;
        // 0.87 × 0.333 = 0.28971, which rounds to 0.2897; 1.0 × 2 = 2.0, so the result can exceed
        // 1.
        var effectiveRatio = Math.Round(normalizedRequestedRatio * normalizedB11, 4);

        // effectiveRatio is already computed at this point but is reported only on success. Every
        // denial reports 0 instead.
        var sweep = ValidateGameplaySweepEligibility(gameplayId, gameplayCategory, explicitAllowSweepFlag);
        if (!sweep.Allowed)
        {
            return new SubstituteDispatchPlan(
                Allowed: false, MessageZh: sweep.Reason,
                GameplayId: gameplayId,
                SubstituteRoleId: substituteRoleId ?? string.Empty,
                RingCount: normalizedRingCount,
                PatrolTokenTemplateId: patrolTokenTemplateId,
                PatrolTokensRequired: 0,
                BaseRewardRatio: normalizedRequestedRatio,
                B11DecayMultiplier: normalizedB11,
                EffectiveRewardMultiplier: 0d,
                DispatchNoteTemplateId: dispatchNoteTemplateId,
                DispatchNotesGranted: 0
            );
        }

        // This method trusts the caller's flag and does not call EvaluateCrushBadge. The message
        // always quotes DefaultCrushMaxTurns, even if the badge was earned under a different
        // limit.
        if (!hasCrushBadge)
        {
            return new SubstituteDispatchPlan(
                Allowed: false,
                MessageZh: $"尚未解锁玩法【{gameplayId}】的三星碾压徽章（需 ≤{DefaultCrushMaxTurns} 回合获胜通关一次），无法发起替补派遣。",
                GameplayId: gameplayId,
                SubstituteRoleId: substituteRoleId ?? string.Empty,
                RingCount: normalizedRingCount,
                PatrolTokenTemplateId: patrolTokenTemplateId,
                PatrolTokensRequired: 0,
                BaseRewardRatio: normalizedRequestedRatio,
                B11DecayMultiplier: normalizedB11,
                EffectiveRewardMultiplier: 0d,
                DispatchNoteTemplateId: dispatchNoteTemplateId,
                DispatchNotesGranted: 0
            );
        }

        var partner = ValidateSubstitutePartner(substituteRoleId, activePartyRoleIds, recruitedOrUnlockedRoleIds);
        if (!partner.Allowed)
        {
            return new SubstituteDispatchPlan(
                Allowed: false, MessageZh: partner.Reason,
                GameplayId: gameplayId,
                SubstituteRoleId: substituteRoleId ?? string.Empty,
                RingCount: normalizedRingCount,
                PatrolTokenTemplateId: patrolTokenTemplateId,
                PatrolTokensRequired: 0,
                BaseRewardRatio: normalizedRequestedRatio,
                B11DecayMultiplier: normalizedB11,
                EffectiveRewardMultiplier: 0d,
                DispatchNoteTemplateId: dispatchNoteTemplateId,
                DispatchNotesGranted: 0
            );
        }

        // Not null here, because ValidateSubstitutePartner rejected a null or blank id. GameplayId
        // is trimmed only in this success plan; the denial plans keep the raw string.
        var substituteId = substituteRoleId!.Trim();
        // One token is consumed and one note produced per ring, so 5 rings mean 5 tokens and 5
        // notes.
        var tokensConsumed = normalizedRingCount;
        var dispatchNotesProduced = normalizedRingCount;

        return new SubstituteDispatchPlan(
            Allowed: true,
            MessageZh: $"替补伙伴【{substituteId}】派遣核验通过：消耗 {tokensConsumed} 枚巡查令，按 {normalizedRequestedRatio:P0}×B11({normalizedB11:P0})={effectiveRatio:P1} 结算收益并产出 {dispatchNotesProduced} 份【办差札记】。",
            GameplayId: gameplayId.Trim(),
            SubstituteRoleId: substituteId,
            RingCount: normalizedRingCount,
            PatrolTokenTemplateId: patrolTokenTemplateId,
            PatrolTokensRequired: tokensConsumed,
            BaseRewardRatio: normalizedRequestedRatio,
            B11DecayMultiplier: normalizedB11,
            EffectiveRewardMultiplier: effectiveRatio,
            DispatchNoteTemplateId: dispatchNoteTemplateId,
            DispatchNotesGranted: dispatchNotesProduced
        );
    }

    /// <summary>
    /// 炼兽笼经验结算：本级炼兽笼经验以「本级升级所需经验」的 30% 为上限。
    /// 未达上限时按剩余容量发放；超出部分截断，不再发放。
    /// </summary>
    /// <param name="petLevel">兽境界（当前级）。</param>
    /// <param name="upgradeExpRequirement">本级升级所需经验；传 ≤0 则按 2500+level*level*120 估算。</param>
    /// <param name="previousCageExpAtCurrentLevel">本批前本级炼兽笼内已有经验。</param>
    /// <param name="requestedExpDelta">本批意图发放的经验。</param>
    public static BeastCageExpSettlement SettleBeastCageExp(
        int petLevel,
        long upgradeExpRequirement,
        long previousCageExpAtCurrentLevel,
        long requestedExpDelta)
    {
        // A requirement of 0 or less falls back to the level-based estimate.
        long needThisLevel = upgradeExpRequirement > 0
            ? upgradeExpRequirement
            : EstimatePetLevelUpgradeExpRequirement(petLevel);

        // 炼兽笼以「本级升级经验的 30%」为定量上限；至少留出 1 经验
        long cageCap = Math.Max(1L, (long)Math.Floor(needThisLevel * BeastCageLevelExpCapRatio));

        // Negative stored or requested experience is treated as 0.
        long prevCage = Math.Max(0L, previousCageExpAtCurrentLevel);
        long requestDelta = Math.Max(0L, requestedExpDelta);

        // Worked example: at level 10 with a requirement of 0, the estimate is 2500 + 100 × 120 =
        // 14500 and the cap is floor(14500 × 0.3) = 4350. With 4000 already stored and 500
        // requested, 350 is granted and 150 truncated, leaving the cage full at 4350.
        long remainCageCapacity = Math.Max(0L, cageCap - prevCage);
        long actualApplied = Math.Min(requestDelta, remainCageCapacity);
        long truncated = Math.Max(0L, requestDelta - actualApplied);

        // If the stored amount already exceeds the cap, nothing is granted and the stored value is
        // reported unchanged, above the cap.
        long cageUsedAfter = prevCage + actualApplied;
        // This can be true without any truncation, when a request exactly fills the remaining
        // space.
        bool isFull = cageUsedAfter >= cageCap;

        // 给出诊断理由
        string reason = truncated > 0
            ? $"炼兽笼经验已触发 30% 硬封顶：本级升级需 {needThisLevel} 经验，炼兽笼上限 {cageCap}（30%），本次实发 {actualApplied}，截断溢出 {truncated}。"
            : $"炼兽笼经验发放成功：实发 {actualApplied} 经验（本级炼兽笼累计 {cageUsedAfter}/{cageCap}，上限 30%）。";

        // The reported level is only raised to at least 0, while the estimate clamps the level to
        // the range 0 to 180.
        return new BeastCageExpSettlement(
            PetLevel: Math.Max(0, petLevel),
            UpgradeExpRequirement: needThisLevel,
            HardCap30PctExp: cageCap,
            PreviousCageExpAtLevel: prevCage,
            RequestedExpDelta: requestDelta,
            GrantedExpDelta: actualApplied,
            TruncatedExpDelta: truncated,
            NewCageExpAtLevel: cageUsedAfter,
            IsHardCapped: isFull,
            SummaryZh: reason
        );
    }

    /// <summary>
    /// 本级升级经验估算：<c>2500 + level*level*120</c>，等级限定在 0~180。
    /// </summary>
    public static long EstimatePetLevelUpgradeExpRequirement(int petLevel)
    {
        // Levels above 180 are computed as 180: 2500 + 180 × 180 × 120 = 3890500.
        var level = Math.Clamp(petLevel, 0, 180);
        return 2500L + (long)level * level * 120L;
    }

    /// <summary>
    /// Category names compared ignoring case. They are checked before the id prefixes.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> ForbiddenSweepCategories =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "hardcore",
            "raid",
            "extraction",
            "boss_challenge",
            "world_boss"
        };

    /// <summary>
    /// Each prefix includes its trailing dot, so "gp.raid.a" matches but "gp.raider" does not.
    /// </summary>
    private static readonly string[] ForbiddenGameplayIdPrefixes =
    [
        "gp.hardcore.",
        "gp.raid.",
        "gp.extraction."
    ];

    /// <summary>
    /// These are exact ids compared ignoring case, with no prefix matching. An explicit true flag
    /// can allow ids outside this list.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> DefaultSweepWhitelistedGameplays =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "gp.daily.shimen",
            "gp.daily.baotu",
            "gp.daily.zhuagui",
            "gp.daily.fengyao",
            "gp.daily.haibu",
            "gp.daily.guanzhi",
            "gp.daily.chonglou",
            "gp.weekly.qingyuan",
            "gp.weekly.silingshou"
        };
}
