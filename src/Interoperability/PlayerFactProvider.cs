namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// <para><b>[玩家属性事实提供者 / Condition Resolver for Evaluation STIs]</b></para>
/// 规则评估 STI 积木将通过该接口查询玩家当前状态，从而替换原本免服务器发版的 DSL 硬编码。
/// 网关或区服业务需自行实现该接口并注册给 DI 容器。
/// </summary>
public interface IPlayerFactProvider
{
    /// <summary>
    /// A false return means the fact is unknown for this account; val must then be ignored. Integer
    /// facts come back as long even when the key is documented as int.
    /// </summary>
    bool TryGetInt(long accountId, string key, out long val);
    /// <summary>
    /// Boolean facts such as story.gate_unlocked need the gate id appended to the prefix.
    /// StoryGateUnlockedPrefix has no trailing dot, so the caller adds the separator, whereas
    /// SharedSkillLevelPrefix already ends with one.
    /// </summary>
    bool TryGetBool(long accountId, string key, out bool val);
    /// <summary>
    /// String facts such as server.calendar_active_tag use this accessor. Each key is read through
    /// exactly one of the three typed methods, matching the type noted on its constant.
    /// PlayerFactKeys values are also the identifiers used inside EvaluateCondition expressions, so
    /// renaming a key string breaks stored conditions as well as direct lookups.
    /// </summary>
    bool TryGetString(long accountId, string key, out string val);
    
    /// <summary>
    /// 收到 JSON / 伪 DSL 表达式后的直接求值短路求值口
    /// (例如: team.avg_level - quest.min_level &lt;= 10)
    /// </summary>
    bool EvaluateCondition(long accountId, string expression);
}

/// <summary>
/// <para><b>玩家属性常量字符串字典 / Well-Known Fact Keys</b></para>
/// </summary>
public static class PlayerFactKeys
{
    // -------------------------------------------------------------------------
    // Team / 小队公共属性
    // -------------------------------------------------------------------------
    /// <summary> Team 活跃成员平均级数 (int). </summary>
    public const string TeamAvgLevel = "team.avg_level";
    
    /// <summary> Team 活跃成员最低级数 (int). </summary>
    public const string TeamMinLevel = "team.min_level";
    
    /// <summary> Team 活跃成员最高级数 (int). </summary>
    public const string TeamMaxLevel = "team.max_level";
    
    /// <summary> Team 活跃成员数量 (int). </summary>
    public const string TeamActiveCount = "team.active_count";

    // -------------------------------------------------------------------------
    // Story Gate / 幕主线与解锁门控
    // -------------------------------------------------------------------------
    /// <summary> 当前推图幕章节 (int). </summary>
    public const string StoryChapter = "story.chapter";
    
    /// <summary> 前缀: story.gate_unlocked.[gate_id] (bool). </summary>
    public const string StoryGateUnlockedPrefix = "story.gate_unlocked";

    // -------------------------------------------------------------------------
    // Role Index / 角色解锁进度
    // -------------------------------------------------------------------------
    /// <summary> 已解锁招牌角色数 (int). </summary>
    public const string RoleUnlockedCount = "role.unlocked_count";

    // -------------------------------------------------------------------------
    // Reincarnation / 轮回等次
    // -------------------------------------------------------------------------
    /// <summary> 当前天命等次 (int). </summary>
    public const string ReincarnationIndex = "reincarnation.index";

    // -------------------------------------------------------------------------
    // Level-Gating Level Cap / 等级限制设定
    // -------------------------------------------------------------------------
    /// <summary> 当前允许的开放等级上限 (int). </summary>
    public const string LevelGateCurrentCap = "gate.current_cap";

    // -------------------------------------------------------------------------
    // Shared Skills / 多系统共用心法及技能
    // -------------------------------------------------------------------------
    /// <summary> 任意共用心法技能修饰字典别名前缀 (int). </summary>
    public const string SharedSkillLevelPrefix = "skill.shared.";

    // -------------------------------------------------------------------------
    // Market & Economy Buffs / 市场与经济效用
    // -------------------------------------------------------------------------
    /// <summary> 银庄优惠期限金库手续费折扣修饰器. </summary>
    public const string ChamberTaxCutBuff = "buff.chamber_tax_cut";

    /// <summary> 活动日事历Tag. </summary>
    public const string ServerCalendarActiveTag = "server.calendar_active_tag";
}
