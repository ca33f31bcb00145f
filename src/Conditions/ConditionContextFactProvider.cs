/*
 * Answers named predicates and numeric facts from an IConditionContext. TryEval switches on the
 * predicate string, reads its arguments from a JSON dictionary through ArgStr, ArgInt and ArgLong,
 * and queries the context's level, quest state, items, flags, attributes, counters, stats, world
 * clock and weather. In both TryEval and TryGetNumber, the return value means "could be
 * evaluated". False carries a reason and leaves value false or 0, while true with value false
 * means the condition was checked and did not hold. Quest definitions come from the constructor's
 * catalog or, if none, from QuestCatalog.Get(). value.compare hands this instance to
 * FlowValues.TryCompare together with empty environments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.ContentProcess;
using System.Text.Json;
using Lordemex.SharedLogic.QuestProcess;
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// 将 <see cref="IConditionContext"/> 桥接为 <see cref="IFactProvider"/>，
/// 使内容数据可通过引擎 v2 谓词（quest.*、level.gte、item.has、flag.is、attr.gte 等）
/// 评估条件与任务就绪检查。
/// </summary>
public sealed class ConditionContextFactProvider : IFactProvider, INumericFactProvider
{
    /// <summary>
    /// A single shared empty environment for value.compare, since this provider has no flow
    /// variables.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, JsonElement> EmptyFlowEnv =
        new Dictionary<string, JsonElement>();

    private readonly IConditionContext _context;
    /// <summary>
    /// Null is allowed here; quest.ready then resolves QuestCatalog.Get() each time it runs.
    /// </summary>
    private readonly QuestCatalog? _catalog;

    public ConditionContextFactProvider(IConditionContext context, QuestCatalog? catalog = null)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _catalog = catalog;
    }

    /// <summary>
    /// Named keys match case-insensitively, and "player.level" and "level" are aliases. Any other
    /// key without the attr: prefix falls through to GetCounter and succeeds, so an unknown key
    /// yields the counter value rather than a failure.
    /// </summary>
    public bool TryGetNumber(string key, out long value, out string reason)
    {
        value = 0;
        reason = "";
        // A null, empty or whitespace key is rejected before any lookup.
        if (string.IsNullOrWhiteSpace(key))
        {
            reason = "数值事实键为空";
            return false;
        }

        if (key.Equals("player.level", StringComparison.OrdinalIgnoreCase)
            || key.Equals("level", StringComparison.OrdinalIgnoreCase))
        {
            value = _context.Level;
            return true;
        }

        if (key.Equals("world.shichen", StringComparison.OrdinalIgnoreCase))
        {
            int shichen = _context.CurrentShichen;
            // Outside 0..11 (the interface default is −1) means no world clock, reported as a
            // failure rather than as hour 0.
            if (shichen is < 0 or > 11)
            {
                reason = "当前上下文未接入世界时辰";
                return false;
            }

            value = _context.CurrentShichen;
            return true;
        }

        if (key.Equals("world.weather", StringComparison.OrdinalIgnoreCase))
        {
            int weather = _context.CurrentWeather;
            // Weather outside 0..3 (the default is −1) means weather is not wired in.
            if (weather is < 0 or > 3)
            {
                reason = "当前上下文未接入世界天气";
                return false;
            }

            value = _context.CurrentWeather;
            return true;
        }

        if (key.Equals("world.is_night", StringComparison.OrdinalIgnoreCase))
        {
            if (_context.IsNight is null)
            {
                reason = "当前上下文未接入昼夜时钟";
                return false;
            }

            // Converted to 1 or 0 so numeric comparisons can use it.
            value = _context.IsNight.Value ? 1 : 0;
            return true;
        }

        if (key.StartsWith("attr:", StringComparison.OrdinalIgnoreCase))
        {
            // The prefix matches case-insensitively and the rest is passed verbatim, so "ATTR:hp"
            // reads GetAttr("hp").
            value = _context.GetAttr(key["attr:".Length..]);
            return true;
        }

        // 回落：其余键按计数器查询。
        value = _context.GetCounter(key);
        return true;
    }

    public bool TryEval(string pred, IReadOnlyDictionary<string, JsonElement>? args, out bool value, out string reason)
    {
        // Defaults set up front, so every false return leaves value false.
        value = false;
        reason = "";
        switch (pred)
        {
            case "quest.status":
            {
                // quest_id is preferred and id is an alias. ArgInt also accepts numeric strings
                // such as "12".
                if (!ArgInt(args, "quest_id", out var qid) && !ArgInt(args, "id", out qid))
                {
                    reason = "quest.status 缺有效的 quest_id";
                    return false;
                }

                // A zero or negative id is an evaluation error, not a false result.
                if (qid <= 0)
                {
                    reason = $"quest.status quest_id 非法: {qid}";
                    return false;
                }

                // "is" is an alias for "status". ArgStr trims but does not lowercase, so
                // "Completed" is rejected below.
                var status = ArgStr(args, "status");
                if (status.Length == 0)
                    status = ArgStr(args, "is");
                if (status is not ("not_started" or "in_progress" or "completed" or "failed"))
                {
                    reason = $"quest.status 非法 status: '{status}'";
                    return false;
                }

                var st = QuestStatusCodec.FromDbString(status);
                var current = _context.QuestState.GetStatus(qid);
                // A status mismatch is a successful evaluation that returns false.
                if (current != st)
                {
                    value = false;
                    return true;
                }

                // Step is checked only once the status matches. Example: status in_progress with
                // step 2 is true only when GetStep returns 2. An unparsable step is ignored, and
                // the status alone decides.
                if (ArgInt(args, "step", out var step))
                    value = _context.QuestState.GetStep(qid) == step;
                else
                    value = true;
                return true;
            }
            case "quest.can_accept":
            {
                // id 回落：quest_id 缺失时接受 id；缺键时走 reason 分支。
                if ((!ArgInt(args, "quest_id", out var qid) && !ArgInt(args, "id", out qid)) || qid <= 0)
                {
                    reason = "quest.can_accept 缺有效的 quest_id";
                    return false;
                }

                // True only for NotStarted; no other acceptance requirement is checked here.
                value = _context.QuestState.GetStatus(qid) == QuestStatus.NotStarted;
                return true;
            }
            case "quest.ready":
            {
                // Unlike quest.status, id is preferred over quest_id here. A missing or unparsable
                // id leaves 0, and quest_key is used instead.
                var id = ArgInt(args, "id", out var idVal) ? idVal
                    : ArgInt(args, "quest_id", out var qid0) ? qid0
                    : 0;
                var questKey = ArgStr(args, "quest_key");
                if (id <= 0 && questKey.Length == 0)
                {
                    reason = "quest.ready 缺少 id 或 quest_key";
                    return false;
                }

                var catalog = _catalog ?? QuestCatalog.Get();
                // A positive id wins over quest_key when both are given. The key match is
                // case-insensitive and takes the first definition found.
                var def = id > 0
                    ? catalog.TryGet(id)
                    : catalog.All.FirstOrDefault(d => string.Equals(d.QuestKey, questKey, StringComparison.OrdinalIgnoreCase));
                // An unknown quest is an error, not a false result.
                if (def == null)
                {
                    reason = $"quest.ready 未找到任务定义: {(id > 0 ? id.ToString() : questKey)}";
                    return false;
                }

                value = QuestService.IsReady(_context.QuestState, def);
                return true;
            }
            case "level.gte":
            {
                // There is no default threshold; a missing or non-integer n fails.
                if (!ArgLong(args, "n", out var n))
                {
                    reason = "level.gte 缺整数阈值 n";
                    return false;
                }

                value = _context.Level >= n;
                return true;
            }
            case "item.has":
            {
                var item = ArgStr(args, "item");
                if (item.Length == 0)
                    item = ArgStr(args, "name");
                if (item.Length == 0)
                {
                    reason = "item.has 缺物品名称 item";
                    return false;
                }

                // n, then count, then a default of 1. Clamping keeps huge values from wrapping:
                // 5000000000 becomes int.MaxValue.
                var count = ArgLong(args, "n", out var nn) ? nn
                    : ArgLong(args, "count", out var c) ? c
                    : 1L;
                value = _context.HasItem(item, (int)Math.Clamp(count, int.MinValue, int.MaxValue));
                return true;
            }
            case "flag.is":
            {
                var key = ArgStr(args, "flag");
                if (key.Length == 0)
                    key = ArgStr(args, "key");
                if (key.Length == 0)
                {
                    reason = "flag.is 缺 flag 参数";
                    return false;
                }

                var expected = true;
                // The optional value must be a JSON boolean; the string "true" is rejected.
                // Without it, the predicate tests that the flag is set.
                if (args != null && args.TryGetValue("value", out var valEl))
                {
                    if (valEl.ValueKind == JsonValueKind.False) expected = false;
                    else if (valEl.ValueKind == JsonValueKind.True) expected = true;
                    else
                    {
                        reason = "flag.is value 须为布尔值";
                        return false;
                    }
                }

                // With value false, this is true when the flag is off.
                value = _context.GetFlag(key) == expected;
                return true;
            }
            case "attr.gte":
            {
                var name = ArgStr(args, "name");
                if (name.Length == 0)
                {
                    reason = "attr.gte 缺属性名 name";
                    return false;
                }

                if (!ArgLong(args, "n", out var n))
                {
                    reason = "attr.gte 缺整数阈值 n";
                    return false;
                }

                value = _context.GetAttr(name) >= n;
                return true;
            }
            case "var.gte":
            case "var.eq":
            case "var.lt":
            {
                // "key" is an alias for "var".
                var varName = ArgStr(args, "var");
                if (varName.Length == 0)
                    varName = ArgStr(args, "key");
                if (varName.Length == 0)
                {
                    reason = $"{pred} 缺变量名 var";
                    return false;
                }

                if (!ArgLong(args, "n", out var n))
                {
                    reason = $"{pred} 缺整数阈值 n";
                    return false;
                }

                // Contexts that don't override GetCounter report 0, so var.gte with n 0 holds for
                // any name.
                var cur = _context.GetCounter(varName);
                // The default arm handles var.gte, because only the three listed predicates reach
                // this case.
                value = pred switch
                {
                    "var.eq" => cur == n,
                    "var.lt" => cur < n,
                    _ => cur >= n,
                };
                return true;
            }
            case "wallet.gte":
            {
                var currency = ArgStr(args, "currency");
                if (currency.Length == 0)
                {
                    reason = "wallet.gte 缺 currency 参数";
                    return false;
                }

                if (!ArgLong(args, "n", out var n))
                {
                    reason = "wallet.gte 缺整数阈值 n";
                    return false;
                }

                // Known currency codes map to attribute names, and anything else passes through as
                // the attribute name. The match is case-sensitive, so "Silver" is not mapped.
                var attrName = currency switch
                {
                    "silver" => "银子",
                    "xianyu" => "仙玉",
                    "yuanbao" => "元宝",
                    "stamina" => "体力",
                    "vitality" => "活力",
                    _ => currency,
                };
                value = _context.GetAttr(attrName) >= n;
                return true;
            }
            case "world.shichen_in":
            {
                // The parser's reason is written straight into the out parameter, so its message
                // is returned unchanged.
                if (!ConditionToPredicateAdapter.TryParseShichenValues(args, out var set, out reason))
                    return false;

                var shichen = _context.CurrentShichen;
                // Arguments are parsed before the clock check, so malformed arguments are reported
                // even without a clock.
                if (shichen is < 0 or > 11)
                {
                    reason = "当前上下文未接入世界时辰";
                    return false;
                }

                value = set.Contains(_context.CurrentShichen);
                return true;
            }
            case "world.is_night":
            {
                // Any argument is an error; a null or empty dictionary is accepted.
                if (args is { Count: > 0 })
                {
                    reason = "world.is_night 不接受参数";
                    return false;
                }

                if (_context.IsNight is null)
                {
                    reason = "当前上下文未接入昼夜时钟";
                    return false;
                }

                value = _context.IsNight.Value;
                return true;
            }
            case "world.weather_in":
            {
                // Same order as shichen_in: validate the weather set first, then the wiring.
                if (!ConditionToPredicateAdapter.TryParseWeatherValues(args, out var set, out reason))
                    return false;

                var weather = _context.CurrentWeather;
                if (weather is < 0 or > 3)
                {
                    reason = "当前上下文未接入世界天气";
                    return false;
                }

                value = set.Contains(_context.CurrentWeather);
                return true;
            }
            case "stats.gte":
            case "stats.lt":
            {
                var metricKey = ArgStr(args, "metric_key");
                if (metricKey.Length == 0)
                {
                    reason = $"{pred} 缺 metric_key";
                    return false;
                }

                // Only bucket is lowercased. per_reincarnation is normalized to reincarnation
                // before the lookup, and a missing bucket becomes "" and fails.
                var bucketRaw = ArgStr(args, "bucket").ToLowerInvariant();
                var bucket = bucketRaw == "per_reincarnation" ? "reincarnation" : bucketRaw;
                if (bucket is not ("daily" or "weekly" or "reincarnation" or "lifetime"))
                {
                    reason = $"{pred} bucket 须为 daily|weekly|reincarnation|per_reincarnation|lifetime";
                    return false;
                }

                if (!ArgLong(args, "n", out var n))
                {
                    reason = $"{pred} 缺整数参数 n";
                    return false;
                }

                // Stats need a context that also implements IStatsConditionContext. This is
                // checked after argument validation, so argument errors take precedence.
                if (_context is not IStatsConditionContext statsCtx)
                {
                    reason = "当前上下文未接入玩家统计提供者";
                    return false;
                }

                // A failed stat lookup returns false with the provider's reason.
                if (!statsCtx.TryGetStat(metricKey, bucket, out var current, out reason))
                    return false;

                value = pred == "stats.gte" ? current >= n : current < n;
                return true;
            }
            case "value.compare":
                // 共享数值比较原语。本实现无 flow 环境，故 env 恒空。
                return FlowValues.TryCompare(args, EmptyFlowEnv, EmptyFlowEnv, this, out value, out reason);
            default:
                // An unknown predicate is an error, never a silent false.
                reason = $"ConditionContextFactProvider 不支持谓词 {pred}";
                return false;
        }
    }

    /// <summary>
    /// Only JSON strings count, trimmed. Numbers, booleans and null yield "", which callers treat
    /// as missing.
    /// </summary>
    private static string ArgStr(IReadOnlyDictionary<string, JsonElement>? args, string key)
        => args != null && args.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String
            ? (e.GetString() ?? "").Trim()
            : "";

    /// <summary>
    /// Accepts JSON numbers that fit an int, or strings that parse as int; 3.5, "abc" and
    /// out-of-range numbers return false with v = 0.
    /// </summary>
    private static bool ArgInt(IReadOnlyDictionary<string, JsonElement>? args, string key, out int v)
    {
        v = 0;
        if (args == null || !args.TryGetValue(key, out var e)) return false;
        if (e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v)) return true;
        if (e.ValueKind == JsonValueKind.String && int.TryParse(e.GetString(), out v)) return true;
        return false;
    }

    /// <summary>
    /// Same as ArgInt but for the 64-bit range, used for thresholds and counts.
    /// </summary>
    private static bool ArgLong(IReadOnlyDictionary<string, JsonElement>? args, string key, out long v)
    {
        v = 0;
        if (args == null || !args.TryGetValue(key, out var e)) return false;
        if (e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out v)) return true;
        if (e.ValueKind == JsonValueKind.String && long.TryParse(e.GetString(), out v)) return true;
        return false;
    }

}
