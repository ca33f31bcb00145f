using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 表示一次奖池抽取评估的结果。
    /// </summary>
    public sealed record XianyuPoolDrawEvaluationResult(
        bool IsAllowed,
        string PoolId,
        string PoolNameZh,
        int DrawCount,
        long XianyuCost,
        int PityCounterBefore,
        int PityCounterAfter,
        bool AllOutputsBound,
        string SinkId,
        IReadOnlyList<XianyuPoolDrawnItemOutcome> Outcomes,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
