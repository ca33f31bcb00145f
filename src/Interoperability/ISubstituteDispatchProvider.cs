/*
 * Declares per-account, per-gameplay crush-badge tracking and substitute dispatch checks. The
 * badge update takes a turn count that is checked against crushMaxTurns (default 3) and an
 * optional clock that may be null. Dispatch validation receives the active party ids, the
 * available patrol tokens and a reward ratio that defaults to 0.9.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability
{
    public interface ISubstituteDispatchProvider
    {
        /// <summary>
        /// 判定该账号是否已解锁碾压徽章
        /// </summary>
        bool HasCrushBadge(long accountId, string gameplayId);

        /// <summary>
        /// 获取碾压徽章明细
        /// </summary>
        CrushBadgeRecord GetCrushBadge(long accountId, string gameplayId);

        /// <summary>
        /// 更新碾压徽章；当回合数满足阈值时永久解锁
        /// </summary>
        CrushBadgeRecord UnlockOrUpdateCrushBadge(long accountId, string gameplayId, int turnCount, int crushMaxTurns = 3, DateTimeOffset? nowUtc = null);

        /// <summary>
        /// 正式挂起派遣校验与物证锁定
        /// </summary>
        SubstituteDispatchOutcome ValidateAndPrepareDispatch(long accountId, string gameplayId, string category, string substituteRoleId, IReadOnlyList<long> activePartyMemberIds, int availablePatrolTokens, double dispatchRewardRatio = 0.9);
    }
}
