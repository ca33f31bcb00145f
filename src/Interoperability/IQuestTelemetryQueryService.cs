using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.Interoperability
{
    /// <summary> GM 任务漏斗指标查询。 </summary>
    public interface IQuestTelemetryQueryService
    {
        /// <summary>
        /// 聚合单一任务漏斗指标。
        /// </summary>
        Task<QuestFunnelReport> QueryQuestFunnelAsync(string questKey, DateTimeOffset? fromUtc = null, DateTimeOffset? toUtc = null, CancellationToken ct = default);

        /// <summary> 全量任务漏斗扫描聚合。 </summary>
        Task<IReadOnlyList<QuestFunnelReport>> QueryAllQuestFunnelsAsync(DateTimeOffset? fromUtc = null, DateTimeOffset? toUtc = null, int topN = 50, CancellationToken ct = default);
    }
}
