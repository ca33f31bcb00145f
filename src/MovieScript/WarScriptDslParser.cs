/*
 * Turns line-based war script text into a WarScriptDocument and back. Each non-blank, non-comment
 * line is tokenized with quote and escape handling. Its first token is mapped to a command kind,
 * and every later token must be Key=Value, with known keys checked as integers or non-negative
 * numbers. Parse throws at the first problem and TryParse collects one error per bad line; both
 * run ParseDetailed. ToDsl writes commands back with each kind's canonical token and quotes values
 * that need it.
 */
using System.Globalization;
using System.Text;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// WarScript DSL 解析器：将逐行文本指令解析为 WarScriptDocument，并可反向输出为 DSL 文本。
/// </summary>
public static class WarScriptDslParser
{
    /// <summary>
    /// Lookup ignores case, so "attack" and "Attack" both resolve, and several names may share one
    /// kind.
    /// </summary>
    private static readonly Dictionary<string, WarScriptCommandKind> CommandNameToKind =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["START"] = WarScriptCommandKind.Start,
            ["END"] = WarScriptCommandKind.End,
            ["QUICK_ADD"] = WarScriptCommandKind.QuickAdd,
            ["ADD"] = WarScriptCommandKind.Add,
            ["TURN"] = WarScriptCommandKind.Turn,
            ["ATTACK"] = WarScriptCommandKind.Attack,
            ["MAGIC"] = WarScriptCommandKind.Magic,
            ["MAGIC_ATTACT"] = WarScriptCommandKind.Magic,
            ["MAGIC_ATTACK"] = WarScriptCommandKind.Magic,
            ["CHAT"] = WarScriptCommandKind.Chat,
            ["WAIT"] = WarScriptCommandKind.Wait,
            ["ESCAPE"] = WarScriptCommandKind.Escape,
            ["MOUSE"] = WarScriptCommandKind.Mouse,
            ["ANIMATION"] = WarScriptCommandKind.Animation,
            ["DEL"] = WarScriptCommandKind.Del,
            ["DEFEND"] = WarScriptCommandKind.Defend,
            ["PROTECT"] = WarScriptCommandKind.Protect,
            ["ITEM"] = WarScriptCommandKind.Item,
            ["TALK"] = WarScriptCommandKind.Talk,
            ["CHANGE"] = WarScriptCommandKind.Change,
            ["SET_STATUS"] = WarScriptCommandKind.SetStatus
        };

    /// <summary>
    /// The first name listed for a kind is its canonical upper-case token; MAGIC_ATTACT and
    /// MAGIC_ATTACK (the v2/v1 historical spellings) read as MAGIC.
    /// </summary>
    private static readonly Dictionary<WarScriptCommandKind, string> KindToCommandName =
        CommandNameToKind.GroupBy(kv => kv.Value).ToDictionary(g => g.Key, g => g.First().Key);

    /// <summary>
    /// Every name here is also a key of CommandNameToKind, so each resolves through
    /// TryResolveCommandKind.
    /// </summary>
    public static readonly IReadOnlyList<string> Official20261027Commands =
        new[]
        {
            "START", "END", "QUICK_ADD", "ADD", "TURN", "ATTACK", "MAGIC",
            "CHAT", "WAIT", "ESCAPE", "MOUSE", "ANIMATION"
        };

    /// <summary>
    /// Fifteen names, all keys of CommandNameToKind.
    /// </summary>
    public static readonly IReadOnlyList<string> Core15Commands =
        new[]
        {
            "START", "ADD", "QUICK_ADD", "DEL", "ATTACK", "MAGIC", "DEFEND",
            "PROTECT", "ESCAPE", "ITEM", "TALK", "WAIT", "CHANGE", "SET_STATUS", "END"
        };

    /// <summary>
    /// Taken once at type initialization and including alias spellings: 21 names for 19 kinds.
    /// </summary>
    public static readonly IReadOnlyList<string> AllSupportedCommands = CommandNameToKind.Keys.ToArray();

    /// <summary>
    /// The token is trimmed before lookup, so " attack " resolves to Attack. Null, blank or
    /// unlisted tokens give Unknown and false.
    /// </summary>
    public static bool TryResolveCommandKind(string cmdToken, out WarScriptCommandKind kind)
    {
        if (!string.IsNullOrWhiteSpace(cmdToken) &&
            CommandNameToKind.TryGetValue(cmdToken.Trim(), out kind))
        {
            return true;
        }

        kind = WarScriptCommandKind.Unknown;
        return false;
    }

    /// <summary>
    /// A kind with no listed name, such as Unknown, falls back to its enum name upper-cased, e.g.
    /// "UNKNOWN".
    /// </summary>
    public static string ToCommandToken(WarScriptCommandKind kind)
        => KindToCommandName.TryGetValue(kind, out var name) ? name : kind.ToString().ToUpperInvariant();

    // 需校验为合法整数的参数名（出场类与状态类等）
    private static readonly HashSet<string> IntegerArgNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "ID", "Alineup", "Elineup", "FightType", "Shape", "ShapeId", "Desc",
        "RideShape", "RideDesc", "Weapon", "WeaponId", "Allied", "Place", "Owner", "Type",
        "AttackID", "VictimID", "TargetID", "ProtectID", "ProtectorID", "ChatID", "SpeakerID",
        "HpAbsorb", "HpChange", "MpChange", "Series", "VicStatus",
        "MagicID", "SkillID", "ItemID", "StatusID", "Status", "State", "Duration", "Rounds",
        "Value", "Oper", "X", "Y", "Time", "Speed", "Once",
        "Turn", "Round", "Direction", "Dir"
    };

    // 需校验为非负数值的参数名
    private static readonly HashSet<string> FloatArgNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "WaitFrame", "Seconds", "Delay", "DurationSec"
    };

    /// <exception cref="WarScriptParseException">遇到非法 token 或未知指令时抛出。</exception>
    public static WarScriptDocument Parse(string dslText, int warScriptId = 0, string name = "")
    {
        // In this mode ParseDetailed throws at the first problem, and its exception carries that
        // line's number and raw text.
        var result = ParseDetailed(dslText, warScriptId, name, stopOnFirstError: true);
        if (!result.IsSuccess)
        {
            throw new WarScriptParseException(1, string.Empty, result.Errors[0]);
        }

        return result.Document;
    }

    /// <summary>宽松解析：收集全部错误。</summary>
    public static bool TryParse(
        string dslText,
        out WarScriptParseResult result,
        int warScriptId = 0,
        string name = "")
    {
        // In this mode every problem goes to result.Errors instead of being thrown.
        // result.Document still holds the commands from the lines that parsed, even when false is
        // returned.
        result = ParseDetailed(dslText, warScriptId, name, stopOnFirstError: false);
        return result.IsSuccess;
    }

    private static WarScriptParseResult ParseDetailed(
        string dslText,
        int warScriptId,
        string name,
        bool stopOnFirstError)
    {
        // A non-blank name is kept. A blank name with a positive id becomes a generated name, e.g.
        // id 42 gives "War_Script_42". A blank name with id 0 or less is kept as given, with null
        // turned into empty.
        var doc = new WarScriptDocument
        {
            SchemaVersion = "1.0",
            WarScriptId = warScriptId,
            Name = !string.IsNullOrWhiteSpace(name) || warScriptId <= 0
                ? name ?? string.Empty
                : $"War_Script_{warScriptId}",
            Commands = new List<WarScriptCommand>()
        };
        var warnings = new List<string>();
        var errors = new List<string>();

        // Empty or whitespace-only text is an error in both modes; in lenient mode the returned
        // document has no commands.
        if (string.IsNullOrWhiteSpace(dslText))
        {
            const string msg = "第 1 行 (line 1): 战中剧本文本为空";
            if (stopOnFirstError)
            {
                throw new WarScriptParseException(1, string.Empty, "战中剧本文本为空");
            }

            errors.Add(msg);
            return new WarScriptParseResult { Document = doc, Warnings = warnings, Errors = errors };
        }

        // CRLF is replaced before lone CR, so "a\r\nb" splits into two lines rather than three,
        // and line numbers match what an editor shows.
        var normalized = dslText.Replace("\r\n", "\n").Replace('\r', '\n');
        var lines = normalized.Split('\n');
        for (var i = 0; i < lines.Length; i++)
        {
            var lineNumber = i + 1;
            var raw = lines[i];
            var line = raw.Trim();
            // Whole-line comments start with # or // after trimming. A later # is handled by
            // TokenizeLine, but a // after a command becomes a token and then fails the Key=Value
            // check.
            if (line.Length == 0 || line.StartsWith('#') || line.StartsWith("//", StringComparison.Ordinal))
            {
                continue;
            }

            List<string> tokens;
            try
            {
                // The trimmed line is tokenized while the untrimmed one is passed along, so the
                // exception's RawLine shows the line as typed.
                tokens = TokenizeLine(line, lineNumber, raw);
            }
            catch (WarScriptParseException ex)
            {
                // The tokenizer's message already contains the line number, so it is recorded
                // unchanged and the line is skipped.
                if (stopOnFirstError) throw;
                errors.Add(ex.Message);
                continue;
            }

            if (tokens.Count == 0)
            {
                continue;
            }

            // The command token may be quoted, e.g. 'attack' still resolves as ATTACK.
            var cmdToken = tokens[0];
            if (!TryResolveCommandKind(cmdToken, out var kind))
            {
                var unknown = $"未知战中剧本指令 '{cmdToken}'";
                if (stopOnFirstError)
                {
                    throw new WarScriptParseException(lineNumber, raw, unknown);
                }

                errors.Add($"第 {lineNumber} 行 (line {lineNumber}): {unknown}");
                continue;
            }

            // Ordinal keys keep their case, so "ID" and "id" are separate entries, and a repeated
            // key keeps its last value.
            var args = new Dictionary<string, string>(StringComparer.Ordinal);
            // One bad argument drops the whole line and the rest of its arguments go unchecked, so
            // each line adds at most one error.
            var lineInvalid = false;
            for (var t = 1; t < tokens.Count; t++)
            {
                var token = tokens[t];
                // The split is at the first '=', so Text=a=b gives key Text and value a=b. A token
                // that starts with '=' has index 0 and counts as missing a key.
                var eqIdx = token.IndexOf('=');
                if (eqIdx <= 0)
                {
                    var msg = $"指令 {ToCommandToken(kind)} 的参数 '{token}' 缺少 'Key=Value' 格式";
                    if (stopOnFirstError) throw new WarScriptParseException(lineNumber, raw, msg);
                    errors.Add($"第 {lineNumber} 行 (line {lineNumber}): {msg}");
                    lineInvalid = true;
                    break;
                }

                var key = token[..eqIdx].Trim();
                // The value is stored untrimmed while validation trims it, so a quoted " 5" passes
                // as an integer and keeps its space. GetInt trims again when reading.
                var value = token[(eqIdx + 1)..];
                // Reachable when the key part was quoted whitespace, e.g. " "=1.
                if (key.Length == 0)
                {
                    var msg = $"指令 {ToCommandToken(kind)} 存在空参数名";
                    if (stopOnFirstError) throw new WarScriptParseException(lineNumber, raw, msg);
                    errors.Add($"第 {lineNumber} 行 (line {lineNumber}): {msg}");
                    lineInvalid = true;
                    break;
                }

                if (!ValidateTypedArgument(kind, key, value, out var argError))
                {
                    if (stopOnFirstError)
                    {
                        throw new WarScriptParseException(lineNumber, raw, argError!);
                    }

                    errors.Add($"第 {lineNumber} 行 (line {lineNumber}): {argError}");
                    lineInvalid = true;
                    break;
                }

                args[key] = value;
            }

            if (lineInvalid)
            {
                continue;
            }

            // Cmd stores the canonical token rather than what was typed, so magic_attact is stored
            // as MAGIC.
            doc.Commands.Add(new WarScriptCommand
            {
                Line = lineNumber,
                Cmd = ToCommandToken(kind),
                Kind = kind,
                Args = args
            });
        }

        // Text holding only comments or blank lines is an error, but this message is added only
        // when no line error was recorded.
        if (doc.Commands.Count == 0 && errors.Count == 0)
        {
            const string msg = "第 1 行 (line 1): 未解析到任何有效战中剧本指令";
            if (stopOnFirstError)
            {
                throw new WarScriptParseException(1, string.Empty, "未解析到任何有效战中剧本指令");
            }

            errors.Add(msg);
        }

        if (warnings.Count > 0)
        {
            // Warnings stays null when empty, so the JSON leaves it out.
            doc.Warnings = warnings;
        }

        return new WarScriptParseResult { Document = doc, Warnings = warnings, Errors = errors };
    }

    /// <summary>
    /// Checks run in a fixed order: MAGIC's VictimInfo first, then the non-negative numeric names,
    /// then the integer names, and any other key passes. Key names match case-insensitively.
    /// </summary>
    private static bool ValidateTypedArgument(
        WarScriptCommandKind kind,
        string key,
        string value,
        out string? error)
    {
        error = null;
        var trimmed = value.Trim();

        // VictimInfo is ';'-separated segments of one to three integers. "101,-50,2;102,-30"
        // passes and "101,x" fails. A blank value passes and empty segments are dropped.
        if (kind == WarScriptCommandKind.Magic && string.Equals(key, "VictimInfo", StringComparison.OrdinalIgnoreCase))
        {
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                return true;
            }

            foreach (var segment in trimmed.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // Empty parts are kept, so "1,,2" fails on the empty item.
                var parts = segment.Split(',', StringSplitOptions.TrimEntries);
                if (parts.Length == 0 || parts.Length > 3)
                {
                    error = $"MAGIC 参数 VictimInfo 分段 '{segment}' 格式错误，须为 id,hpChg,vicStatus";
                    return false;
                }

                foreach (var part in parts)
                {
                    if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                    {
                        error = $"MAGIC 参数 VictimInfo 含非整数项 '{part}'";
                        return false;
                    }
                }
            }

            return true;
        }

        // Decimals and exponents are read in invariant culture, so "1.5" and "2e1" pass, while
        // "1,5", "-1", "NaN" and "Infinity" fail.
        if (FloatArgNames.Contains(key))
        {
            if (!double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ||
                !double.IsFinite(f) ||
                f < 0)
            {
                error = $"指令 {ToCommandToken(kind)} 参数 {key}='{value}' 须为非负数值";
                return false;
            }

            return true;
        }

        if (IntegerArgNames.Contains(key))
        {
            // The value must fit in int: "-3" passes, while "2147483648" and "1.0" fail.
            if (!int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                error = $"指令 {ToCommandToken(kind)} 参数 {key}='{value}' 须为整数";
                return false;
            }

            return true;
        }

        // 其余参数按字符串处理，不做类型校验
        return true;
    }

    /// <summary>
    /// 手写的状态机 Tokenizer。仅支持对双引号/单引号的严格配对解析。
    /// </summary>
    private static List<string> TokenizeLine(string line, int lineNumber, string rawLine)
    {
        // sb collects the current token and inQuote holds the open quote character, or '\0'
        // outside quotes. hasCurrent marks that a token has started even if it is still empty, so
        // "" yields an empty token.
        var tokens = new List<string>();
        var sb = new StringBuilder();
        var inQuote = '\0';
        var hasCurrent = false;

        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];

            if (inQuote != '\0')
            {
                // Escapes apply only inside quotes: \n, \r and \t become control characters and
                // any other escaped character is taken literally, so \" keeps a quote in the
                // token.
                if (c == '\\' && i + 1 < line.Length)
                {
                    var escaped = line[i + 1];
                    sb.Append(escaped switch
                    {
                        'n' => '\n',
                        'r' => '\r',
                        't' => '\t',
                        _ => escaped
                    });
                    i++;
                    continue;
                }

                // The closing quote ends quoting but not the token, so Key="a b"c gives the single
                // token Key=a bc.
                if (c == inQuote)
                {
                    inQuote = '\0';
                    continue;
                }

                sb.Append(c);
                continue;
            }

            if (char.IsWhiteSpace(c))
            {
                if (hasCurrent)
                {
                    tokens.Add(sb.ToString());
                    sb.Clear();
                    hasCurrent = false;
                }

                continue;
            }

            // # starts a trailing comment only at a token boundary; inside a token, as in
            // Color=#fff, it is kept.
            if (c == '#' && !hasCurrent)
            {
                break;
            }

            // A quote may open mid-token: Name="Li Si" drops the quotes and keeps the space inside
            // one token.
            if (c == '"' || c == '\'')
            {
                inQuote = c;
                hasCurrent = true;
                continue;
            }

            sb.Append(c);
            hasCurrent = true;
        }

        // The loop ended inside quotes, which also covers a backslash as the last character.
        if (inQuote != '\0')
        {
            throw new WarScriptParseException(lineNumber, rawLine, $"存在未闭合的引号 ({inQuote})");
        }

        // Flushes the last token, since no whitespace follows it.
        if (hasCurrent)
        {
            tokens.Add(sb.ToString());
        }

        return tokens;
    }

    /// <summary>
    /// Writes one line per command with args in dictionary order. Null commands are skipped and
    /// null Args give the bare command name. A non-blank Cmd wins over Kind and is upper-cased, so
    /// a command loaded from JSON with cmd "attack" prints ATTACK.
    /// </summary>
    public static string ToDsl(WarScriptDocument doc)
    {
        if (doc == null) throw new ArgumentNullException(nameof(doc));
        var sb = new StringBuilder();
        foreach (var cmd in doc.Commands)
        {
            if (cmd == null) continue;
            var name = !string.IsNullOrWhiteSpace(cmd.Cmd)
                ? cmd.Cmd.Trim().ToUpperInvariant()
                : ToCommandToken(cmd.Kind);
            sb.Append(name);
            if (cmd.Args != null)
            {
                foreach (var kv in cmd.Args)
                {
                    sb.Append(' ');
                    sb.Append(kv.Key);
                    sb.Append('=');
                    var val = kv.Value ?? string.Empty;
                    // Only values with whitespace or either quote are quoted. An empty value is
                    // written as Key= and reads back as empty. Other values are written raw even
                    // with \ or #, which the tokenizer also reads back literally.
                    var needsQuote = val.Any(char.IsWhiteSpace) || val.Contains('"') || val.Contains('\'');
                    if (needsQuote)
                    {
                        sb.Append('"');
                        // Backslashes are doubled before the other escapes add theirs, so those
                        // are not doubled again. A value He said "hi" becomes "He said \"hi\"". A
                        // tab is left as is, but the quotes keep it inside the token.
                        sb.Append(val.Replace("\\", "\\\\").Replace("\"", "\\\"")
                            .Replace("\n", "\\n").Replace("\r", "\\r"));
                        sb.Append('"');
                    }
                    else
                    {
                        sb.Append(val);
                    }
                }
            }
            // AppendLine adds the platform newline, and the parser accepts both CRLF and LF.
            sb.AppendLine();
        }
        return sb.ToString();
    }
}
