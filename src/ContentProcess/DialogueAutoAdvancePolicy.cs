using System;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 「已见全文」后的自动推进：由显示用纯文本长度折算自适应等待区间。
/// 能力门控（选项/上香/战斗/面板）：<see cref="ShouldPauseAutoForCapability"/> 消费 flows_json 中的机读 capability 字段。
/// </summary>
public static class DialogueAutoAdvancePolicy
{
    public const float MinDelaySeconds = 1.2f;
    public const float MaxDelaySeconds = 4.5f;
    public const float BaseDelaySeconds = 0.45f;
    public const float PerCharSeconds = 0.055f;

    /// <summary>纯折算：plainLength 为去掉富文本标签后的可见字符数。</summary>
    public static float ComputeDelaySeconds(int plainCharLength)
    {
        var n = Math.Max(0, plainCharLength);
        // Example: 20 chars gives 0.45 + 1.1 = 1.55 s. Any length of 6 or less clamps to 1.2 s,
        // and 74 or more clamps to 4.5 s.
        return Math.Clamp(BaseDelaySeconds + n * PerCharSeconds, MinDelaySeconds, MaxDelaySeconds);
    }

    /// <summary>
    /// 当前 <c>capability</c> 是否意味着必须停下自动推进给玩家反馈（选中选项 / 上香 / 开战 / 面板）。
    /// 非白名单字面量一律返回 <c>false</c>。
    /// </summary>
    public static bool ShouldPauseAutoForCapability(string? capability)
    {
        if (string.IsNullOrWhiteSpace(capability)) return false;
        // Matching ignores case and surrounding spaces. This list matches the first hard-stop
        // group in DialogueSkipPolicy.ShouldHardStopSkip.
        return capability.Trim().ToLowerInvariant() switch
        {
            "choice" or "incense" or "battle" or "panel" => true,
            _ => false
        };
    }
}
