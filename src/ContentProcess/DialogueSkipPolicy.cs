using System.Collections.Generic;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 对话快进（F4）与 D2 停止条件：对齐 UI 动画流程策划表中
/// 「指定特殊运行时间碰撞体」与 F4 正文「对话主框已完全展示完毕」。
/// </summary>
public static class DialogueSkipPolicy
{
    /// <summary>
    /// 无论是否已见台词，必须停止快进（由开发者配置的硬边界）：
    /// <list type="bullet">
    /// <item><description>选择分支：<c>choice</c></description></item>
    /// <item><description>上香单：<c>incense</c></description></item>
    /// <item><description>VN 战斗分支：<c>battle</c>（Flow-only 下对齐 <see cref="DialogueCapabilities.Battle"/>）</description></item>
    /// <item><description>表情动作纸面（当前正文不可见载体）：<c>panel</c></description></item>
    /// <item><description>昼夜切换 / 分章节标题：<c>screen</c> 且 <c>screenEffect</c> 取值 <c>intertitle</c>（剧情篇纯文字过场）</description></item>
    /// </list>
    /// </summary>
    /// <param name="capability">同 binding 中的第二槽机读标记。</param>
    /// <param name="screenEffect">同 binding 中的第三槽机读标记（取 <c>intertitle</c> 启用 D2 强条件）。</param>
    public static bool ShouldHardStopSkip(string? capability, string? screenEffect = null)
    {
        // With no capability, screenEffect alone never forces a stop.
        if (string.IsNullOrWhiteSpace(capability)) return false;
        if (capability.Trim().ToLowerInvariant() is "choice" or "incense" or "battle" or "panel")
        {
            return true;
        }
        // 剧情篇「过场标题」（昼夜切换 / 分章节标题）：扩展位 screenEffect 取 intertitle 作为
        // F4 强条件触发条件。
        if (capability.Trim().ToLowerInvariant() == "screen" && !string.IsNullOrWhiteSpace(screenEffect))
        {
            // "screen" stops skipping only when screenEffect is intertitle, again ignoring case
            // and spaces.
            if (screenEffect.Trim().ToLowerInvariant() == "intertitle") return true;
        }
        return false;
    }

    /// <summary>
    /// 当前台词是否允许在本次快进触发下被推进。
    /// - <paramref name="mode"/> == <see cref="DialogueSkipMode.Off"/>：永不推进。
    /// - <paramref name="mode"/> == <see cref="DialogueSkipMode.ForceCurrent"/> 或 <paramref name="isF3TrialMode"/>: 恒可。
    /// - 否则只有在「已读集合」里时才推进。
    /// </summary>
    public static bool CanSkipSayLine(
        DialogueSkipMode mode,
        string? lineKey,
        IReadOnlySet<string>? seenLines,
        bool isF3TrialMode = false)
    {
        // The check order matters: Off overrides even F3 trial mode.
        if (mode == DialogueSkipMode.Off) return false;
        if (mode == DialogueSkipMode.ForceCurrent || isF3TrialMode) return true;
        // An unseen, blank or missing key, or an empty or absent seen set, blocks normal skipping.
        if (string.IsNullOrWhiteSpace(lineKey) || seenLines is null || seenLines.Count == 0) return false;
        return seenLines.Contains(lineKey);
    }
}
