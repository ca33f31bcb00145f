/*
 * Immutable domain event for a finished treasure-pool draw: the account, the pool, the draw count,
 * the currency spent, the pity counter afterwards and the granted items.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>终端卷轴抽卡施行通关后的全局大广播上报事件.</summary>
    public sealed record XianyuTreasurePoolDrawnEvent(
        long AccountId,
        string PoolId,
        string PoolNameZh,
        int DrawCount,
        long XianyuSpent,
        int PityCounterAfter,
        IReadOnlyList<XianyuPoolDrawnItemOutcome> GrantedItems) : IDomainEvent
    {
        public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
    }
}
