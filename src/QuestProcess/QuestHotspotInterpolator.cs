/*
 * Rewrites quest text in two passes. First, each {name} token is replaced from the variables map.
 * Then each #I/kind/target[/map/x/y]|display#D hotspot whose kind is tele or find is rewritten in
 * a normalized form and recorded, in text order, as a QuestHotspotToken in the out list. Because
 * variables are substituted first, a substituted value that itself contains hotspot syntax is
 * normalized like literal text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 任务文案热点：先替换 {变量}，再把 #I/kind/目标[/地图号/x/y]|显示文本#D 规范化并产出 QuestHotspotToken。
/// kind 为 tele（传送：目标为地图别名）或 find（找人：目标为 NPC 别名）；其余写法原样保留、不产热点。
/// </summary>
public static class QuestHotspotInterpolator
{
    /// <summary>
    /// Matches {name}, where the name uses only ASCII letters, digits, underscore and dot, so a
    /// token like {玩家名} is never substituted.
    /// </summary>
    private static readonly Regex VariableRx = new(@"\{([A-Za-z0-9_.]+)\}", RegexOptions.Compiled);
    /// <summary>
    /// Group 1 is the slash path and group 2 is the display text. An optional third |segment is
    /// matched but not captured, so it is dropped whenever a hotspot is rewritten.
    /// </summary>
    private static readonly Regex HotspotRx = new(@"#I/([^#|]*)\|([^|#]*)(?:\|[^#]*)?#D", RegexOptions.Compiled);

    public static string InterpolateWithHotspots(
        string? text,
        IReadOnlyDictionary<string, string>? variables,
        out IReadOnlyList<QuestHotspotToken> hotspots)
    {
        // The out list is assigned before the empty-text return, so callers always receive a list,
        // empty for null or empty text.
        var tokens = new List<QuestHotspotToken>();
        hotspots = tokens;
        if (string.IsNullOrEmpty(text)) return string.Empty;

        // Unknown variables keep the raw token visible, like unknown quest tokens.
        if (variables != null && variables.Count > 0)
            text = VariableRx.Replace(text, m => variables.TryGetValue(m.Groups[1].Value, out var v) ? v ?? string.Empty : m.Value);

        return HotspotRx.Replace(text, m =>
        {
            // For example, "Tele/ 长安 /1001/5/x" splits into five parts. The kind and target are
            // trimmed here; the numeric parts go to int.TryParse, which accepts surrounding
            // whitespace.
            var parts = m.Groups[1].Value.Split('/');
            string kind = parts[0].Trim().ToLowerInvariant();
            // An unknown kind or a blank target returns the raw match unchanged, including any
            // third segment, and adds no token.
            if ((kind != "tele" && kind != "find") || parts.Length < 2 || string.IsNullOrWhiteSpace(parts[1]))
                return m.Value;
            string target = parts[1].Trim();
            // A blank display falls back to the trimmed target.
            string display = string.IsNullOrWhiteSpace(m.Groups[2].Value) ? target : m.Groups[2].Value.Trim();
            int? mapId = null, x = null, y = null;
            // Coordinates are kept only if all three parse. In "tele/长安/1001/5/x" the x fails, so
            // the token has no map or coordinates and the output becomes "#I/tele/长安|显示#D".
            if (parts.Length >= 5
                && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var mv)
                && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out var xv)
                && int.TryParse(parts[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out var yv))
            {
                mapId = mv; x = xv; y = yv;
            }
            tokens.Add(new QuestHotspotToken(kind, target, display, mapId, x, y));
            string path = mapId.HasValue ? $"{kind}/{target}/{mapId}/{x}/{y}" : $"{kind}/{target}";
            return $"#I/{path}|{display}#D";
        });
    }
}
