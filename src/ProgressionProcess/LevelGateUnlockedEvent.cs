using Lordemex.SharedLogic.Interoperability;
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.ProgressionProcess
{
    /// <summary>
    /// 破障事务 SaveChanges 成功后发布的服务端内部领域事件。
    /// </summary>
    public sealed record LevelGateUnlockedEvent(
        long AccountId,
        int BrokenGateCapLevel,
        int NewGateCapLevel,
        string? RealmNameZh,
        long ReleasedOverflowExp,
        IReadOnlyList<string> UnlockedPermissions,
        DateTimeOffset OccurredAtUtc) : IDomainEvent
    {
        /// <summary>
        /// 触发破障的账号 ID。
        /// </summary>
        public long AccountId { get; init; } = AccountId;

        /// <summary>
        /// 本次被打破的断层等级。
        /// </summary>
        public int BrokenGateCapLevel { get; init; } = BrokenGateCapLevel;

        /// <summary>
        /// 打破后的新境界上限。
        /// </summary>
        public int NewGateCapLevel { get; init; } = NewGateCapLevel;

        /// <summary>
        /// 新境界中文名。
        /// </summary>
        public string? RealmNameZh { get; init; } = RealmNameZh;

        /// <summary>
        /// 释放的溢出经验金额。
        /// </summary>
        public long ReleasedOverflowExp { get; init; } = ReleasedOverflowExp;

        /// <summary>
        /// 本次新获得的权限标识。
        /// </summary>
        public IReadOnlyList<string> UnlockedPermissions { get; init; } = UnlockedPermissions;

        /// <summary>
        /// 事件创建的 UTC 时间。
        /// </summary>
        public DateTimeOffset OccurredAtUtc { get; init; } = OccurredAtUtc;
    }
}
