/*
 * Measures a name's visible length by deleting colour-code markers and counting the remaining
 * characters, then requires 1 to 14.
 */
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.Text;

/// <summary>
/// 角色名规则：官方<c>#颜色码</c>转义标记按可视渲染折算，全角字符按 1 计，可视长度不超过
/// <see cref="MaxVisible"/>。
/// </summary>
public static class PlayerNameRule
{
    /// <summary>角色名可视长度上限。</summary>
    public const int MaxVisible = 14;

    /// <summary>
    /// Alternatives are tried in order, so "#cFF0000Bob" loses all eight marker characters and
    /// counts as 3.
    /// </summary>
    private static readonly Regex ColorCode = new(
        @"#(c[0-9A-Fa-f]{6}|[0-9A-Fa-f]{6}|[A-Za-z])",
        RegexOptions.Compiled);

    /// <summary>按官方折算的可视长度（#颜色码不计，全角字符按 1 计）。</summary>
    public static int VisibleLength(string? s) =>
        string.IsNullOrEmpty(s) ? 0 : ColorCode.Replace(s, "").Length;

    /// <summary>合法昵称：去除颜色码后非空且可视长度不超过 <see cref="MaxVisible"/>。</summary>
    public static bool IsValidLength(string? s)
    {
        int len = VisibleLength(s);
        return len >= 1 && len <= MaxVisible;
    }
}
