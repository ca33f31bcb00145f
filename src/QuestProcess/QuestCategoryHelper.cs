/*
 * Maps QuestCategory values to protocol strings and Chinese group labels, parses protocol or
 * Chinese alias strings back into categories, and derives the sort priority and cancel permission.
 * Unknown enum values map to the Side outputs, and unknown strings map to the caller's fallback.
 * Every output of ToProtocolString parses back to the same category. A higher priority sorts
 * earlier.
 */
namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 任务大类纯映射 Helper（状态机真相层，零平台依赖）。
///
/// 所有函数都是<b>纯函数</b>——不访问任何运行时状态——便于在 SharedLogic 单测层覆盖，
/// 也便于 SaveDataLive 与 Godot 端共用同一份文案与排序规则（防止 UI 层自行推断）。
/// </summary>
public static class QuestCategoryHelper
{
    // ---------------------------------------------------------------------
    // 排序优先级常量（数值越大越靠前）
    // ---------------------------------------------------------------------

    /// <summary>主线任务优先级。</summary>
    public const int PriorityMain = 100;

    /// <summary>可提交任务优先级。</summary>
    public const int PriorityReadyToSubmit = 90;

    /// <summary>冒险 / 奇遇优先级。</summary>
    public const int PriorityAdventure = 80;

    /// <summary>日常任务优先级。</summary>
    public const int PriorityDaily = 70;

    /// <summary>周常任务优先级。</summary>
    public const int PriorityWeekly = 65;

    /// <summary>副本秘境优先级。</summary>
    public const int PriorityDungeon = 65;

    /// <summary>支线任务优先级。</summary>
    public const int PrioritySide = 60;

    /// <summary>
    /// 将 QuestCategory 转换为协议层字符串。
    /// 主要用于 C# → GDScript 边界的字符串序列化。
    /// </summary>
    public static string ToProtocolString(QuestCategory category)
        => category switch
        {
            QuestCategory.Main => "Main",
            QuestCategory.Side => "Side",
            QuestCategory.Adventure => "Adventure",
            QuestCategory.Daily => "Daily",
            QuestCategory.Weekly => "Weekly",
            QuestCategory.Dungeon => "Dungeon",
            _ => "Side"
        };

    /// <summary>
    /// 从协议字符串解析 QuestCategory。空 / 未知值返回调用方指定默认（默认 Side）。
    /// 防线：未知 category 不让状态机进入未知大类分支。
    /// </summary>
    public static QuestCategory ParseOrDefault(string? raw, QuestCategory fallback = QuestCategory.Side)
    {
        // Null, empty and whitespace-only input all return the fallback without trying any alias.
        if (string.IsNullOrWhiteSpace(raw))
            return fallback;

        // Trimming and lowercasing make " MAIN " parse as Main; the Chinese aliases are
        // unaffected, and both "师门" and "抓鬼" map to Daily.
        return raw.Trim().ToLowerInvariant() switch
        {
            "main" or "主线" or "主线任务" => QuestCategory.Main,
            "side" or "支线" or "红尘支线" => QuestCategory.Side,
            "adventure" or "奇遇" or "江湖奇遇" => QuestCategory.Adventure,
            "daily" or "日常" or "日常任务" or "师门" or "抓鬼" => QuestCategory.Daily,
            "weekly" or "周常" or "周常挑战" => QuestCategory.Weekly,
            "dungeon" or "副本" or "副本秘境" => QuestCategory.Dungeon,
            _ => fallback
        };
    }

    /// <summary>
    /// 任务大类 UI 分组标题（中文）。
    /// 禁止在 C# 层直接做像素级排版，
    /// 只产出标签字符串，UI 层由 Godot Container 组合。
    /// </summary>
    public static string ToChineseGroupLabel(QuestCategory category)
        => category switch
        {
            QuestCategory.Main => "主线任务",
            QuestCategory.Side => "红尘支线",
            QuestCategory.Adventure => "江湖奇遇",
            QuestCategory.Daily => "日常任务",
            QuestCategory.Weekly => "周常挑战",
            QuestCategory.Dungeon => "副本秘境",
            _ => "红尘支线"
        };

    /// <summary>
    /// 根据任务大类 + 可提交状态计算排序优先级（越大越靠前）。
    /// 设计：
    /// 1. 主线任务始终取最高优先级
    /// 2. 可提交任务（ReadyToSubmit）至少提升到可提交优先级
    /// 3. 否则按大类优先级排序
    /// </summary>
    public static int ResolveSortPriority(QuestCategory category, bool isReadyToSubmit = false)
    {
        // Main returns 100 regardless of isReadyToSubmit.
        if (category == QuestCategory.Main)
            return PriorityMain;

        // Weekly and Dungeon share 65, so this value alone does not order them against each other.
        var basePriority = category switch
        {
            QuestCategory.Adventure => PriorityAdventure,
            QuestCategory.Daily => PriorityDaily,
            QuestCategory.Weekly => PriorityWeekly,
            QuestCategory.Dungeon => PriorityDungeon,
            _ => PrioritySide
        };

        // Every non-main base value is below 90, so any ready quest lands at exactly 90; for
        // example, ready Daily gives max(90, 70) = 90, while Side that is not ready stays at 60.
        return isReadyToSubmit ? Math.Max(PriorityReadyToSubmit, basePriority) : basePriority;
    }

    /// <summary>
    /// 判断任务是否允许玩家主动放弃。
    /// 设计：主线必须强制完成；其他任务未配置时默认允许玩家主动取消。
    /// </summary>
    public static bool ResolveCanCancel(QuestCategory category, bool? configuredCanCancel = null)
    {
        // Main is never cancellable, whatever the configuration says.
        if (category == QuestCategory.Main)
            return false;

        // An unset configuration (null) allows cancelling.
        return configuredCanCancel ?? true;
    }
}
