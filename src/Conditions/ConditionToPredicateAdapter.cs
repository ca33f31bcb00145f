/*
 * Translates ConditionNode trees, quest prerequisites and branch transitions into Predicate trees
 * built from the ops all, any, not and pred, which PredicateEvaluator then evaluates. Compile
 * recurses through combinators, passes an Extra op through when no typed leaf is set, and
 * otherwise ANDs leaf predicates in a fixed field order, encoding numeric ranges as gte and
 * not-gte pairs. CompilePrerequisite and CompileTransition reuse the same leaf factory and the
 * same rule that collapses a single leaf or wraps several in all. The remaining public helpers
 * detect world.* predicates and parse shichen and weather argument arrays into index sets.
 */
using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// <see cref="ConditionNode"/>(旧版 v0.3 一元谓词树) 与
/// <see cref="Predicate"/> 之间的范型转换。
/// <para>求值时 · 入口侧把旧 ConditionNode 编译为 Predicate · 然后调 <see cref="PredicateEvaluator"/> · 与世界时间 / flag / counter 等事实事件通道完全解耦。</para>
/// <para>编译规则(与 spec 约定一致):</para>
/// <list type="bullet">
///   <item><description><c>all</c> → <c>Op="all"</c> + 子节点列表</description></item>
///   <item><description><c>any</c> → <c>Op="any"</c> + 子节点列表</description></item>
///   <item><description><c>not</c> → <c>Op="not"</c> + 单个子节点</description></item>
///   <item><description><c>quest_status</c> → <c>{"pred":"quest.status","args":{...}}</c></description></item>
///   <item><description><c>has_item</c> → <c>{"pred":"item.has","args":{...}}</c></description></item>
///   <item><description><c>level</c> / <c>attr</c> → <c>{"pred":"level.gte"|"attr.gte","args":...}</c> 或 NOT-gte 表达范围</description></item>
///   <item><description><c>counter</c> → <c>{"pred":"var.gte"|"var.lt"|"var.eq","args":{"var":"key","n":...}}</c></description></item>
///   <item><description><c>world.*</c> → 直接对应的 world.* pred</description></item>
///   <item><description>Extra 中的 <c>op</c>(旧 DSL) → 直接反序列化为 <see cref="Predicate"/></description></item>
/// </list>
/// </summary>
public static class ConditionToPredicateAdapter
{
    /// <summary>调试 / WARN 用 · 判断旧节点是否完全为空(所有谓词字段都未填)</summary>
    public static bool IsEmptyLeaf(ConditionNode node)
    {
        // Null is not reported as empty, because Evaluate has already returned true for a null
        // node before it calls this check.
        if (node == null) return false;
        // A combinator counts as content even when its list is empty, so an empty all or any is
        // compiled instead of being warned about.
        if (node.All != null || node.Any != null || node.Not != null) return false;
        // These tests mirror the passthrough guard in Compile: empty shichen and weather lists
        // count as unset, while IsNight counts even when false.
        if (node.QuestStatus != null || node.QuestReady != null || node.Level != null ||
            node.HasItem != null || node.Flag != null || node.Attr != null || node.Counter != null ||
            (node.ShichenIn != null && node.ShichenIn.Count > 0) ||
            node.IsNight.HasValue ||
            (node.WeatherIn != null && node.WeatherIn.Count > 0))
            return false;
        // A node whose only Extra keys are something other than op is still treated as empty.
        if (node.Extra?.ContainsKey("op") == true) return false;
        return true;
    }

    /// <summary>把旧式 <see cref="ConditionNode"/> 编译为 <see cref="Predicate"/> · null 输入返回 Predicate.True</summary>
    public static Predicate Compile(ConditionNode? node)
    {
        // Null compiles to always-true, which matches Evaluate's rule that a missing condition
        // passes.
        if (node == null) return Predicate.True;

        // Combinators are checked in the order all, any, not. The first one present decides the
        // result, and leaf fields on the same node are then not compiled.
        if (node.All != null)
        {
            // Children compile recursively, and a null child becomes Predicate.True.
            return new Predicate { Op = "all", Items = node.All.Select(Compile).ToList() };
        }
        if (node.Any != null)
        {
            // 守门 · 空数组 any → NOT true(空集合 or = false)
            if (node.Any.Count == 0) return Not(Predicate.True);
            return new Predicate { Op = "any", Items = node.Any.Select(Compile).ToList() };
        }
        // The single child is compiled and then wrapped. A not around an empty leaf therefore
        // becomes not(true).
        if (node.Not != null) return Not(Compile(node.Not));

        // 透传旧 op/args(自定义 op 等罕见场景) · 当前 ConditionNode 解析层仍产出 Extra["op"]
        if (node.Extra != null && node.Extra.ContainsKey("op") &&
            node.QuestStatus == null && node.QuestReady == null && node.Level == null &&
            node.HasItem == null && node.Flag == null && node.Attr == null && node.Counter == null &&
            (node.ShichenIn == null || node.ShichenIn.Count <= 0) &&
            !node.IsNight.HasValue &&
            (node.WeatherIn == null || node.WeatherIn.Count <= 0))
        {
            // Passthrough applies only when no typed leaf is set, so an op key cannot override
            // real fields. Extra is round-tripped through JSON text so its keys map onto
            // Predicate's own JSON property names.
            var json = System.Text.Json.JsonSerializer.Serialize(node.Extra);
            var pred = System.Text.Json.JsonSerializer.Deserialize<Predicate>(json);
            // If deserialization yields null, control falls through to the leaf builders. With no
            // typed field set they add nothing, and the result is Predicate.True.
            if (pred != null) return pred;
        }

        // 叶子:按现有非空字段顺序合取(AND 隐式)
        var leaves = new List<Predicate>();

        // Each filled field appends its leaves in this fixed order, and all leaves are ANDed at
        // the end. A missing is value becomes an empty status string rather than an omitted
        // argument.
        if (node.QuestStatus != null)
        {
            // 4.2 · step 字段保留到 Args · 谓词层不求值(Controller 持状态时由 server/client 各自校验)
            var args = new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["quest_id"] = System.Text.Json.JsonSerializer.SerializeToElement(node.QuestStatus.Id),
                // status 取旧 is 字段 · 内核 quest.status pred 只看 quest_id / status
                ["status"] = System.Text.Json.JsonSerializer.SerializeToElement(node.QuestStatus.Is ?? ""),
            };
            // step is added only when present, so data without it compiles to the same
            // two-argument predicate.
            if (node.QuestStatus.Step.HasValue)
                args["step"] = System.Text.Json.JsonSerializer.SerializeToElement(node.QuestStatus.Step.Value);
            leaves.Add(Pred("quest.status", args));
        }
        // quest.ready takes the quest id under the key id, unlike quest.status, which uses
        // quest_id.
        if (node.QuestReady != null)
        {
            leaves.Add(Pred("quest.ready", new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["id"] = System.Text.Json.JsonSerializer.SerializeToElement(node.QuestReady.Id),
            }));
        }
        // Level passes no name key, so its level.gte arguments carry only n.
        if (node.Level != null)
        {
            AddGteRange(leaves, "level.gte",
                /* nameKey   */ null, /* nameVal */ null,
                node.Level.Min, node.Level.Max, node.Level.Eq);
        }
        // Count is passed unchanged as n, so a has_item with no count in its JSON gets n = 1.
        if (node.HasItem != null)
        {
            leaves.Add(Pred("item.has", new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["item"] = System.Text.Json.JsonSerializer.SerializeToElement(node.HasItem.Name ?? string.Empty),
                ["n"] = System.Text.Json.JsonSerializer.SerializeToElement(node.HasItem.Count),
            }));
        }
        // A missing key becomes an empty flag name. value carries Is, which defaults to true.
        if (node.Flag != null)
        {
            leaves.Add(Pred("flag.is", new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["flag"] = System.Text.Json.JsonSerializer.SerializeToElement(node.Flag.Key ?? string.Empty),
                ["value"] = System.Text.Json.JsonSerializer.SerializeToElement(node.Flag.Is),
            }));
        }
        // Attr reuses the gte range builder with its name under the name argument; for example,
        // name with min 10 gives attr.gte with that name and n 10.
        if (node.Attr != null)
        {
            AddGteRange(leaves, "attr.gte", "name", node.Attr.Name ?? string.Empty,
                node.Attr.Min, node.Attr.Max, node.Attr.Eq);
        }
        // Counters compile to dedicated var.gte, var.lt and var.eq predicates instead of the
        // not-gte encoding.
        if (node.Counter != null)
        {
            AddCounterRange(leaves, node.Counter.Key ?? string.Empty, node.Counter.Min, node.Counter.Max, node.Counter.Eq);
        }
        // Shichen values are serialized exactly as written, names or numbers, in the form
        // TryParseShichenValues accepts.
        if (node.ShichenIn != null && node.ShichenIn.Count > 0)
        {
            leaves.Add(Pred("world.shichen_in", new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["values"] = System.Text.Json.JsonSerializer.SerializeToElement(node.ShichenIn),
            }));
        }
        // is_night false is expressed as not(world.is_night), so the world predicate itself never
        // takes arguments.
        if (node.IsNight.HasValue)
        {
            var np = Pred("world.is_night", null);
            leaves.Add(node.IsNight.Value ? np : Not(np));
        }
        // Weather values keep their integer codes, which TryParseWeatherValues accepts in the
        // range 0 to 3.
        if (node.WeatherIn != null && node.WeatherIn.Count > 0)
        {
            leaves.Add(Pred("world.weather_in", new Dictionary<string, System.Text.Json.JsonElement>
            {
                ["values"] = System.Text.Json.JsonSerializer.SerializeToElement(node.WeatherIn),
            }));
        }

        // A node with nothing usable compiles to always-true.
        if (leaves.Count == 0) return Predicate.True;
        // A single leaf is returned bare, not wrapped in a one-item all; for example, level with
        // min 5 compiles straight to level.gte with n 5.
        return leaves.Count == 1 ? leaves[0] : new Predicate { Op = "all", Items = leaves };
    }

    /// <summary>
    /// 编译任务前置条件 · 合并两条路径 · 解决 OpenCode 更新 2 审计 finding "Prerequisite vs
    /// PrerequisitePredicate 真相源不统一"。
    /// <para>规则(leader 定案):</para>
    /// <list type="bullet">
    ///   <item><description>两者都有 → 合并为 <c>all</c> 节点 {PrerequisitePredicate · Compile(Prerequisite)}</description></item>
    ///   <item><description>仅 PrerequisitePredicate → 直接返回原始节点</description></item>
    ///   <item><description>仅 Prerequisite → Compile(Prerequisite) 编译后返回</description></item>
    ///   <item><description>都空 → Predicate.True</description></item>
    /// </list>
    /// 调用点(误用防护):<c>QuestInstance.CheckPrerequisitesMet</c> /
    /// <c>QuestCatalogValidator.ValidateSinglePrerequisite</c> · 服务端与客户端共享 SharedLogic.
    /// </summary>
    public static Predicate CompilePrerequisite(QuestDefinition? def)
    {
        // A missing definition has no requirement and passes.
        if (def == null) return Predicate.True;
        if (def.PrerequisitePredicate != null && def.Prerequisite != null)
        {
            return new Predicate
            {
                Op = "all",
                Items = new List<Predicate> { def.PrerequisitePredicate, Compile(def.Prerequisite) },
            };
        }
        // The structured predicate is returned as the same instance the definition holds, not a
        // compiled copy.
        if (def.PrerequisitePredicate != null) return def.PrerequisitePredicate;
        if (def.Prerequisite != null) return Compile(def.Prerequisite);
        return Predicate.True;
    }

    /// <summary>
    /// 编译分支转换条件 · 合并 <c>Predicate</c> + <c>RequireFlags</c> + <c>ForbidFlags</c> 3 路径。
    /// 解决 OpenCode 更新 2 审计 finding "BranchTransition Predicate 真请求分支只支持 flag"。
    /// 合并规则:
    /// <list type="bullet">
    ///   <item>Predicate != null → 作为子 leaf</item>
    ///   <item>RequireFlags {k=v} → <c>flag.is(k, v)</c> Pred 节点(与新真图式一致)</item>
    ///   <item>ForbidFlags {k} → <c>flag.is(k, false)</c></item>
    ///   <item>多条件 → 用 <c>all</c> 包裹</item>
    ///   <item>0 / 1 条件 → 单 leaf 或 True</item>
    /// </list>
    /// </summary>
    public static Predicate CompileTransition(QuestBranchTransition? transition)
    {
        // A missing transition is unconditional.
        if (transition == null) return Predicate.True;

        var leaves = new List<Predicate>();

        // 1. 既有 Predicate 直接作子 leaf
        if (transition.Predicate != null)
            leaves.Add(transition.Predicate);

        // 2. RequireFlags · k=v → flag.is(k, v)
        if (transition.RequireFlags != null)
        {
            // Each required pair becomes its own flag.is leaf. For example, a true and b false
            // yield two leaves, which are ANDed with any existing Predicate.
            foreach (var (key, value) in transition.RequireFlags)
            {
                // Blank keys are skipped, so no flag.is leaf with an empty name is produced.
                if (string.IsNullOrWhiteSpace(key)) continue;
                leaves.Add(Pred("flag.is", new Dictionary<string, System.Text.Json.JsonElement>
                {
                    ["flag"] = System.Text.Json.JsonSerializer.SerializeToElement(key),
                    ["value"] = System.Text.Json.JsonSerializer.SerializeToElement(value),
                }));
            }
        }

        // 3. ForbidFlags · k → flag.is(k, false)
        if (transition.ForbidFlags != null)
        {
            // Forbidding k produces the same leaf as requiring k = false.
            foreach (var key in transition.ForbidFlags)
            {
                if (string.IsNullOrWhiteSpace(key)) continue;
                leaves.Add(Pred("flag.is", new Dictionary<string, System.Text.Json.JsonElement>
                {
                    ["flag"] = System.Text.Json.JsonSerializer.SerializeToElement(key),
                    ["value"] = System.Text.Json.JsonSerializer.SerializeToElement(false),
                }));
            }
        }

        // Same collapse as Compile: no leaves gives True, one leaf stands alone, and more are
        // wrapped in all.
        if (leaves.Count == 0) return Predicate.True;
        return leaves.Count == 1 ? leaves[0] : new Predicate { Op = "all", Items = leaves };
    }

    /// <summary>
    /// <para>判断 Predicate 是否使用环境 world.* pred · spec §6.7.3 同款语义:
    /// 条件依赖环境变量(时辰/日夜/天气)→ 必须请求带 environment 快照上下文 · 且不能被服务端缓存。</para>
    /// </summary>
    public static bool UsesWorldEnvironment(Predicate? predicate)
    {
        // A missing predicate has no environment dependency.
        if (predicate == null) return false;
        // A pred node is treated as a leaf. Only the three world predicate names count, and its
        // Items are not inspected.
        if (predicate.Op == "pred")
        {
            switch (predicate.Pred)
            {
                case "world.is_night":
                case "world.shichen_in":
                case "world.weather_in":
                    return true;
                default:
                    return false;
            }
        }
        // not, all and any all keep their children in Items, so one recursive scan covers every
        // combinator and returns on the first hit.
        if (predicate.Items != null)
        {
            foreach (var item in predicate.Items)
            {
                if (UsesWorldEnvironment(item)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// <para>解析 <c>world.shichen_in</c> Pred 参数 · 返回 0-11 时辰索引集合。</para>
    /// <para>参数接受 values 数组 · 每项可为:
    /// <list type="bullet">
    /// <item><description>int(0-11)</description></item>
    /// <item><description>string 分析值 "子"/"丑"/.../"亥" 或 "子时"...</description></item>
    /// </list>
    /// 解析失败 → 返回 false + reason。</para>
    /// </summary>
    public static bool TryParseShichenValues(
        IReadOnlyDictionary<string, System.Text.Json.JsonElement>? args,
        out System.Collections.Generic.HashSet<int> allowed,
        out string reason)
    {
        // Both outputs are set before any check, so callers always get a non-null set and reason,
        // even on failure.
        allowed = new System.Collections.Generic.HashSet<int>();
        reason = "";

        // A missing, non-array or empty values argument fails with a reason instead of producing
        // an empty set.
        if (args == null || !args.TryGetValue("values", out var vElem)
            || vElem.ValueKind != System.Text.Json.JsonValueKind.Array || vElem.GetArrayLength() == 0)
        {
            reason = "world.shichen_in 须声明非空 values 数组";
            return false;
        }

        // Parsing stops at the first invalid element. On failure, allowed may already hold the
        // indices parsed before it.
        foreach (var el in vElem.EnumerateArray())
        {
            if (!TryParseSingleShichen(el, out var idx))
            {
                reason = $"world.shichen_in 含非法时辰参数: {el}";
                return false;
            }
            // Duplicates such as 0 and 子 collapse to a single index in the set.
            allowed.Add(idx);
        }
        return true;
    }

    /// <summary>
    /// <para>解析 <c>world.weather_in</c> Pred 参数 · 返回 0-3 天气码集合。</para>
    /// <para>参数接受 values 数组 · 每项可为:
    /// <list type="bullet">
    /// <item><description>int(0-3)</description></item>
    /// <item><description>string "晴"/"风"/"雨"/"雪" · 英文 Sunny/Windy/Rainy/Snowy</description></item>
    /// </list>
    /// 解析失败 → 返回 false + reason。</para>
    /// </summary>
    public static bool TryParseWeatherValues(
        IReadOnlyDictionary<string, System.Text.Json.JsonElement>? args,
        out System.Collections.Generic.HashSet<int> allowed,
        out string reason)
    {
        // Same contract as the shichen parser, over weather codes.
        allowed = new System.Collections.Generic.HashSet<int>();
        reason = "";

        // The values argument must be a non-empty array, exactly as for shichen.
        if (args == null || !args.TryGetValue("values", out var vElem)
            || vElem.ValueKind != System.Text.Json.JsonValueKind.Array || vElem.GetArrayLength() == 0)
        {
            reason = "world.weather_in 须声明非空 values 数组";
            return false;
        }

        // Fails on the first element that is not a recognised code or name.
        foreach (var el in vElem.EnumerateArray())
        {
            if (!TryParseSingleWeather(el, out var code))
            {
                reason = $"world.weather_in 含非法天气参数: {el}";
                return false;
            }
            allowed.Add(code);
        }
        return true;
    }

    // 时辰名称表 · 索引 0-11
    private static readonly string[] ShichenNames = { "子", "丑", "寅", "卯", "辰", "巳", "午", "未", "申", "酉", "戌", "亥" };

    // 天气名称表 · 索引 0-3
    private static readonly string[] WeatherNames = { "晴", "风", "雨", "雪" };

    /// <summary>
    /// Accepts a JSON integer, a numeric string, or a table name with or without a trailing 时, and
    /// returns its table index. Anything else fails and leaves idx at -1.
    /// </summary>
    private static bool TryParseSingleShichen(System.Text.Json.JsonElement el, out int idx)
    {
        idx = -1;
        // Non-integral numbers such as 1.5 fail TryGetInt32 and fall through to the final false.
        if (el.ValueKind == System.Text.Json.JsonValueKind.Number && el.TryGetInt32(out var n))
        {
            if (n < 0 || n > 11) return false;
            idx = n;
            return true;
        }
        if (el.ValueKind == System.Text.Json.JsonValueKind.String)
        {
            var s = el.GetString();
            if (string.IsNullOrWhiteSpace(s)) return false;
            var t = s!.Trim();
            // Numeric strings get the same range check, so "3" and 3 both give index 3.
            if (int.TryParse(t, out var n2))
            {
                if (n2 < 0 || n2 > 11) return false;
                idx = n2;
                return true;
            }
            // One trailing 时 is stripped before the ordinal lookup, so 午时 and 午 both give index 6.
            var name = t.EndsWith("时", StringComparison.Ordinal) ? t[..^1] : t;
            for (var i = 0; i < ShichenNames.Length; i++)
            {
                if (string.Equals(name, ShichenNames[i], StringComparison.Ordinal))
                {
                    idx = i;
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Accepts the same forms as the shichen parser, over codes 0 to 3, plus English aliases.
    /// </summary>
    private static bool TryParseSingleWeather(System.Text.Json.JsonElement el, out int code)
    {
        code = -1;
        if (el.ValueKind == System.Text.Json.JsonValueKind.Number && el.TryGetInt32(out var n))
        {
            if (n < 0 || n > 3) return false;
            code = n;
            return true;
        }
        if (el.ValueKind == System.Text.Json.JsonValueKind.String)
        {
            var s = el.GetString();
            if (string.IsNullOrWhiteSpace(s)) return false;
            var t = s!.Trim();
            if (int.TryParse(t, out var n2))
            {
                if (n2 < 0 || n2 > 3) return false;
                code = n2;
                return true;
            }
            // Chinese names are matched ordinally against the table, with 晴 giving 0 and 雪 giving
            // 3.
            for (var i = 0; i < WeatherNames.Length; i++)
            {
                if (string.Equals(t, WeatherNames[i], StringComparison.Ordinal))
                {
                    code = i;
                    return true;
                }
            }
            // 英文兼容
            var lower = t.ToLowerInvariant();
            // English aliases are compared after invariant lowercasing, so Rain and RAINY both
            // give code 2.
            if (lower == "sunny" || lower == "clear") { code = 0; return true; }
            if (lower == "windy" || lower == "wind") { code = 1; return true; }
            if (lower == "rainy" || lower == "rain") { code = 2; return true; }
            if (lower == "snowy" || lower == "snow") { code = 3; return true; }
            return false;
        }
        return false;
    }

    // ---------------------------------------------------------------
    // 内部 helper
    // ---------------------------------------------------------------

    private static void AddGteRange(
        List<Predicate> leaves, string gtePred,
        string? nameKey, string? nameVal,
        int? min, int? max, int? eq)
    {
        // Builds one gte argument set, adding the optional name key before the threshold n.
        Dictionary<string, System.Text.Json.JsonElement> BuildArgs(long threshold)
        {
            var d = new Dictionary<string, System.Text.Json.JsonElement>();
            if (nameKey != null) d[nameKey] = System.Text.Json.JsonSerializer.SerializeToElement(nameVal ?? string.Empty);
            d["n"] = System.Text.Json.JsonSerializer.SerializeToElement(threshold);
            return d;
        }

        // eq takes precedence: when it is set, min and max are ignored.
        if (eq.HasValue)
        {
            // value == eq  ≡  (value >= eq) AND NOT (value >= eq + 1)
            leaves.Add(Pred(gtePred, BuildArgs(eq.Value)));
            // The threshold is widened to long before adding 1, so eq = int.MaxValue cannot
            // overflow. For example, eq 5 gives gte 5 AND NOT gte 6.
            leaves.Add(Not(Pred(gtePred, BuildArgs((long)eq.Value + 1))));
        }
        else
        {
            if (min.HasValue) leaves.Add(Pred(gtePred, BuildArgs(min.Value)));
            // max is inclusive: max 10 becomes NOT gte 11, so a value of 10 passes and 11 fails.
            if (max.HasValue) leaves.Add(Not(Pred(gtePred, BuildArgs((long)max.Value + 1))));
        }
    }

    /// <summary>
    /// Counters compile to var.* predicates keyed by var, and eq again overrides min and max.
    /// </summary>
    private static void AddCounterRange(
        List<Predicate> leaves, string varKey,
        int? min, int? max, int? eq)
    {
        Dictionary<string, System.Text.Json.JsonElement> BuildArgs(long threshold) => new()
        {
            ["var"] = System.Text.Json.JsonSerializer.SerializeToElement(varKey),
            ["n"] = System.Text.Json.JsonSerializer.SerializeToElement(threshold),
        };

        if (eq.HasValue)
        {
            leaves.Add(Pred("var.eq", BuildArgs(eq.Value)));
        }
        else
        {
            if (min.HasValue) leaves.Add(Pred("var.gte", BuildArgs(min.Value)));
            // The inclusive max becomes a strict var.lt bound at max + 1, computed in long; for
            // example, max 3 gives var.lt 4.
            if (max.HasValue) leaves.Add(Pred("var.lt", BuildArgs((long)max.Value + 1)));
        }
    }

    /// <summary>
    /// Shared factory for leaf predicates. args may be null, as it is for world.is_night.
    /// </summary>
    private static Predicate Pred(string name, Dictionary<string, System.Text.Json.JsonElement>? args)
        => new() { Op = "pred", Pred = name, Args = args };

    /// <summary>
    /// Every not built here holds exactly one child in Items, the same list UsesWorldEnvironment
    /// recurses through.
    /// </summary>
    private static Predicate Not(Predicate inner)
        => new() { Op = "not", Items = new List<Predicate> { inner } };
}
