/*
 * Builds newline-joined tracker text for a quest view DTO, keeping #I/…#D hotspot markup while
 * merging lines that say the same thing. NormalizeForDedup turns a line into a comparison key:
 * hotspots become their display text, colour codes, whitespace and check marks are dropped, and
 * the rest is lowercased. BuildBBCode adds the tracker prompt (or description) first, then each
 * objective of the current stages. Its two local helpers share one list of entries that hold raw
 * text, key, a progress flag and a hotspot flag. A matching key updates or drops a line instead of
 * appending it, preferring progress lines and hotspot versions.
 */
using Lordemex.SharedLogic.Network.Dto.Quest;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>追踪区用的 BBCode 文本构建；热区 #I/…#D 原样保留。</summary>
public static class QuestTrackerTextFormatter
{
    /// <summary>
    /// 去重比较用的规范化：
    /// - #I/ 热区 / 颜色 tag / 空白 / 对勾差异不参与比较。
    /// - 去掉这部分差异后若完全相同则视为同一行。
    /// 注意：该规范化仅用于"视为同一行"的比较，不影响渲染。
    /// </summary>
    private static readonly Regex HotspotTagRegex = new("#I/[^#]*?\\|([^|#]+)(?:\\|[^#]*)?#D",
        RegexOptions.Compiled);
    /// <summary>
    /// Removes #c plus six hex digits. This pass must run before the one-letter pass, which would
    /// otherwise strip only "#c" and leave the digits in the key.
    /// </summary>
    private static readonly Regex HexColorTagRegex = new("#c[0-9a-fA-F]{6}",
        RegexOptions.Compiled);
    /// <summary>
    /// Strips # followed by one letter, including #R and #D from progress counters.
    /// </summary>
    private static readonly Regex ShortColorTagRegex = new("#[A-Za-z]",
        RegexOptions.Compiled);

    public static string NormalizeForDedup(string? raw)
    {
        // An empty key never merges with anything in BuildBBCode.
        if (string.IsNullOrWhiteSpace(raw))
            return string.Empty;
        // 把所有 #I/path|显示文本#D 还原为显示文本：避免热区标记参与比较。
        string s = HotspotTagRegex.Replace(raw, "$1");
        // 把颜色 / 短码 #X 这类与"展示"相关的 tag 也视为非身份差异（热区已经被展开）。
        s = HexColorTagRegex.Replace(s, string.Empty);
        s = ShortColorTagRegex.Replace(s, string.Empty);
        var sb = new StringBuilder(s.Length);
        foreach (var ch in s)
        {
            if (char.IsWhiteSpace(ch)) continue;
            // The "✓ " prefix added to finished objectives is dropped here, so done and undone
            // versions share a key.
            if (ch is '·' or '•' or '√' or '✓' or '✔') continue;
            // For example, "#I/a|Kill Wolves#D" becomes "Kill Wolves" and then the key
            // "killwolves".
            sb.Append(char.ToLowerInvariant(ch));
        }
        return sb.ToString();
    }

    public static string BuildBBCode(QuestViewDto? q)
    {
        if (q == null) return string.Empty;
        // 优先使用 Tracker 提示，否则用查看态 Desc。
        string primary = string.IsNullOrWhiteSpace(q.TrackerPrompt) ? q.Desc ?? string.Empty : q.TrackerPrompt!;
        // Each entry holds its output text, its dedup key, whether it carries progress or a check
        // mark, and whether it contains a hotspot.
        var lines = new List<(string raw, string baseNorm, bool hasProg, bool hasHotspot)>();

        // primary 经 NormalizeForDedup 去掉 #I/ 热区、颜色 tag 与对勾后，
        // 与目标行的查看态文本视为同一行，不会再开一行。
        if (!string.IsNullOrWhiteSpace(primary))
        {
            // The prompt is added without progress, so a later objective with the same key can
            // take over its entry.
            AddLine(primary, hasProgressOrCheck: false);
        }
        if (q.Stages != null)
        {
            foreach (var stage in q.Stages)
            {
                // A null stage fails the pattern, so only non-null current stages with objectives
                // contribute.
                if (stage is not { IsCurrent: true } || stage.Objectives == null)
                    continue;
                foreach (var obj in stage.Objectives)
                {
                    if (obj == null) continue;
                    // A missing Desc falls back to the objective Type text.
                    string raw = string.IsNullOrEmpty(obj.Desc) ? (obj.Type ?? string.Empty) : obj.Desc!;
                    if (string.IsNullOrWhiteSpace(raw)) continue;
                    bool hasProg = obj.Done || obj.Required > 1;
                    string baseNorm = NormalizeForDedup(raw);

                    // 已有同一行时就地更新：新行没有热区而老行有热区时保留老行文本，
                    // 避免热区版本被无热区版本覆盖。
                    if (hasProg && !string.IsNullOrEmpty(baseNorm))
                    {
                        // For example, prompt "#I/p|Kill Wolves#D" with objective "Kill Wolves" (2
                        // of 5) updates entry 0 in place to "#I/p|Kill Wolves#D #R2#D/#R5#D",
                        // because the hotspot text is kept when the incoming text has none.
                        int existing = lines.FindIndex(
                            l => string.Equals(l.baseNorm, baseNorm, StringComparison.Ordinal));
                        if (existing >= 0)
                        {
                            string incomingRaw = raw;
                            bool incomingHasHotspot = incomingRaw.Contains("#I/", StringComparison.Ordinal);
                            string newRaw = !incomingHasHotspot && lines[existing].hasHotspot
                                ? lines[existing].raw
                                : incomingRaw;
                            string stacked = FormatObjectiveLine(newRaw, obj.Done, obj.Current, obj.Required);
                            // The hotspot flag is recomputed from the final stacked text.
                            lines[existing] = (stacked, baseNorm, true, stacked.Contains("#I/", StringComparison.Ordinal));
                            // Skipping AddLine keeps the merged objective from being added a
                            // second time.
                            continue;
                        }
                    }

                    // Objectives with no progress, or whose key is new, go through AddLine's own
                    // merge rules.
                    var formatted = FormatObjectiveLine(raw, obj.Done, obj.Current, obj.Required);
                    AddLine(formatted, hasProg);
                }
            }
        }
        if (lines.Count == 0) return string.Empty;
        var sb = new StringBuilder();
        for (int i = 0; i < lines.Count; i++)
        {
            // Separators go only between entries, so there is no trailing newline.
            if (i > 0) sb.Append('\n');
            sb.Append(lines[i].raw);
        }
        return sb.ToString();

        // 组装目标行：完成时前缀 ✓；需求数大于 1 时追加进度。
        string FormatObjectiveLine(string baseText, bool done, int current, int required)
        {
            // For example, done with current 3 and required 3 gives "✓ text #R3#D/#R3#D", while a
            // required count of 1 adds no counter.
            var lineSb = new StringBuilder(baseText.Length + 24);
            if (done) lineSb.Append("✓ ");
            lineSb.Append(baseText);
            if (required > 1)
                lineSb.Append($" #R{current}#D/#R{required}#D");
            return lineSb.ToString();
        }

        void AddLine(string? raw, bool hasProgressOrCheck)
        {
            // Whitespace-only text never becomes an entry.
            if (string.IsNullOrWhiteSpace(raw)) return;
            // 识别当前行是否带热区（#I/）。
            string normalized = NormalizeForDedup(raw);
            bool isRichText = raw.Contains("#I/", StringComparison.Ordinal);
            // 必须在输出前合并：prompt 的 #I/ 热区版本与 objective 的查看态 copy 会被归并成一行。
            if (!string.IsNullOrEmpty(normalized))
            {
                // Text whose key is empty, such as markup or check marks alone, skips this loop
                // and is always appended.
                for (int i = 0; i < lines.Count; i++)
                {
                    var existing = lines[i];
                    if (!string.Equals(existing.baseNorm, normalized, StringComparison.Ordinal)) continue;
                    // A progress version replaces a plain one and takes over its text and hotspot
                    // flag.
                    if (hasProgressOrCheck && !existing.hasProg)
                    {
                        lines[i] = (raw, normalized, true, isRichText);
                    }
                    else if (isRichText && !existing.hasHotspot && hasProgressOrCheck == existing.hasProg)
                    {
                        // 新行有热区而老行没有时，用新行文本替换老行。
                        lines[i] = (raw, normalized, existing.hasProg, true);
                    }
                    // Only the first matching entry is considered, and a duplicate that wins
                    // neither rule is dropped.
                    return;
                }
            }
            lines.Add((raw, normalized, hasProgressOrCheck, isRichText));
        }
    }
}
