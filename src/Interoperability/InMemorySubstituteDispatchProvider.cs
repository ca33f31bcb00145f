/*
 * Keeps one three-star crush badge per account and gameplay id in a concurrent dictionary, and
 * uses those badges to decide whether an unfielded substitute may run a dispatch sweep.
 * UnlockOrUpdateCrushBadge stores a badge only when the clear is within the turn limit or a badge
 * already exists, and after that it only lowers the best turn count. ValidateAndPrepareDispatch
 * runs its checks in a fixed order and stops at the first failure. A dispatch therefore needs an
 * earlier qualifying UnlockOrUpdateCrushBadge call for the same account and gameplay id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 线程安全的内存态替补派遣与三星碾压徽章域服务默认实现。
///
/// 本类只保留无副作用的领域规则，自身不读取任何存储，仅依据调用方传入的上阵成员集合判定。
/// </summary>
public sealed class InMemorySubstituteDispatchProvider : ISubstituteDispatchProvider
{
    /// <summary>默认【外派巡查签】模板编号。</summary>
    public const int DefaultPatrolTokenItemTemplateId = 39015;

    /// <summary>默认【办差札记】模板编号。</summary>
    public const int DefaultDispatchNoteItemTemplateId = 39016;

    /// <summary>
    /// Keys come from ComposeKey and are compared with OrdinalIgnoreCase, so "Arena" and "arena"
    /// for one account share a single badge.
    /// </summary>
    private readonly ConcurrentDictionary<string, CrushBadgeRecord> _badges =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>是否已点亮指定玩法的三星碾压徽章。</summary>
    public bool HasCrushBadge(long accountId, string gameplayId)
    {
        // Returning early here keeps a null id away from ComposeKey, which calls Trim on it
        // without a null check.
        if (string.IsNullOrWhiteSpace(gameplayId))
        {
            return false;
        }

        return _badges.ContainsKey(ComposeKey(accountId, gameplayId));
    }

    /// <summary>读取指定玩法的三星碾压徽章，未点亮时返回 null。</summary>
    public CrushBadgeRecord? GetCrushBadge(long accountId, string gameplayId)
    {
        if (string.IsNullOrWhiteSpace(gameplayId))
        {
            return null;
        }

        return _badges.TryGetValue(ComposeKey(accountId, gameplayId), out var badge) ? badge : null;
    }

    /// <summary>
    /// 解锁/更新三星碾压徽章，返回更新后的不可变记录。
    /// 以 <c>min(既有最佳, 本次)</c> 刷新历史最佳回合数。
    /// </summary>
    public CrushBadgeRecord UnlockOrUpdateCrushBadge(
        long accountId,
        string gameplayId,
        int turnCount,
        int crushMaxTurns = 3,
        DateTimeOffset? nowUtc = null)
    {
        // gameplayId is not checked in this method, so a null id throws from Trim inside
        // ComposeKey.
        var composedKey = ComposeKey(accountId, gameplayId);
        // A turnCount of 0 or less counts as 1, and a crushMaxTurns of 0 becomes 1.
        var clampedTurns = Math.Max(1, turnCount);
        var maxTurns = Math.Max(1, crushMaxTurns);
        var now = nowUtc ?? DateTimeOffset.UtcNow;
        // For example, 5 turns against a limit of 3 with no stored badge returns a record that is
        // never stored, so HasCrushBadge stays false. If a badge already exists, the same 5-turn
        // clear falls through to the update path.
        if (clampedTurns > maxTurns && !_badges.ContainsKey(composedKey))
        {
            // 未达碾压回合上限的首次通关不点亮徽章
            return new CrushBadgeRecord(accountId, gameplayId, clampedTurns, maxTurns, now);
        }

        // The update keeps the stored account, gameplay id and unlock time, and takes the newest
        // limit. With an existing best of 3, a clear in 2 turns sets the best to 2, and a clear in
        // 4 keeps 3.
        return _badges.AddOrUpdate(
            composedKey,
            // addFactory: 首次点亮直接落当前回合数
            _ => new CrushBadgeRecord(accountId, gameplayId, clampedTurns, maxTurns, now),
            // 更新: 历史最佳只能更小(少回合跑完)，永不退化
            (_, existing) => existing with
            {
                BestTurnCount = Math.Min(existing.BestTurnCount, clampedTurns),
                CrushMaxTurns = maxTurns,
            });
    }

    /// <summary>
    /// 校验并准备一次替补外派扫荡。
    ///
    /// 校验顺序: 🔒玩法分类铁律 → 碾压徽章前置 → 角色须为有效且
    /// 未上阵的替补 → 外派巡查签剩余。全部通过时计算收益折算系数，
    /// 并将消耗数量与【办差札记】模板/数量一并下发给调用方。
    /// </summary>
    public SubstituteDispatchOutcome ValidateAndPrepareDispatch(
        long accountId,
        string gameplayId,
        string category,
        string substituteRoleId,
        IReadOnlyList<long> activePartyMemberIds,
        int availablePatrolTokens,
        double dispatchRewardRatio = 0.9)
    {
        // The category is checked before the badge, so a hardcore or raid gameplay is rejected
        // even when it has a badge. Every rejection reports zero quantities and the ratio 0.
        if (IsSweepForbiddenCategory(category))
        {
            // 铁律1/2 硬门拦截: hardcore/raid 玩法严禁任何形式的替补外派扫荡
            return new SubstituteDispatchOutcome(
                false,
                $"玩法 [{gameplayId}] 属于高难/团本分类({category})，🔒铁律锁死严禁替补扫荡！",
                accountId,
                gameplayId,
                substituteRoleId,
                0,
                0,
                0,
                DefaultDispatchNoteItemTemplateId);
        }

        if (!HasCrushBadge(accountId, gameplayId))
        {
            return new SubstituteDispatchOutcome(
                false,
                $"尚未点亮玩法 [{gameplayId}] 的【三星碾压徽章】，无法执行替补伙伴外派扫荡。",
                accountId,
                gameplayId,
                substituteRoleId,
                0,
                0,
                0,
                DefaultDispatchNoteItemTemplateId);
        }

        // For a blank role id the outcome carries string.Empty instead of the raw value.
        if (string.IsNullOrWhiteSpace(substituteRoleId))
        {
            return new SubstituteDispatchOutcome(
                false,
                "必须指定未上阵的替补角色执行外派巡查。",
                accountId,
                gameplayId,
                string.Empty,
                0,
                0,
                0,
                DefaultDispatchNoteItemTemplateId);
        }

        // Only numeric role ids are compared with the party. " 42 " matches member 42, while a
        // role id such as "abc", or a null party list, passes this check.
        if (long.TryParse(substituteRoleId.Trim(), out var parsedRoleId)
            && activePartyMemberIds != null
            && activePartyMemberIds.Contains(parsedRoleId))
        {
            // 主力上阵角色不可充当扫荡替补
            return new SubstituteDispatchOutcome(
                false,
                $"角色 [{substituteRoleId}] 当前处于主力上阵编队中，仅允许派遣未上阵的替补伙伴。",
                accountId,
                gameplayId,
                substituteRoleId,
                0,
                0,
                0,
                DefaultDispatchNoteItemTemplateId);
        }

        // Tokens are only required to be positive. This provider reports a cost of 1 and never
        // changes the caller's count.
        if (availablePatrolTokens <= 0)
        {
            return new SubstituteDispatchOutcome(
                false,
                "缺少【外派巡查签】，无法发起替补伙伴扫荡。",
                accountId,
                gameplayId,
                substituteRoleId,
                0,
                0,
                0,
                DefaultDispatchNoteItemTemplateId);
        }

        // A ratio of 0.5 becomes 0.85, 1.2 becomes 1.0, and the default 0.9 is shown as "90" by
        // the message format.
        var clampedRatio = Math.Clamp(dispatchRewardRatio, 0.85, 1.0);
        // 替补扫荡消耗 1 枚外派巡查签，并赠送 1 册【办差札记】

        return new SubstituteDispatchOutcome(
            true,
            $"替补伙伴 [{substituteRoleId}] 已消耗 1 枚【外派巡查签】完成巡查扫荡（收益折算 {clampedRatio * 100:0.#}%，并获赠 1 册专属【办差札记】）。",
            accountId,
            gameplayId,
            substituteRoleId.Trim(),
            1,
            clampedRatio,
            1,
            DefaultDispatchNoteItemTemplateId);
    }

    /// <summary>
    /// 铁律1/2 分类硬门: hardcore(高难)/raid(团本) 严禁派遣类替补外派扫荡，大小写不敏感。
    /// </summary>
    public static bool IsSweepForbiddenCategory(string? category)
    {
        // A null or blank category is never forbidden.
        if (string.IsNullOrWhiteSpace(category))
        {
            return false;
        }

        // Trimming makes " Raid " match as well.
        var normalized = category.Trim();
        return string.Equals(normalized, "hardcore", StringComparison.OrdinalIgnoreCase)
            || string.Equals(normalized, "raid", StringComparison.OrdinalIgnoreCase);
    }

    private static string ComposeKey(long accountId, string? gameplayId)
    {
        // The gameplay id is trimmed, so " x" and "x" map to the same key for an account.
        return $"{accountId}:{gameplayId!.Trim()}";
    }
}
