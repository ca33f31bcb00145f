using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.QuestProcess;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// 条件判定面上下文，为条件求值提供事实面
/// （角色 / 任务 / 物品 / 世界 / flag / 属性 / 数值变量）。
/// </summary>
public interface IConditionContext
{
    /// <summary>任务状态。</summary>
    IQuestState QuestState { get; }

    /// <summary>
    /// Compared directly against level.gte thresholds with no range check.
    /// </summary>
    int Level { get; }

    /// <summary>是否持有物品（按名称）。</summary>
    bool HasItem(string name, int count);

    /// <summary>查询 flag 是否为真。</summary>
    bool GetFlag(string key);

    /// <summary>按名称读取属性数值。</summary>
    long GetAttr(string name);

    /// <summary>按键查询数值变量；缺省返回 0。</summary>
    int GetCounter(string key) => 0;

    /// <summary>当前世界时辰档（0..11；-1 表示未接入世界时钟）。</summary>
    int CurrentShichen => -1;

    /// <summary>当前是否处于夜段；null 表示未接入世界时钟。</summary>
    bool? IsNight => null;

    /// <summary>当前全局天气枚举（0..3；-1 表示未接入）。</summary>
    int CurrentWeather => -1;
}
