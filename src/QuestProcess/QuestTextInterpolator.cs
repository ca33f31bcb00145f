/*
 * Expands {quest.…} placeholders in quest text using a quest catalog and per-player state. Apply
 * works in two passes. When the state is a QuestProgressState, it first rewrites targets
 * placeholders from that state's dynamic target list. It then rewrites objective placeholders,
 * pairing the catalog objective's Count with the state's current value. ApplyWithHotspots runs
 * Apply before QuestHotspotInterpolator, so hotspot tokens see numbers that are already
 * substituted.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>Quest plain-text variable interpolation. MirServer and rendering clients must use the same implementation.</summary>
public static class QuestTextInterpolator
{
    /// <summary>
    /// Matches tokens such as {quest.5.wolf.remain}. A targets token like
    /// {quest.5.targets.remaining} fails here because "remain" must be followed directly by the
    /// closing brace.
    /// </summary>
    private static readonly Regex Rx = new(
        @"\{quest\.(\d+)\.([A-Za-z0-9_]+)\.(cur|req|remain|done)\}",
        RegexOptions.Compiled);

    public static string Apply(string? text, IQuestState state, QuestCatalog catalog, Func<int, string>? sceneName = null)
    {
        // Text without a brace cannot hold a token, so it is returned unscanned, and null becomes
        // an empty string.
        if (string.IsNullOrEmpty(text) || text.IndexOf('{') < 0)
            return text ?? string.Empty;

        if (state is QuestProgressState progress)
            text = Regex.Replace(text,
                @"\{quest\.(\d+)\.targets\.(remaining|scene_id|scene_name)\}",
                match =>
                {
                    // A digit run too long for int fails TryParse, and the token is kept verbatim.
                    if (!int.TryParse(match.Groups[1].Value, out int questId)) return match.Value;
                    var remaining = progress.GetDynamicTargets(questId);
                    if (match.Groups[2].Value == "remaining") return remaining.Count.ToString();
                    // The remaining token still yields "0" on an empty list, but scene_id and
                    // scene_name need a target, so they throw instead.
                    if (remaining.Count == 0)
                        throw new InvalidOperationException("任务地图链接缺少动态目标: " + questId);
                    // The first target in the collection's enumeration order supplies the scene.
                    int sceneId = System.Linq.Enumerable.First(remaining).SceneId;
                    return match.Groups[2].Value == "scene_id" ? sceneId.ToString()
                        : sceneName != null ? sceneName(sceneId) : throw new InvalidOperationException("任务地图名称缺少服务端解析器");
                });

        return Rx.Replace(text, m =>
        {
            if (!int.TryParse(m.Groups[1].Value, out int qId)) return m.Value;
            string objId = m.Groups[2].Value;
            string suffix = m.Groups[3].Value;

            // The break only leaves the inner loop, so if several stages share an objective id,
            // the last stage's objective wins.
            var quest = catalog.TryGet(qId);
            QuestObjective? obj = null;
            if (quest != null)
            {
                foreach (var stage in quest.Stages)
                    foreach (var o in stage.Objectives)
                        if (o.Id == objId) { obj = o; break; }
            }
            // An unknown quest or objective id leaves the token as written.
            if (obj == null) return m.Value;

            int cur = state.GetObjectiveCurrent(qId, objId);
            int req = obj.Count;

            // For example, with req 5 and cur 7, remain clamps to 0 instead of -2, and done gives
            // "是".
            return suffix switch
            {
                "cur"    => cur.ToString(),
                "req"    => req.ToString(),
                "remain" => Math.Max(0, req - cur).ToString(),
                "done"   => (cur >= req ? "是" : "否"),
                _        => m.Value
            };
        });
    }

    /// <summary>Apply quest variables first, then normalize/encode hotspot tokens for normal and AutoPoint rendering.</summary>
    public static string ApplyWithHotspots(
        string? text,
        IQuestState state,
        QuestCatalog catalog,
        IReadOnlyDictionary<string, string>? variables,
        out IReadOnlyList<QuestHotspotToken> hotspots,
        Func<int, string>? sceneName = null)
    {
        string interpolated = Apply(text, state, catalog, sceneName);
        // The order matters: hotspot handling sees the already-substituted numbers.
        return QuestHotspotInterpolator.InterpolateWithHotspots(interpolated, variables, out hotspots);
    }
}
