using Lordemex.SharedLogic.Interoperability;
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.ProgressionProcess
{
    #region 阶段一：经验结算器产出结果

    /// <summary>
    /// 经验经过不可突破衰落闸门后的纯函数结算结果。
    /// </summary>
    public sealed record LevelGateExpEvaluationResult(
        int PreviousLevel,
        int NewLevel,
        long PreviousCurrentExp,
        long NewCurrentExp,
        long PreviousOverflowReservoirExp,
        long NewOverflowReservoirExp,
        long StoredIntoReservoirDelta,
        long TruncatedWasteExp,
        long MaxReservoirCapacity,
        bool IsBlockedByGate,
        int CurrentGateCapLevel,
        string? BlockingStoryFlag)
    {
        /// <summary>
        /// 结算前等级。
        /// </summary>
        public int PreviousLevel { get; init; } = PreviousLevel;

        /// <summary>
        /// 结算后等级。
        /// </summary>
        public int NewLevel { get; init; } = NewLevel;

        /// <summary>
        /// 结算前当前等级仓经验。
        /// </summary>
        public long PreviousCurrentExp { get; init; } = PreviousCurrentExp;

        /// <summary>
        /// 结算后当前等级仓经验。
        /// </summary>
        public long NewCurrentExp { get; init; } = NewCurrentExp;

        /// <summary>
        /// 结算前溢出冻结仓经验。
        /// </summary>
        public long PreviousOverflowReservoirExp { get; init; } = PreviousOverflowReservoirExp;

        /// <summary>
        /// 结算后溢出冻结仓经验。
        /// </summary>
        public long NewOverflowReservoirExp { get; init; } = NewOverflowReservoirExp;

        /// <summary>
        /// 本次经验中实际转入溢出冻结仓的金额。
        /// </summary>
        public long StoredIntoReservoirDelta { get; init; } = StoredIntoReservoirDelta;

        /// <summary>
        /// 本次因溢出冻结仓容量上限被销毁的经验。
        /// </summary>
        public long TruncatedWasteExp { get; init; } = TruncatedWasteExp;

        /// <summary>
        /// 当前等级允许的溢出冻结仓容量上限。
        /// </summary>
        public long MaxReservoirCapacity { get; init; } = MaxReservoirCapacity;

        /// <summary>
        /// 是否被当前阶段断层闸门阻塞。
        /// </summary>
        public bool IsBlockedByGate { get; init; } = IsBlockedByGate;

        /// <summary>
        /// 当前阶段面前的硬性失败上限。
        /// </summary>
        public int CurrentGateCapLevel { get; init; } = CurrentGateCapLevel;

        /// <summary>
        /// 如当前到达阶段面前的解锁 Story 未通过，返回需要补播的 Story 标识；否则为 null。
        /// </summary>
        public string? BlockingStoryFlag { get; init; } = BlockingStoryFlag;
    }

    #endregion

    #region 阶段二：破障流程跨模块通信产物

    /// <summary>
    /// 服务端 DTO 组装成功后，交给事务执行器和客户端 TDTO 的唯一协作产物；事务执行器落盘后更新字段，客户端和服务端都不得自行猜测奖励。
    /// </summary>
    public sealed record LevelGateBreakthroughResult(
        bool Succeeded,
        string? ErrorCode,
        string? MessageZh,
        int BrokenGateCapLevel,
        int NewGateCapLevel,
        string? RealmNameZh,
        long ReleasedOverflowExp,
        int CharacterLevelAfterRelease,
        long CharacterExpAfterRelease,
        IReadOnlyList<string> NewlyUnlockedPermissions)
    {
        /// <summary>
        /// 业务流程是否成功。
        /// </summary>
        public bool Succeeded { get; init; } = Succeeded;

        /// <summary>
        /// 失败时的协议错误码；成功时为 null。
        /// </summary>
        public string? ErrorCode { get; init; } = ErrorCode;

        /// <summary>
        /// 面向玩家的中文结果消息。
        /// </summary>
        public string? MessageZh { get; init; } = MessageZh;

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
        /// 释放结算后的最终角色等级。
        /// </summary>
        public int CharacterLevelAfterRelease { get; init; } = CharacterLevelAfterRelease;

        /// <summary>
        /// 释放结算后的可见修为。
        /// </summary>
        public long CharacterExpAfterRelease { get; init; } = CharacterExpAfterRelease;

        /// <summary>
        /// 本次新获得的权限标识。
        /// </summary>
        public IReadOnlyList<string> NewlyUnlockedPermissions { get; init; } = NewlyUnlockedPermissions;
    }

    #endregion
}
