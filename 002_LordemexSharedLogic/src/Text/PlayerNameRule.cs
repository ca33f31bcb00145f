/*
 * Checks a player name's length by counting the characters left after colour codes are removed; a
 * null or empty name counts as 0 and fails.
 */
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.Text;

/// <summary>玩家昵称长度规则：长度≥1 且视长≤14。</summary>
public static class PlayerNameRule
{
    public const int MaxVisible = 14;

    /// <summary>剥官方彩色码（#c112233 / 单字母 #b / 6 位 hex）后的字符数。</summary>
    public static int VisibleLength(string? s)
        => string.IsNullOrEmpty(s) ? 0 : ColorCode.Replace(s, "").Length;

    public static bool IsValidLength(string? s)
    {
        var v = VisibleLength(s);
        return v >= 1 && v <= MaxVisible;
    }

    /// <summary>
    /// The c-prefixed and six-hex alternatives come before the single letter, so "#c112233" or
    /// "#abcdef" is removed whole rather than only "#c" or "#a".
    /// </summary>
    private static readonly Regex ColorCode = new(
        "#(c[0-9A-Fa-f]{6}|[0-9A-Fa-f]{6}|[A-Za-z])",
        RegexOptions.Compiled);
}
