/*
 * Turns the text of a frame-timed movie script into a MovieScriptDocument. Parse trims lines,
 * drops blank lines and lines starting with '#', and picks a source format. It then hands each
 * line to TryParseLine, which splits out the timestamp, command, optional sub-operation and
 * Key=Value arguments into one event. While walking lines in file order, Parse tracks the current
 * scene id so v1 pixel coordinates can be converted with per-scene map heights, but converted
 * values are written back only if no coordinate-bearing event lacked a height. Any line error
 * aborts with errors only; otherwise events are ordered by time, the first must be SCRIPT_START,
 * and its arguments seed the document's initial scene, position and flags.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 《梦幻序列脚本格式说明.txt》SCRIPT/MOVIE 指令描述解析器。
///
/// 识别两个特征字段，用于在 §4.4 坐标表之间选择解释方式：
///   · SCENE            — v2/split 里 SCENE 带 MapID + 图像 W/H + 起始 X/Y；v1 不写这些列。
///   · SCRIPT_START    — v2/split 含 ScriptType/X/Y/SceneID；v1 仅 2 列。
///   · WAR_SCRIPT      — v2 MAGIC_ATTACT / v1 MAGIC_ATTACK 两个历史拼写；列数也不同。
///
/// v1 像素坐标在场景图高已知时换算为 official_tile；
/// 缺少任一场景图高时整段保留为 official_v1_pixel。
/// </summary>
public static partial class MovieScriptDslParser
{
    /// <summary>
    /// Sub-operation words accepted without a warning when they are the first bare token after a
    /// command; the lookup ignores case, and any other bare token is still taken as the operation
    /// but reported.
    /// </summary>
    private static readonly HashSet<string> KnownOpers = new(StringComparer.OrdinalIgnoreCase)
    {
        "CREATE", "QUICK_CREATE", "MOVE", "CHAT", "EMOTE", "DEL", "ALPHA",
        "FLY_ON", "FLY_OFF", "LINEUP", "CHANGE", "GREYTO", "CHANGE_DIRECTION", "DIR",
        "TURN", "MOVE_TO", "MOVE_BACK", "JUMP_TO", "JUMP_BACK", "FOLLOW_NPC",
        "SCALE_TO", "IN", "OUT", "FADEIN", "FADEOUT", "NORMAL", "FOLLOW",
        "PLAY", "STOP", "MUTE", "SHOW", "ADD", "REMOVE", "Show", "Hide", "Move", "Click",
    };

    /// <summary>
    /// Maps normalized command names to kinds, ignoring case. Both particle spellings land on
    /// ParticleSystem, and HERO maps to Player so a non-v1 HERO line still resolves; a name absent
    /// here becomes Unknown with a warning.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, MovieScriptCommandKind> CommandKindMap =
        new Dictionary<string, MovieScriptCommandKind>(StringComparer.OrdinalIgnoreCase)
        {
            ["SCRIPT_START"] = MovieScriptCommandKind.ScriptStart,
            ["SCRIPT_END"] = MovieScriptCommandKind.ScriptEnd,
            ["SCENE"] = MovieScriptCommandKind.Scene,
            ["CHAT"] = MovieScriptCommandKind.Chat,
            ["CURTAIN"] = MovieScriptCommandKind.Curtain,
            ["ANIMATION"] = MovieScriptCommandKind.Animation,
            ["ANIMATION2"] = MovieScriptCommandKind.Animation2,
            ["NPC"] = MovieScriptCommandKind.Npc,
            ["CHAR"] = MovieScriptCommandKind.Char,
            ["PLAYER"] = MovieScriptCommandKind.Player,
            ["SOUND"] = MovieScriptCommandKind.Sound,
            ["MUSIC"] = MovieScriptCommandKind.Music,
            ["EFFECT"] = MovieScriptCommandKind.Effect,
            ["MASK"] = MovieScriptCommandKind.Mask,
            ["MAP_MASK"] = MovieScriptCommandKind.MapMask,
            ["WORD"] = MovieScriptCommandKind.Word,
            ["VIBRATION"] = MovieScriptCommandKind.Vibration,
            ["WAR_SCRIPT"] = MovieScriptCommandKind.WarScript,
            ["MOUSE"] = MovieScriptCommandKind.Mouse,
            ["PARTICLE_SYSTTEM"] = MovieScriptCommandKind.ParticleSystem,
            ["PARTICLE_SYSTEM"] = MovieScriptCommandKind.ParticleSystem,
            ["ZOOMQUILT"] = MovieScriptCommandKind.Zoomquilt,
            ["ADDON"] = MovieScriptCommandKind.Addon,
            ["SCENE_DARK"] = MovieScriptCommandKind.SceneDark,
            ["SCENE_LVJING"] = MovieScriptCommandKind.SceneLvJing,
            ["SCENE_DISCOLOR"] = MovieScriptCommandKind.SceneDiscolor,
            ["GLOBAL_DISCOLOR"] = MovieScriptCommandKind.GlobalDiscolor,
            ["BLUR"] = MovieScriptCommandKind.Blur,
            ["CANCEL_BLUR"] = MovieScriptCommandKind.CancelBlur,
            ["WATER_EFFECT"] = MovieScriptCommandKind.WaterEffect,
            ["NULL_COMMAND"] = MovieScriptCommandKind.NullCommand,
            ["MAP_NAME"] = MovieScriptCommandKind.MapName,
            ["CUSTOM_EFFECT"] = MovieScriptCommandKind.CustomEffect,
            ["GROUP_NPC"] = MovieScriptCommandKind.GroupNpc,
            ["CHAPTER_ANI"] = MovieScriptCommandKind.ChapterAni,
            ["NIGHT_EMU"] = MovieScriptCommandKind.NightEmu,
            ["HERO"] = MovieScriptCommandKind.Player,
        };

    /// <summary>需要坐标换算的指令（v1 坐标空间时）。</summary>
    private static readonly HashSet<MovieScriptCommandKind> CoordinateCommands = new()
    {
        MovieScriptCommandKind.ScriptStart,
        MovieScriptCommandKind.Scene,
        MovieScriptCommandKind.Npc,
        MovieScriptCommandKind.Char,
        MovieScriptCommandKind.Player,
        MovieScriptCommandKind.Effect,
        MovieScriptCommandKind.Word,
        MovieScriptCommandKind.Mouse,
        MovieScriptCommandKind.Addon,
        MovieScriptCommandKind.CustomEffect,
        MovieScriptCommandKind.GroupNpc,
    };

    /// <summary>key 令牌边界正则：仅在行首或空白后的「标识符=」记为新键。</summary>
    [GeneratedRegex(@"(?<=^|\s)([A-Za-z_][A-Za-z0-9_]*?)=", RegexOptions.CultureInvariant)]
    private static partial Regex KeyTokenRegex();

    /// <summary>
    /// The result carries a Document only when no error was recorded; every failure path returns
    /// the error and warning lists with no document. Null options become a fresh instance.
    /// </summary>
    public static MovieScriptParseResult Parse(string scriptText, MovieScriptParseOptions? options = null)
    {
        options ??= new MovieScriptParseOptions();
        var errors = new List<string>();
        var warnings = new List<string>();

        if (string.IsNullOrWhiteSpace(scriptText))
        {
            errors.Add("剧本内容为空");
            return new MovieScriptParseResult { Errors = errors, Warnings = warnings };
        }

        // Splitting on "\r\n" before "\n" keeps Windows line endings from leaving a stray '\r';
        // because empty entries are removed before numbering, the LineNumber used in messages
        // counts non-empty raw lines, not physical lines.
        var rawLines = scriptText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        var annotatedLines = rawLines
            .Select((rawLine, index) => (LineNumber: index + 1, Line: rawLine.Trim()))
            .Where(item => item.Line.Length > 0 && !item.Line.StartsWith("#", StringComparison.Ordinal))
            .ToList();

        // Reached when every remaining line is whitespace or a '#' comment.
        if (annotatedLines.Count == 0)
        {
            errors.Add("剧本无有效指令行");
            return new MovieScriptParseResult { Errors = errors, Warnings = warnings };
        }

        // 第一遍扫描：第二列为 HERO 的行视为 v1 特征。
        bool looksLikeV1 = false;
        // At most three whitespace-separated parts are needed because only the second token, the
        // command name, is inspected; for example "0 HERO CREATE X=5" gives parts[1] = "HERO". One
        // such line marks the whole script as v1.
        foreach (var (_, line) in annotatedLines)
        {
            var parts = line.Split(default(char[]), 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2 && parts[1].Equals("HERO", StringComparison.OrdinalIgnoreCase))
            {
                looksLikeV1 = true;
            }
        }

        // SourceTypeHint 为 custom / custom_v2 时按 custom_v2 处理；
        // 否则出现 v1 特征、或提示非空且不是 Editor2020 时按 official_v1，其余按 official_v2。
        bool isCustom = options.SourceTypeHint.Equals("custom", StringComparison.OrdinalIgnoreCase) ||
                        options.SourceTypeHint.Equals("custom_v2", StringComparison.OrdinalIgnoreCase);
        // && binds tighter than ||, so v1 is chosen when not custom and either a HERO line was
        // found or the hint is non-empty and not exactly "Editor2020", compared case-sensitively
        // unlike the custom checks. Example: an empty hint with no HERO line gives official_v2,
        // while the hint "editor2020" gives official_v1.
        bool isV1 = !isCustom &&
                    (looksLikeV1 ||
                     !options.SourceTypeHint.Equals("Editor2020", StringComparison.Ordinal) &&
                     !string.IsNullOrEmpty(options.SourceTypeHint));

        string sourceFormat = isCustom ? "custom_v2" : isV1 ? "official_v1" : "official_v2";

        var events = new List<MovieScriptEvent>(annotatedLines.Count);
        // Converted tile strings are collected here instead of written at once, so a script whose
        // coordinates cannot all be converted keeps every event in pixel space rather than a mix
        // of both.
        var pendingRemaps = new List<(MovieScriptEvent Event, string X, string Y)>();

        // Updated before sorting, so the carried scene follows file line order, not timestamp
        // order; its starting value 0 finds a height only if MapHeightsPx has an entry for 0.
        int effectiveSceneIdCarrier = 0; // 后续指令默认作用场景
        // 计算坐标重映射状态
        bool allCoordsRemapped = true;
        bool missingMapHeight = false;
        for (var order = 0; order < annotatedLines.Count; order++)
        {
            var (lineNumber, lineText) = annotatedLines[order];
            // A failing line is recorded and skipped so all line errors are reported together; the
            // collected events are discarded later if any error exists.
            if (!TryParseLine(lineNumber, order, lineText, isV1, out var ev, out var lineError, warnings))
            {
                errors.Add(lineError!);
                continue;
            }

            // 推演场景上下文
            if (ev!.Kind == MovieScriptCommandKind.ScriptStart && TryGetSceneId(ev.Args, out var ssid))
            {
                effectiveSceneIdCarrier = ssid;
            }
            else if (ev.Kind == MovieScriptCommandKind.Scene &&
                     ev.Oper.Equals("JUMP_TO", StringComparison.OrdinalIgnoreCase) &&
                     TryGetSceneId(ev.Args, out var jssid))
            {
                effectiveSceneIdCarrier = jssid;
            }

            // Only v1 scripts convert, and only for kinds in CoordinateCommands that carry both X
            // and Y; the event's own SceneID or MapId wins over the carried scene. Example: an NPC
            // line with X=320 Y=240 and no scene id, following "SCRIPT_START SceneID=2001", looks
            // up MapHeightsPx[2001].
            if (isV1 && CoordinateCommands.Contains(ev.Kind) && ev.Args.ContainsKey("X") && ev.Args.ContainsKey("Y"))
            {
                var sceneId = TryGetSceneId(ev.Args, out var ownSceneId) ? ownSceneId : effectiveSceneIdCarrier;
                if (options.MapHeightsPx is not null &&
                    options.MapHeightsPx.TryGetValue(sceneId, out var mapHeightPx) &&
                    mapHeightPx > 0)
                {
                    // If X or Y is not an integer, the event is neither queued nor flagged, so its
                    // values stay as written.
                    if (int.TryParse(ev.Args["X"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var pixelX) &&
                        int.TryParse(ev.Args["Y"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var pixelY))
                    {
                        var (tileX, tileY) = MovieScriptConstants.V1PixelToOfficialTile(pixelX, pixelY, mapHeightPx);
                        pendingRemaps.Add((ev,
                            tileX.ToString(CultureInfo.InvariantCulture),
                            tileY.ToString(CultureInfo.InvariantCulture)));
                    }
                }
                else
                {
                    // A missing or non-positive height for any one scene blocks conversion for the
                    // whole script.
                    allCoordsRemapped = false;
                    missingMapHeight = true;
                }
            }

            events.Add(ev);
        }

        // Returning here drops every parsed event; only errors and warnings are reported.
        if (errors.Count > 0)
        {
            return new MovieScriptParseResult
            {
                Errors = errors,
                Warnings = warnings,
            };
        }

        // List.Sort is not stable, so the original line order breaks ties between events at the
        // same millisecond and keeps file order for simultaneous commands.
        events.Sort((left, right) =>
        {
            var timeCompare = left.AtMs.CompareTo(right.AtMs);
            return timeCompare != 0 ? timeCompare : left.Order.CompareTo(right.Order);
        });

        // events is non-empty here because at least one annotated line existed and none failed.
        // The check applies to the earliest event after sorting, so a SCRIPT_START at time 0 that
        // follows another time-0 line in the file still fails.
        var first = events[0];
        if (first.Kind != MovieScriptCommandKind.ScriptStart)
        {
            errors.Add($"首条指令必须为 SCRIPT_START（实际为 {first.Command}）");
            return new MovieScriptParseResult { Errors = errors, Warnings = warnings };
        }

        // Written back only for v1 when no coordinate event lacked a scene height.
        var coordsRemapped = isV1 && allCoordsRemapped && !missingMapHeight;
        if (coordsRemapped)
        {
            foreach (var (remapEvent, tileX, tileY) in pendingRemaps)
            {
                remapEvent.Args["X"] = tileX;
                remapEvent.Args["Y"] = tileY;
            }
        }
        else if (missingMapHeight)
        {
            warnings.Add("检测到 V1 像素坐标且缺少部分场景图高，coordinate_space 保留为 official_v1_pixel");
        }

        // Scene falls back to 1001 when SCRIPT_START has no positive SceneID or MapId; X and Y
        // fall back to the DefaultScriptStart constants, and each flag treats any non-zero integer
        // as on and a missing or unparsable value as off.
        var initialSceneId = TryGetSceneId(first.Args, out var s) ? s : 1001;
        var initialX = TryGetInt(first.Args, "X", MovieScriptConstants.DefaultScriptStartX);
        var initialY = TryGetInt(first.Args, "Y", MovieScriptConstants.DefaultScriptStartY);
        var scriptType = TryGetInt(first.Args, "ScriptType", 0);
        var skipInitialSceneJump = initialSceneId == MovieScriptConstants.SkipInitialSceneJumpId;
        var hideMapAnimation = TryGetInt(first.Args, "HideAnimation", 0) != 0;
        var useSceneMusic = TryGetInt(first.Args, "SceneMusic", 0) != 0;
        // Total length is the latest end time over all events, where the end is the start plus the
        // resolved duration, or the start alone when there is none. A WORD with a negative
        // HideTime treats the negated frame count as an absolute hide time: HideTime=-90 at AtMs
        // 1000 ends at OfficialFrameToMs(90) if that exceeds 1000.
        var totalDurationMs = events.Max(e =>
        {
            var endMs = e.AtMs + (e.DurationMs ?? 0);
            if (e.Kind == MovieScriptCommandKind.Word && e.Args.TryGetValue("HideTime", out var hideTime) &&
                int.TryParse(hideTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out var hideFrames) &&
                hideFrames < 0)
            {
                var hideMs = MovieScriptConstants.OfficialFrameToMs(-hideFrames);
                if (hideMs > endMs)
                {
                    endMs = hideMs;
                }
            }

            return endMs;
        });

        // A blank ScriptId becomes "movie_{OfficialId}" when an official id is given (OfficialId
        // 42 gives "movie_42"), otherwise "custom_movie".
        var doc = new MovieScriptDocument
        {
            SchemaVersion = "1.0",
            ScriptId = string.IsNullOrWhiteSpace(options.ScriptId)
                       ? (options.OfficialId is null ? "custom_movie" : $"movie_{options.OfficialId.Value}")
                       : options.ScriptId,
            OfficialId = options.OfficialId,
            Name = options.Name,
            Description = options.Description,
            SourceFormat = sourceFormat,
            // v1 像素坐标未能全部换算时保留 official_v1_pixel，其余为 official_tile。
            CoordinateSpace = isV1 && !coordsRemapped ? "official_v1_pixel" : "official_tile",
            TargetFps = MovieScriptConstants.TargetRenderFps,
            InitialSceneId = initialSceneId,
            InitialX = initialX,
            InitialY = initialY,
            ScriptType = scriptType,
            SkipInitialSceneJump = skipInitialSceneJump,
            HideMapAnimation = hideMapAnimation,
            UseSceneMusic = useSceneMusic,
            TotalDurationMs = totalDurationMs,
            Events = events,
            Warnings = warnings,
        };

        return new MovieScriptParseResult { Document = doc, Errors = errors, Warnings = warnings };
    }

    /// <summary>
    /// Returns false with a one-line error for a malformed timestamp or a missing command; unknown
    /// commands and unusual sub-operations only add warnings. Example: "120 NPC CREATE ID=5 X=10
    /// Y=20" gives timestamp "120", command "NPC", oper "CREATE" and the args ID, X and Y.
    /// </summary>
    private static bool TryParseLine(
        int lineNo,
        int order,
        string line,
        bool isV1,
        out MovieScriptEvent? ev,
        out string? error,
        List<string> warnings)
    {
        ev = null;
        error = null;

        var firstWs = IndexOfWhitespace(line, 0);
        // Lines arrive trimmed, so -1 means the line is a single token with no command after the
        // timestamp.
        if (firstWs <= 0)
        {
            error = $"第 {lineNo} 行缺少命令名: {line}";
            return false;
        }

        var timestamp = line[..firstWs];
        if (!TryParseTimestamp(timestamp, out var atMs, out var sourceFrame))
        {
            error = $"第 {lineNo} 行时间戳非法 '{timestamp}'";
            return false;
        }

        var rest = SkipWhitespace(line, firstWs);
        if (rest >= line.Length)
        {
            error = $"第 {lineNo} 行缺少命令名";
            return false;
        }

        // The command runs to the next whitespace or the line end; tail is everything after it
        // with leading whitespace skipped, or empty.
        var cmdEnd = IndexOfWhitespace(line, rest);
        var rawCmd = cmdEnd < 0 ? line[rest..] : line[rest..cmdEnd];
        var tailStart = cmdEnd < 0 ? line.Length : SkipWhitespace(line, cmdEnd);
        var tail = tailStart >= line.Length ? "" : line[tailStart..];

        // v1 脚本中 HERO 归一化为 PLAYER，PLAYER 归一化为 CHAR。
        // PARTICLE_SYSTTEM 是历史拼写异体，统一规范化到 PARTICLE_SYSTEM。
        var commandName = NormalizeCommandName(rawCmd, isV1);
        // The normalized name is tried first, so v1 HERO resolves as PLAYER and PLAYER as CHAR,
        // and the raw spelling is a second chance. An unknown command still produces an event, of
        // kind Unknown.
        if (!CommandKindMap.TryGetValue(commandName, out var kind) && !CommandKindMap.TryGetValue(rawCmd, out kind))
        {
            kind = MovieScriptCommandKind.Unknown;
            warnings.Add($"第 {lineNo} 行存在未登记指令 '{rawCmd}'");
        }

        var oper = "";
        var keysTail = tail;
        if (tail.Length > 0)
        {
            var firstWsAfterCmd = IndexOfWhitespace(tail, 0);
            var firstToken = firstWsAfterCmd < 0 ? tail : tail[..firstWsAfterCmd];
            // A first token without '=' is a positional sub-operation and is upper-cased; a token
            // containing '=' means the tail is all Key=Value pairs and oper stays empty. Example:
            // "SOUND PLAY File=a" gives oper "PLAY", while "SOUND File=a" leaves oper to an Oper
            // key or the default.
            if (!firstToken.Contains('='))
            {
                if (!KnownOpers.Contains(firstToken))
                {
                    warnings.Add($"第 {lineNo} 行指令 {commandName} 含非常规子操作 '{firstToken}'");
                }
                oper = firstToken.ToUpperInvariant();
                keysTail = firstWsAfterCmd < 0 ? "" : tail[SkipWhitespace(tail, firstWsAfterCmd)..];
            }
        }

        var args = ParseKeyValues(keysTail);

        // Hook 字段从 args 中剥离并单独暴露，防止被当普通参数误处理。
        string? hook = null;
        string? hookKey = null;
        // The Hook lookup ignores case although args keys are case-sensitive. The first matching
        // key is removed even when its value is blank, and in that case hook stays null.
        foreach (var kv in args)
        {
            if (kv.Key.Equals("Hook", StringComparison.OrdinalIgnoreCase))
            {
                hookKey = kv.Key;
                if (!string.IsNullOrWhiteSpace(kv.Value))
                {
                    hook = kv.Value.Trim();
                }
                break;
            }
        }
        if (hookKey is not null)
        {
            args.Remove(hookKey);
        }

        // An Oper=... argument is used only when no positional sub-operation was given; it also
        // stays in args, and its key match is case-sensitive.
        if (args.TryGetValue("Oper", out var operKv) && string.IsNullOrEmpty(oper))
        {
            oper = operKv.Trim().ToUpperInvariant();
        }

        // Defaults are applied after both positional and keyed sources, so an empty oper here is
        // what triggers them.
        oper = MovieScriptConstants.ResolveDefaultOper(kind, oper);

        // Runs before duration resolution and changes args in place, adding derived keys that end
        // up in the event.
        NormalizeAudioAndOverlayArgs(kind, oper, args);

        // True only for "1" or "true" in any case; any other value, or no key, gives false.
        var waitArrival = args.TryGetValue("WaitArrival", out var waitRaw)
                          && (waitRaw == "1" || waitRaw.Equals("true", StringComparison.OrdinalIgnoreCase));

        var durationMs = ResolveDurationMs(kind, args);

        ev = new MovieScriptEvent
        {
            AtMs = atMs,
            SourceFrame = sourceFrame,
            Order = order,
            Command = commandName,
            Kind = kind,
            Oper = oper,
            DurationMs = durationMs,
            WaitArrival = waitArrival,
            Hook = hook,
            Args = args,
        };
        return true;
    }

    /// <summary>
    /// Fills derived asset keys in place for two groups: SOUND and MUSIC get AudioEventKey from the
    /// audio catalog, and SCENE_DARK, SCENE_LVJING, ADDON and CUSTOM_EFFECT get OverlayAssetKey,
    /// plus OverlayAssetKind when one is inferred, from Path and Filename. Keys already present are
    /// never overwritten.
    /// </summary>
    private static void NormalizeAudioAndOverlayArgs(
        MovieScriptCommandKind kind,
        string oper,
        Dictionary<string, string> args)
    {
        var isAudio = kind is MovieScriptCommandKind.Sound or MovieScriptCommandKind.Music;
        if (isAudio)
        {
            // Stop and mute commands name no asset to resolve, so no key is added.
            if (oper.Equals("MUTE", StringComparison.OrdinalIgnoreCase) ||
                oper.Equals("STOP", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // 未显式给出 AudioEventKey 时，按音频 catalog 解析出事件 key。
            if (!args.ContainsKey("AudioEventKey"))
            {
                var resolvedAudioKey = MovieScriptConstants.ResolveAudioCatalogEventKey(kind, args);
                if (!string.IsNullOrEmpty(resolvedAudioKey))
                {
                    args["AudioEventKey"] = resolvedAudioKey;
                }
            }
            return;
        }

        var isOverlay = kind is MovieScriptCommandKind.SceneDark or
                        MovieScriptCommandKind.SceneLvJing or
                        MovieScriptCommandKind.Addon or
                        MovieScriptCommandKind.CustomEffect;
        if (!isOverlay)
        {
            return;
        }

        if (oper.Equals("STOP", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Requires a non-blank Filename; Path is optional and is passed as null when missing.
        // Nothing is written if normalization returns an empty key.
        if (!args.ContainsKey("OverlayAssetKey") &&
            args.TryGetValue("Filename", out var overlayFile) &&
            !string.IsNullOrWhiteSpace(overlayFile))
        {
            args.TryGetValue("Path", out var overlayPath);
            var normalizedOverlayKey = MovieScriptConstants.NormalizeOverlayAssetKey(
                overlayPath,
                overlayFile,
                out var inferredKind);
            if (!string.IsNullOrEmpty(normalizedOverlayKey))
            {
                args["OverlayAssetKey"] = normalizedOverlayKey;
                if (!args.ContainsKey("OverlayAssetKind") && !string.IsNullOrEmpty(inferredKind))
                {
                    args["OverlayAssetKind"] = inferredKind!;
                }
            }
        }
    }

    /// <summary>
    /// 命令名规范化：
    ///   PARTICLE_SYSTTEM / PARTICLE_SYSTEM → PARTICLE_SYSTEM（兼容历史拼写异体）；
    ///   v1 中 HERO → PLAYER，PLAYER → CHAR；
    ///   其余转为大写。
    /// </summary>
    private static string NormalizeCommandName(string rawCmd, bool isV1)
    {
        // The comparison ignores case, so any casing of either particle spelling yields the
        // canonical upper-case name.
        if (rawCmd.Equals("PARTICLE_SYSTTEM", StringComparison.OrdinalIgnoreCase) ||
            rawCmd.Equals("PARTICLE_SYSTEM", StringComparison.OrdinalIgnoreCase))
        {
            return "PARTICLE_SYSTEM";
        }

        // Renaming applies only to v1: HERO becomes PLAYER and PLAYER becomes CHAR, so a v1 PLAYER
        // line maps to the Char kind rather than Player.
        if (isV1)
        {
            if (rawCmd.Equals("HERO", StringComparison.OrdinalIgnoreCase))
            {
                return "PLAYER";
            }
            if (rawCmd.Equals("PLAYER", StringComparison.OrdinalIgnoreCase))
            {
                return "CHAR";
            }
        }

        return rawCmd.ToUpperInvariant();
    }

    /// <summary>
    /// Each regex match marks a key. Its value runs from after '=' to the start of the next match
    /// or the end, trimmed at the end only, so values may contain spaces and '='. Example:
    /// "Content=Hi there Name=Bob" yields Content "Hi there" and Name "Bob"; in "Content=a=b" the
    /// "a=" is not a key because it does not follow whitespace. A repeated key keeps its last
    /// value.
    /// </summary>
    private static Dictionary<string, string> ParseKeyValues(string tail)
    {
        // 官方指令使用 Key=Value 对，值中可能包含空格。
        var args = new Dictionary<string, string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(tail))
        {
            return args;
        }

        var matches = KeyTokenRegex().Matches(tail);
        if (matches.Count == 0)
        {
            return args;
        }

        for (var i = 0; i < matches.Count; i++)
        {
            var m = matches[i];
            var key = m.Groups[1].Value;
            var valueStart = m.Index + m.Length;
            var valueEnd = i + 1 < matches.Count ? matches[i + 1].Index : tail.Length;
            var rawValue = tail[valueStart..valueEnd].TrimEnd();

            // 对白和标题中的 &nbsp; 归一化为空格。
            if (key is "Content" or "Name" or "Title" or "SubTitle")
            {
                rawValue = rawValue.Replace("&nbsp;", " ", StringComparison.Ordinal);
            }

            args[key] = rawValue;
        }

        return args;
    }

    /// <summary>
    /// Picks the first source that yields a positive value: particle EmitTime in seconds (1.5 gives
    /// 1500, rounded away from zero), then TimeMs as milliseconds, then frame counts from Time,
    /// HideTime, Duration, UsedTime and WaitTime in that order. Zero, negative or unparsable values
    /// fall through to the next source.
    /// </summary>
    private static int? ResolveDurationMs(MovieScriptCommandKind kind, Dictionary<string, string> args)
    {
        if (kind == MovieScriptCommandKind.ParticleSystem &&
            args.TryGetValue("EmitTime", out var emitRaw) &&
            double.TryParse(emitRaw, NumberStyles.Float, CultureInfo.InvariantCulture, out var emitSec) &&
            emitSec > 0)
        {
            return (int)Math.Round(emitSec * 1000, MidpointRounding.AwayFromZero);
        }

        if (args.TryGetValue("TimeMs", out var timeMsRaw) &&
            int.TryParse(timeMsRaw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var timeMs) &&
            timeMs > 0)
        {
            return timeMs;
        }

        string[] candidates = ["Time", "HideTime", "Duration", "UsedTime", "WaitTime"];
        foreach (var key in candidates)
        {
            if (args.TryGetValue(key, out var raw) &&
                double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var frames) &&
                frames > 0)
            {
                return MovieScriptConstants.OfficialFrameToMs(frames);
            }
        }

        // WORD 省略 HideTime 时给 30 帧的默认显示时长。
        if (kind == MovieScriptCommandKind.Word && !args.ContainsKey("HideTime"))
        {
            return MovieScriptConstants.OfficialFrameToMs(MovieScriptConstants.DefaultWordHideTimeFrames);
        }

        // A WORD whose HideTime is present but not positive also ends here, so it gets no default
        // duration.
        return null;
    }

    /// <summary>
    /// 解析时间戳：
    ///   - 数字串（如 "0"..."746"）视为帧号
    ///   - 带 "ms" 后缀视为毫秒，帧号按 30fps 折算
    /// 返回 (atMs, sourceFrame)。
    /// </summary>
    private static bool TryParseTimestamp(string token, out int atMs, out int sourceFrame)
    {
        atMs = 0;
        sourceFrame = 0;

        // A token ending in "ms" keeps its milliseconds, rounded, and derives the source frame
        // from OfficialSourceFps; a plain integer is a frame number converted by
        // OfficialFrameToMs. Negative values are rejected, as are fractional frame numbers without
        // "ms".
        if (token.EndsWith("ms", StringComparison.OrdinalIgnoreCase))
        {
            if (!double.TryParse(token[..^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var ms) || ms < 0)
                return false;
            atMs = (int)Math.Round(ms, MidpointRounding.AwayFromZero);
            sourceFrame = (int)Math.Round(ms * MovieScriptConstants.OfficialSourceFps / 1000.0, MidpointRounding.AwayFromZero);
            return true;
        }

        if (!int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out var frame) || frame < 0)
            return false;
        sourceFrame = frame;
        atMs = MovieScriptConstants.OfficialFrameToMs(frame);
        return true;
    }

    /// <summary>
    /// SceneID is preferred over MapId when both are present; keys match case-sensitively, and a
    /// zero or negative id counts as absent, so Parse falls back to the carried or default scene.
    /// </summary>
    private static bool TryGetSceneId(Dictionary<string, string> args, out int sceneId)
    {
        // SCENE / SCRIPT_START 两种拼写：v1 用 MapId，v2 用 SceneID
        if (args.TryGetValue("SceneID", out var raw) &&
            int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out sceneId) && sceneId > 0)
        {
            return true;
        }
        if (args.TryGetValue("MapId", out raw) &&
            int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out sceneId) && sceneId > 0)
        {
            return true;
        }
        sceneId = 0;
        return false;
    }

    /// <summary>
    /// The fallback covers both a missing key and non-integer text.
    /// </summary>
    private static int TryGetInt(Dictionary<string, string> args, string key, int fallback)
    {
        return args.TryGetValue(key, out var raw) &&
               int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
            ? value
            : fallback;
    }

    /// <summary>
    /// Returns -1 when no whitespace follows start; char.IsWhiteSpace means tabs separate fields as
    /// well as spaces.
    /// </summary>
    private static int IndexOfWhitespace(string s, int start)
    {
        for (var i = start; i < s.Length; i++)
        {
            if (char.IsWhiteSpace(s[i]))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns s.Length when only whitespace remains, which callers compare against the length to
    /// detect an empty remainder.
    /// </summary>
    private static int SkipWhitespace(string s, int start)
    {
        var i = start;
        while (i < s.Length && char.IsWhiteSpace(s[i]))
        {
            i++;
        }
        return i;
    }
}
