/*
 * Enumerations and a string table that describe resource pools: ledger side, emit channel,
 * storage, lifecycle, clear timing and coefficient condition. Each enum counts from 0, so its
 * first member is the default of an unset field.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    /// <summary>方向。Self=持有者账本;Target=目标账本。</summary>
    public enum ResourceLedgerSide
    {
        Self,
        Target
    }

    /// <summary>ResourceEmitChannel 取值表。</summary>
    public static class ResourceEmitChannel
    {
        public const string None = "none";
        /// <summary>
        /// Will, Generic and Combo hold the same strings as EventTypes.WillChanged, ResourceChanged
        /// and ComboChanged, so each compares equal to its event name.
        /// </summary>
        public const string Will = "will_changed";
        public const string Generic = "resource_changed";
        public const string Combo = "combo_changed";
    }

    /// <summary>资源池存储策略。ExtraData: 全键共表。
    /// WillPointsField/SuperWillPointsField: 复用现有意志/超意志字段。</summary>
    public enum ResourceStorage
    {
        ExtraData,
        WillPointsField,
        SuperWillPointsField
    }

    /// <summary>生命周期。PerBattle(战内) / CrossBattle(跨战) / PerTurnDecay(每轮衰减)。</summary>
    public enum ResourceLifecycle
    {
        PerBattle,
        CrossBattle,
        PerTurnDecay
    }

    /// <summary>ResourceClearTiming 取值表。AfterAction 行动后清空; PerTurn 每轮衰减; OnDeath 死亡归零。</summary>
    public enum ResourceClearTiming
    {
        /// <summary>
        /// By declaration order, None is 0, AfterAction is 1, OnDeath is 2 and PerTurn is 3.
        /// </summary>
        None,
        AfterAction,
        OnDeath,
        PerTurn
    }

    /// <summary>结果系数条件闭集。Always: 恒生效。</summary>
    public enum HeldResultCoefCondition
    {
        /// <summary>
        /// Always is the only member, so its value 0 is also the default.
        /// </summary>
        Always
    }
}
