/*
 * Evaluates a JSON-deserialized condition tree to one of four results: True, False, Unknown or
 * Invalid. Eval recurses through all/any/not nodes. At each pred leaf it checks the name against
 * RegisteredPredicates and the arguments against ValidatePredicateArgs before asking
 * IFactProvider.TryEval for the value. Structural or argument problems yield Invalid and a
 * provider refusal yields Unknown. Both travel upward unchanged rather than being turned into
 * False. The only shared state is the static name sets, which are never written after
 * initialisation.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>结构化条件 AST：复合 all/any/not + pred 调用。型别与节点定义单一来源。</summary>
public sealed class Predicate
{
    /// <summary>复合算子：all/any/not/pred。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("op")]
    public string Op { get; set; } = "";
    /// <summary>复合的子节点（all/any）或 not 的单子项。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("items")]
    public List<Predicate>? Items { get; set; }
    /// <summary>pred 谓词名（须可在注册表查）。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("pred")]
    public string? Pred { get; set; }
    /// <summary>pred 的字面量参数（大C 装配层解析，内核不解引用；明示字面量）。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("args")]
    public Dictionary<string, JsonElement>? Args { get; set; }
    /// <summary>扩展字段（未知键容忍由大C/校验侧做；内核求值忽略）。</summary>
    [System.Text.Json.Serialization.JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }

    /// <summary>
    /// Evaluates to True because an all node with an empty (non-null) Items list never enters its
    /// loop; it is a single shared static instance.
    /// </summary>
    public static readonly Predicate True = new() { Op = "all", Items = new() };
}

/// <summary>谓词求值结果（含失败原因，供校验侧报错/诊断）。</summary>
public readonly struct PredOutcome
{
    public PredResult Result { get; }
    public string Reason { get; }
    public PredOutcome(PredResult r, string reason = "") { Result = r; Reason = reason; }
    /// <summary>
    /// Maps a bool to True or False with an empty Reason; Unknown and Invalid are only ever built
    /// through the constructor.
    /// </summary>
    public static PredOutcome Ok(bool v) => new(v ? PredResult.True : PredResult.False);
    // 未知算子 / 错构由大C 装配层（结构校验）负责；内核只报 Invalid。
}

/// <summary>条件求值器（纯确定性）：经 <see cref="IFactProvider"/> 取值；
/// all=AND / any=OR（短路；无子项 any→Invalid、all→True）/ not=NOT（Unknown/Invalid 入参原样上抬）。
/// 任一子结果 Unknown/Invalid 则按失败三态上抬，绝不当 False（失败不假）。</summary>
public static class PredicateEvaluator
{
    /// <summary>
    /// Dispatch on Op is an exact, case-sensitive string match, so "ALL" or " all" falls through to
    /// the default Invalid branch.
    /// </summary>
    public static PredOutcome Eval(Predicate p, IFactProvider facts)
    {
        switch (p.Op)
        {
            case "all":
                // Only a null list is rejected; an empty list skips the loop and returns True.
                if (p.Items is null) return new PredOutcome(PredResult.Invalid, "all 缺 items");
                foreach (var sub in p.Items)
                {
                    var r = Eval(sub, facts);
                    // Any non-True child (False, Unknown or Invalid) ends evaluation and is
                    // returned as is, with its own reason. For example [True, Unknown, False]
                    // yields the Unknown outcome and the third child is never evaluated.
                    if (r.Result != PredResult.True) return r;
                }
                return PredOutcome.Ok(true);
            case "any":
                // Unlike all, an empty any is Invalid rather than False.
                if (p.Items is null || p.Items.Count == 0) return new PredOutcome(PredResult.Invalid, "any 缺 items");
                foreach (var sub in p.Items)
                {
                    var r = Eval(sub, facts);
                    if (r.Result == PredResult.True) return r;
                    // Children are checked in order, so position decides the result: [True,
                    // Unknown] yields True, while [Unknown, True] yields Unknown before the True
                    // is ever seen.
                    if (r.Result == PredResult.Unknown || r.Result == PredResult.Invalid) return r; // 短路上抬失败态
                }
                // Reached only when every child evaluated to False.
                return PredOutcome.Ok(false);
            case "not":
                // Exactly one child is required; a second child makes the node Invalid rather than
                // being ignored.
                if (p.Items is null || p.Items.Count != 1) return new PredOutcome(PredResult.Invalid, "not 须恰 1 个子项");
                var inner = Eval(p.Items[0], facts);
                if (inner.Result == PredResult.Unknown || inner.Result == PredResult.Invalid) return inner;
                // Only definite results are negated: False becomes True and True becomes False.
                return PredOutcome.Ok(inner.Result == PredResult.False);
            case "pred":
                // The checks run in a fixed order: name present, name registered, arguments valid,
                // then fact lookup. An unregistered or badly argued predicate therefore never
                // reaches the provider.
                if (string.IsNullOrEmpty(p.Pred)) return new PredOutcome(PredResult.Invalid, "pred 名为空");
                if (!RegisteredPredicates.Contains(p.Pred)) return new PredOutcome(PredResult.Invalid, "未注册谓词: " + p.Pred);
                if (!ValidatePredicateArgs(p.Pred, p.Args, out var argErr)) return new PredOutcome(PredResult.Invalid, $"谓词参数非法: {p.Pred}（{argErr}）");
                // Args are handed to the provider as they are and may be null. Only this provider
                // failure is reported as Unknown rather than Invalid.
                if (!facts.TryEval(p.Pred, p.Args, out var v, out var err))
                    return new PredOutcome(PredResult.Unknown, $"缺事实: {p.Pred}（{err}）");
                return PredOutcome.Ok(v);
            default:
                return new PredOutcome(PredResult.Invalid, "未知 op: " + p.Op);
        }
    }
    /// <summary>注册谓词最小强类型参数契约（pred 名 → 参数名→JSON 类型+必填）。
    /// 时辰/天气做值域校验；未列出的谓词放行。</summary>
    private static bool ValidatePredicateArgs(string pred, IReadOnlyDictionary<string, JsonElement>? args, out string error)
    {
        // Starts empty so that every success path returns true with an empty error.
        error = string.Empty;
        switch (pred)
        {
            case "world.shichen_in":
                // Fails when args is null, "values" is missing, or "values" is any JSON kind other
                // than an array.
                if (args is null || !args.TryGetValue("values", out var sv) || sv.ValueKind != JsonValueKind.Array)
                {
                    error = "缺少 values 数组";
                    return false;
                }
                // Counts elements while validating them, so an empty array passes the loop
                // untouched and is caught only by the count check afterwards.
                var sn = 0;
                foreach (var e in sv.EnumerateArray())
                {
                    sn++;
                    if (e.ValueKind == JsonValueKind.Number)
                    {
                        // A numeric element must fit in Int32 and lie in 0–11. For example 12
                        // fails the range check, and 3.5 fails TryGetInt32.
                        if (!e.TryGetInt32(out var n) || n < 0 || n > 11)
                        {
                            error = $"非法时辰序号: {e}";
                            return false;
                        }
                    }
                    else if (e.ValueKind == JsonValueKind.String)
                    {
                        // Strings are trimmed before matching, so " 午时 " is accepted, while a
                        // whitespace-only string trims to empty and is rejected.
                        var t = e.GetString()?.Trim();
                        var numeric = !string.IsNullOrEmpty(t) && int.TryParse(t, out var n2) && n2 >= 0 && n2 <= 11;
                        // A string passes if it is in ValidShichenNames (ordinal, exact match) or
                        // parses as an integer in 0–11. For example "5" passes and "12" fails.
                        if (string.IsNullOrEmpty(t) || (!ValidShichenNames.Contains(t) && !numeric))
                        {
                            error = $"非法时辰名称: {t}";
                            return false;
                        }
                    }
                    else
                    {
                        // Booleans, null, objects and nested arrays are all rejected.
                        error = $"非法时辰参数类型: {e.ValueKind}";
                        return false;
                    }
                }
                if (sn == 0)
                {
                    error = "values 不能为空数组";
                    return false;
                }
                return true;
            // Same shape as the time check, but numbers must lie in 0–3 and names match
            // ValidWeatherNames case-insensitively, so "Sunny" is accepted.
            case "world.weather_in":
                if (args is null || !args.TryGetValue("values", out var wv) || wv.ValueKind != JsonValueKind.Array)
                {
                    error = "缺少 values 数组";
                    return false;
                }
                var wn = 0;
                foreach (var e in wv.EnumerateArray())
                {
                    wn++;
                    if (e.ValueKind == JsonValueKind.Number)
                    {
                        if (!e.TryGetInt32(out var n) || n < 0 || n > 3)
                        {
                            error = $"非法天气编码: {e}";
                            return false;
                        }
                    }
                    else if (e.ValueKind == JsonValueKind.String)
                    {
                        var t = e.GetString()?.Trim();
                        var numeric = !string.IsNullOrEmpty(t) && int.TryParse(t, out var n2) && n2 >= 0 && n2 <= 3;
                        if (string.IsNullOrEmpty(t) || (!ValidWeatherNames.Contains(t) && !numeric))
                        {
                            error = $"非法天气名称: {t}";
                            return false;
                        }
                    }
                    else
                    {
                        error = $"非法天气参数类型: {e.ValueKind}";
                        return false;
                    }
                }
                if (wn == 0)
                {
                    error = "values 不能为空数组";
                    return false;
                }
                return true;
            // At least one of id or quest_key is required; when both are present each is validated
            // independently.
            case "quest.ready":
                if (args is null)
                {
                    error = "缺少 id 或 quest_key";
                    return false;
                }
                var hasId = args.TryGetValue("id", out var idE);
                var hasQuestKey = args.TryGetValue("quest_key", out var qKeyE);
                if (!hasId && !hasQuestKey)
                {
                    error = "缺少 id 或 quest_key";
                    return false;
                }
                if (hasId)
                {
                    // quest_id 为正整数；数值 JSON 或可解析为 int 的字符串均视为合法。
                    if (idE.ValueKind == JsonValueKind.Number)
                    {
                        // A numeric id must be a positive Int32; 0, negative values and fractions
                        // are rejected.
                        if (!idE.TryGetInt32(out var id) || id <= 0)
                        {
                            error = $"非法任务 id: {idE}";
                            return false;
                        }
                    }
                    else if (idE.ValueKind == JsonValueKind.String)
                    {
                        var t = idE.GetString()?.Trim();
                        // A string id is trimmed and must parse as a positive Int32; "0" and "abc"
                        // are rejected.
                        if (!int.TryParse(t, out var id) || id <= 0)
                        {
                            error = $"非法任务 id: {idE}";
                            return false;
                        }
                    }
                    else
                    {
                        error = $"非法任务 id 类型: {idE.ValueKind}";
                        return false;
                    }
                }
                // quest_key 为非空字符串。
                if (hasQuestKey && (qKeyE.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(qKeyE.GetString())))
                {
                    error = "quest_key 必须为非空字符串";
                    return false;
                }
                return true;
            // Both comparison predicates share one contract: a non-blank string metric_key, an
            // optional bucket, and a required integer n.
            case "stats.gte":
            case "stats.lt":
                // 阈值 n 须为整数（数值或可解析为整数的字符串）。
                if (args is null)
                {
                    error = "缺少 metric_key 与 n";
                    return false;
                }
                if (!args.TryGetValue("metric_key", out var mkE) || mkE.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(mkE.GetString()))
                {
                    error = "metric_key 必须为非空字符串";
                    return false;
                }
                // bucket 可选
                if (args.TryGetValue("bucket", out var bkE))
                {
                    // A bucket, when present, must be a string that after trimming matches
                    // ValidStatsBuckets case-insensitively, so "Daily" is accepted.
                    if (bkE.ValueKind != JsonValueKind.String || !ValidStatsBuckets.Contains(bkE.GetString()?.Trim() ?? ""))
                    {
                        error = $"非法 bucket: {bkE}（须 daily|weekly|reincarnation|per_reincarnation|lifetime）";
                        return false;
                    }
                }
                if (!args.TryGetValue("n", out var nE))
                {
                    error = "缺少数值参数 n";
                    return false;
                }
                // n is accepted as a JSON number that fits Int64 or a string that parses as Int64.
                // For example 1.5 and "1e3" both fail.
                var lit = nE.ValueKind == JsonValueKind.Number && nE.TryGetInt64(out var _);
                if (!lit && nE.ValueKind == JsonValueKind.String) lit = long.TryParse(nE.GetString()?.Trim(), out var _);
                if (!lit) { error = $"非法阈值 n: {nE}"; return false; }
                return true;
            case "battle.player_defend_streak_ge":
            case "battle.player_defend_streak_eq":
                // Here n must be a JSON number; unlike the stats check, a numeric string is
                // rejected. A null args makes the null-conditional call produce null, which "is
                // true" treats as failure.
                if (!(args?.TryGetValue("n", out var dn) is true && dn.ValueKind == JsonValueKind.Number && dn.TryGetInt32(out var dv) && dv >= 0))
                { error = "须声明非负整数参数 n"; return false; }
                return true;
            // 日历门：须声明 tag/value（单个 string）或 tags（非空 string 数组）
            case "server.calendar_active_tag":
                if (args is null) { error = "缺少 tag/value 或 tags 参数"; return false; }
                // tag and value are accepted interchangeably; each counts only when it is a
                // non-blank string.
                var hasTag = args.TryGetValue("tag", out var tagE) && tagE.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(tagE.GetString());
                var hasValue = args.TryGetValue("value", out var valE) && valE.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(valE.GetString());
                // tags counts only as a non-empty array, so an empty tags array alongside a valid
                // tag still passes.
                var hasTags = args.TryGetValue("tags", out var tgsE) && tgsE.ValueKind == JsonValueKind.Array && tgsE.GetArrayLength() > 0;
                if (!hasTag && !hasValue && !hasTags) { error = "须声明非空字符串 tag/value 或非空字符串数组 tags"; return false; }
                if (hasTags)
                {
                    // Each element of tags must be a non-blank string, otherwise the whole call
                    // fails.
                    foreach (var t in tgsE.EnumerateArray())
                        if (t.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(t.GetString()))
                        { error = "tags 数组中每项须为非空字符串"; return false; }
                }
                return true;
            default:
                // Registered predicates without an entry in this switch accept any arguments,
                // including null.
                return true;
        }
    }
    /// <summary>注册谓词名单一集合；扩大剧情 AST 用谓词字面量</summary>
    public static readonly IReadOnlySet<string> RegisteredPredicates = new HashSet<string>
    {
        "local.eq", "input.eq", "value.compare", "pet.matches",
        "actor.school_is", "team.any_popularity_lt", "team.schools_distinct",
        "battle.round", "battle.alive_count", "battle.round_end",
        // 战斗 / 任务 / 队伍 / 物品谓词
        "battle.enemy_hp_percent_le", "battle.enemy_id_hp_percent_le", "battle.is_night",
        "battle.env_is", "battle.player_defend_streak_ge", "battle.player_defend_streak_eq",
        "quest.can_accept", "quest.status", "level.gte", "team.full", "team.avg_level_gte", "team.max_level_gte",
        "item.has", "flag.is", "var.gte", "team.count", "random.chance",
        // var 比较 / 钱包 / 属性 / 地图等
        "var.eq", "var.lt", "wallet.gte", "attr.gte", "map.is",
        "world.is_night", "actor.sex", "time.between", "lifeskill.gte", "party.has_pet",
        "party.has_companion", "ledger.yang_gte", "ledger.yin_gte",
        // v7 时辰/天气兼容谓词
        "world.shichen_in", "world.weather_in",
        // v7 任务系/统计/日历兼容
        "quest.ready", "stats.gte", "stats.lt", "server.calendar_active_tag"
    };

    /// <summary><c>world.shichen_in.values</c> 可接受的字面量名词（全角与 XiuXian <c>RoleShiChenKind</c> 完整对齐）。数值序号 0–11 另行放行；用户输入接受面（子/丑/…/亥）在装配层 UserInput 另行定稿。</summary>
    private static readonly HashSet<string> ValidShichenNames = new(StringComparer.Ordinal)
    {
        "子", "丑", "寅", "卯", "辰", "巳", "午", "未", "申", "酉", "戌", "亥",
        "子时", "丑时", "寅时", "卯时", "辰时", "巳时", "午时", "未时", "申时", "酉时", "戌时", "亥时"
    };

    /// <summary><c>world.weather_in.values</c> 可接受的字面量天气（XiuXian <c>RoleWeatherKind</c> 对齐，大小写不敏感；数值 0–3 另行放行）。</summary>
    private static readonly HashSet<string> ValidWeatherNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "晴", "风", "雨", "雪",
        "sunny", "clear", "wind", "windy", "rain", "rainy", "snow", "snowy"
    };

    /// <summary><c>stats.*.bucket</c> 字面量合法集合（克制本地枚举）。</summary>
    private static readonly HashSet<string> ValidStatsBuckets = new(StringComparer.OrdinalIgnoreCase)
    {
        "daily", "weekly", "reincarnation", "per_reincarnation", "lifetime"
    };
}
