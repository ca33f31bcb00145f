/*
 * Checks and evaluates typed values in a content flow: declared locals, inputs and outputs,
 * ValueExpr JSON trees, and predicate conditions on entries and nodes. ValidateFlow checks
 * declarations first and stops if the issue list is non-empty. Otherwise it walks entries, outputs
 * and nodes, sending conditions through ValidateCondition to the predicate checkers and value
 * slots through ValidateExpression, which runs CheckExpressionShape and then matches type, unit
 * and precision against an expected FlowLocal. At run time Evaluate resolves an expression against
 * local and input dictionaries and a fact provider, TryCompare compares two evaluated Int64
 * operands, and Apply folds set/add/sub into a current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public static class FlowValues
{
    /// <summary>
    /// Uses the declared Init when present; otherwise a string gets "" and every other type,
    /// decimal included, gets the integer 0.
    /// </summary>
    public static JsonElement Zero(FlowLocal declaration) => declaration.Init
        ?? (declaration.Type == "string" ? JsonSerializer.SerializeToElement("") : JsonSerializer.SerializeToElement(0L));

    /// <summary>
    /// Returns null when the value fits the declaration, else a message. Any type other than string
    /// or int is treated as decimal and needs a non-null Precision; ValidateFlow only calls this
    /// after that precision check has passed.
    /// </summary>
    public static string? CheckValue(FlowLocal declaration, JsonElement value)
    {
        if (declaration.Type == "string") return value.ValueKind == JsonValueKind.String ? null : "须为文字";
        if (value.ValueKind != JsonValueKind.Number) return "须为数值";
        // Fails for fractional numbers such as 1.5 and for integers outside Int64 range.
        if (declaration.Type == "int") return value.TryGetInt64(out _) ? null : "须为有界64位整数";
        if (!value.TryGetDecimal(out var n)) return "超出decimal范围";
        // With Precision 2, 1.20 rounds to itself and passes, while 1.234 rounds to 1.23 and is
        // rejected.
        return decimal.Round(n, declaration.Precision!.Value) == n ? null : "数值超过声明的小数精度";
    }

    /// <summary>
    /// Structural check only, returning the first problem found or null. A bare number is accepted
    /// only as an Int64 legacy literal; every other form must be an object with exactly the four
    /// ValueExpr fields.
    /// </summary>
    public static string? CheckExpressionShape(JsonElement value)
    {
        if (value.ValueKind == JsonValueKind.Number) return value.TryGetInt64(out _) ? null : "旧字面值须为64位整数，decimal须用ValueExpr声明";
        if (value.ValueKind != JsonValueKind.Object) return "须为ValueExpr或旧整数字面量";
        // The unknown-field loop plus the required-field loop below leave exactly kind, type, unit
        // and value.
        foreach (var field in value.EnumerateObject())
            if (field.Name is not ("kind" or "type" or "unit" or "value")) return "ValueExpr含未登记字段: " + field.Name;
        foreach (var required in new[] { "kind", "type", "unit", "value" })
            if (!value.TryGetProperty(required, out _)) return "ValueExpr缺 " + required;
        if (value.GetProperty("kind").ValueKind != JsonValueKind.String
            || !ValueExpr.Kinds.Contains(value.GetProperty("kind").GetString()!)) return "未登记ValueExpr分支";
        if (value.GetProperty("type").ValueKind != JsonValueKind.String
            || value.GetProperty("type").GetString() is not ("int" or "decimal" or "string")) return "ValueExpr type须为int/decimal/string";
        var unit = value.GetProperty("unit");
        if (unit.ValueKind is not (JsonValueKind.String or JsonValueKind.Null)) return "unit须为字符串或无量纲null";
        bool text = value.GetProperty("type").GetString() == "string";
        // 前置条件: 文字不能声明数值单位
        if (text && unit.ValueKind == JsonValueKind.String) return "文字值不能声明数值单位";

        var kind = value.GetProperty("kind").GetString()!;
        var child = value.GetProperty("value");
        // Reference and fact kinds need a non-blank string key; whether the key is declared is
        // checked later in ValidateExpression.
        if (kind is "local_ref" or "input_ref" or "domain_fact"
            && (child.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(child.GetString()))) return "引用须为稳定键";
        // Only the JSON kind is matched here (string for text, number otherwise); range and
        // precision are left to CheckValue.
        if (kind == "literal" && !(child.ValueKind == (text ? JsonValueKind.String : JsonValueKind.Number))) return "Literal须符合声明的值类型";
        if (kind == "registered_formula")
        {
            // The id must be a string registered in ContentFormulaCatalog.Definitions, and args
            // must be an object; ValidateExpression later indexes the catalog directly because of
            // this check.
            if (!(child.ValueKind == JsonValueKind.Object && child.TryGetProperty("id", out var formulaId)
                && formulaId.ValueKind == JsonValueKind.String
                && ContentFormulaCatalog.Definitions.ContainsKey(formulaId.GetString()!) && child.TryGetProperty("args", out var args)
                && args.ValueKind == JsonValueKind.Object)) return "须引用已登记公式及具名参数";
            if (child.EnumerateObject().Any(field => field.Name is not ("id" or "args"))) return "公式引用含未登记字段";
            // Sorting the names makes the check order-independent, so args must hold exactly left
            // and right.
            if (!args.EnumerateObject().Select(field => field.Name).OrderBy(key => key).SequenceEqual(new[] { "left", "right" })) return "登记公式须有left/right参数";
            // Each argument is checked recursively, and the first nested error is returned.
            foreach (var parameter in args.EnumerateObject()) { var error = CheckExpressionShape(parameter.Value); if (error != null) return error; }
            // The int_mod divisor must be an int literal greater than zero. A reference is
            // rejected even if its runtime value would be positive. right's properties can be read
            // directly because the recursion above already validated its shape.
            if (formulaId.GetString() == "content.int_mod"
                && !(args.GetProperty("right") is { ValueKind: JsonValueKind.Object } right && right.GetProperty("kind").GetString() == "literal"
                && right.GetProperty("type").GetString() == "int" && right.GetProperty("value").TryGetInt64(out var modulus) && modulus > 0))
                return "content.int_mod除数须为正Int64整数字面值";
        }
        return null;
    }

    /// <summary>
    /// Appends issues to the caller's list instead of throwing.
    /// </summary>
    public static void ValidateFlow(FlowDefinition flow, List<ValidationIssue> issues)
    {
        void Add(string path, string message) => issues.Add(new ValidationIssue { Path = path, Message = message });
        // A fresh HashSet per area makes keys unique only within locals, inputs or outputs, so the
        // same key may appear in two areas.
        foreach (var (area, declarations) in new[] { ("locals", flow.Locals.AsEnumerable()), ("inputs", flow.Inputs), ("outputs", flow.Outputs) })
        {
            var seenKeys = new HashSet<string>(StringComparer.Ordinal);
            foreach (var declaration in declarations)
            {
                var path = "/" + area + "/" + declaration.Key;
                if (string.IsNullOrWhiteSpace(declaration.Key) || !seenKeys.Add(declaration.Key)) Add(path, "声明键为空或重复");
                // The else-if chain reports at most one type problem per declaration. Init is
                // checked only when the type fields passed, which is what makes CheckValue's
                // Precision read safe.
                if (declaration.Type is not ("int" or "decimal" or "string") || declaration.Extra is { Count: > 0 }) Add(path, "未登记的值类型或声明字段");
                else if (declaration.Type == "string" && (declaration.Precision != null || declaration.Unit != null)) Add(path, "文字不能声明数值精度或单位");
                else if (declaration.Type == "decimal" && declaration.Precision is not (>= 0 and <= 28)) Add(path, "decimal须声明0至28位精度");
                else if (declaration.Type == "int" && declaration.Precision != null) Add(path, "整数不能声明小数精度");
                else if (declaration.Init is { } init && CheckValue(declaration, init) is { } valueError) Add(path, valueError);
            }
        }
        if (flow.Actors.Any(string.IsNullOrWhiteSpace) || flow.Actors.Distinct(StringComparer.Ordinal).Count() != flow.Actors.Count) Add("/actors", "演员键为空或重复");
        // Counts the whole list, including any issues the caller passed in. Later lookups pick the
        // first declaration with a matching key, so expression checks would be unreliable on
        // duplicate or malformed declarations.
        if (issues.Count > 0) return;
        foreach (var entry in flow.Entries) ValidateCondition(entry.Filter, "/entries/" + entry.Id + "/filter", flow, issues);
        // Each output's value is checked against its own declaration as the target.
        foreach (var output in flow.Outputs) ValidateExpression(JsonSerializer.SerializeToElement(output.Value), flow, output, "/outputs/" + output.Key, issues);
        foreach (var node in flow.Nodes)
        {
            // Only condition and control nodes carry a predicate, under predicate or loopCondition
            // respectively; Params must be present for them.
            var conditionKey = node.CapabilityRef.Id switch { "condition" => "predicate", "control" => "loopCondition", _ => null };
            if (conditionKey != null && node.Params!.Value.TryGetProperty(conditionKey, out var conditionValue))
            {
                var conditionPath = "/nodes/" + node.Id + "/params/" + conditionKey;
                try
                {
                    // A predicate that does not deserialize raises JsonException and is reported
                    // as one issue at the condition path.
                    ValidateCondition(JsonSerializer.Deserialize<Predicate>(conditionValue.GetRawText()), conditionPath, flow, issues);
                }
                catch (JsonException)
                {
                    Add(conditionPath, "条件须为合法谓词树");
                }
            }
            if (node.CapabilityRef.Id == "motion" && node.Params is { } motionParams) ValidateMotionActorReferences(motionParams, "/nodes/" + node.Id, flow, issues);
            if (node.CapabilityRef.Id == "state" && node.Params is { } statement)
            {
                // Account and instance scopes write outside the flow's locals, so a target is
                // built on the spot: string when kind is text, otherwise int, with no unit or
                // precision. Any other scope must name a declared local.
                var scope = statement.TryGetProperty("scope", out var scopeElement) && scopeElement.GetString() is "account" or "instance";
                var key = statement.GetProperty("localKey").GetString();
                FlowLocal? target = scope
                    ? new FlowLocal { Key = key!, Type = statement.TryGetProperty("kind", out var kind) && kind.GetString() == "text" ? "string" : "int" }
                    : flow.Locals.FirstOrDefault(local => local.Key == key);
                // continue moves to the next node; the remaining checks apply to other
                // capabilities anyway.
                if (target == null) { Add("/nodes/" + node.Id, "state只能写声明局部变量: " + key); continue; }
                // Text targets must supply a value and cannot use sub, since Apply treats any
                // non-set op on strings as concatenation.
                if (target.Type == "string")
                {
                    if (!statement.TryGetProperty("value", out _)) Add("/nodes/" + node.Id, "文字赋值须声明value");
                    if (statement.TryGetProperty("op", out var operation) && operation.GetString() == "sub") Add("/nodes/" + node.Id, "文字只支持set/add");
                }
                if (statement.TryGetProperty("value", out var value)) ValidateExpression(value, flow, target, "/nodes/" + node.Id + "/params/value", issues);
            }
            if (node.CapabilityRef.Id == "encounter" && node.Params is { } preparation)
            {
                if (!flow.Locals.Any(local => local.Key == preparation.GetProperty("result_key").GetString() && local.Type == "string"))
                    Add("/nodes/" + node.Id, "encounter结果须绑定已声明字符串局部变量");
                // These two optional params must be plain unitless ints, so a bare Int64 literal
                // is enough.
                foreach (var key in new[] { "chosen_tier", "progress_layer" })
                    if (preparation.TryGetProperty(key, out var expression)) ValidateExpression(expression, flow, new FlowLocal { Type = "int" }, "/nodes/" + node.Id + "/params/" + key, issues);
            }
            if (node.CapabilityRef.Id == "instance" && node.Params is { } instanceParams)
            {
                // result_key is optional, but when present it must name a declared string local.
                if (instanceParams.TryGetProperty("result_key", out var result) && !flow.Locals.Any(local => local.Key == result.GetString() && local.Type == "string")) Add("/nodes/" + node.Id + "/params/result_key", "场次结果须绑定已声明字符串局部变量");
                if (instanceParams.TryGetProperty("instance_id", out var instanceId)) ValidateExpression(instanceId, flow, new FlowLocal { Type = "string" }, "/nodes/" + node.Id + "/params/instance_id", issues);
            }
            if (node.CapabilityRef.Id == "battle" && node.Params is { } battle)
            {
                var hasEncounter = battle.TryGetProperty("encounter_ref", out _);
                var hasResult = battle.TryGetProperty("encounter_result", out var encounterResult);
                // Both present or both absent are rejected, so exactly one must be given.
                if (hasEncounter == hasResult) Add("/nodes/" + node.Id, "battle须在encounter_ref/encounter_result中选择一种");
                if (hasResult) ValidateExpression(encounterResult, flow, new FlowLocal { Type = "string" }, "/nodes/" + node.Id + "/params/encounter_result", issues);
            }
            // A choice without result_key adds no issue; one with it must name a declared int
            // local.
            if (node.CapabilityRef.Id == "choice" && node.Params is { } selection
                && selection.TryGetProperty("result_key", out var resultKey) && !flow.Locals.Any(local => local.Key == resultKey.GetString() && local.Type == "int"))
                Add("/nodes/" + node.Id, "choice结果须绑定已声明整数局部变量");
        }
    }

    /// <summary>
    /// Called for every predicate; a Pred that matches none of these branches adds nothing.
    /// </summary>
    internal static void ValidateActorAndTeamCondition(Predicate predicate, FlowDefinition flow, string path, List<ValidationIssue> issues)
    {
        if (predicate.Pred == "battle.enemy_id_hp_percent_le")
        {
            // Needs exactly two args: a positive Int32 source_enemy_id and an integer percent from
            // 0 to 100. For example, 101 or 50.5 fail.
            if (!(predicate.Args is { Count: 2 } hpArgs && hpArgs.TryGetValue("source_enemy_id", out var enemyId)
                && enemyId.ValueKind == JsonValueKind.Number && enemyId.TryGetInt32(out var sourceEnemyId)
                && sourceEnemyId > 0 && hpArgs.TryGetValue("percent", out var percent)
                && percent.ValueKind == JsonValueKind.Number && percent.TryGetInt32(out var hpPercent)
                && hpPercent is >= 0 and <= 100))
                issues.Add(new() { Path = path, Message = "源敌人血线须声明正Int32 source_enemy_id及0到100的percent" });
        }
        else if (predicate.Pred == "actor.school_is")
        {
            // The character arg is checked as an int expression with unit character_id. A bare
            // number is therefore rejected, because ValidateExpression allows bare numbers only
            // for unitless targets.
            if (!(predicate.Args is { Count: 2 } args && args.TryGetValue("character", out var actor)
                && args.TryGetValue("school", out var school) && school.ValueKind == JsonValueKind.String
                && !string.IsNullOrWhiteSpace(school.GetString())))
                issues.Add(new() { Path = path, Message = "actor.school_is须声明character身份及非空school" });
            else ValidateExpression(actor, flow, new() { Type = "int", Unit = "character_id" }, path + "/args/character", issues);
        }
        else if (predicate.Pred == "team.any_popularity_lt" && !(predicate.Args is { Count: 1 } popularityArgs
            && popularityArgs.TryGetValue("n", out var popularity) && popularity.ValueKind == JsonValueKind.Number
            && popularity.TryGetInt32(out _)))
            issues.Add(new() { Path = path, Message = "team.any_popularity_lt须声明Int32整数n" });
        else if (predicate.Pred == "team.schools_distinct" && predicate.Args is { Count: > 0 })
            issues.Add(new() { Path = path, Message = "team.schools_distinct无需参数" });
    }

    /// <summary>
    /// Args may only use pet, model and element; pet is required, and at least one of model or
    /// element must be given.
    /// </summary>
    internal static void ValidatePetMatch(Predicate predicate, FlowDefinition flow, string path, List<ValidationIssue> issues)
    {
        var args = predicate.Args;
        if (args is null || args.Any(field => field.Key is not ("pet" or "model" or "element")) || !args.TryGetValue("pet", out var pet)
            || (!args.ContainsKey("model") && !args.ContainsKey("element")))
            issues.Add(new() { Path = path, Message = "pet.matches须声明pet身份以及物种或五行" });
        else
        {
            if (args.TryGetValue("model", out var model) && (model.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(model.GetString())))
                issues.Add(new() { Path = path, Message = "宠物物种须为非空模型键" });
            if (args.TryGetValue("element", out var element) && (element.ValueKind != JsonValueKind.String || element.GetString() is not ("金" or "木" or "水" or "火" or "土")))
                issues.Add(new() { Path = path, Message = "宠物五行须为金木水火土" });
            // pet must be an int ValueExpr with unit pet_id.
            ValidateExpression(pet, flow, new() { Type = "int", Unit = "pet_id" }, path + "/args/pet", issues);
        }
    }

    /// <summary>
    /// Accepts only a leaf pred node with no Items or Extra and exactly three args, op, left and
    /// right, with op being one of six integer comparisons.
    /// </summary>
    internal static void ValidateComparison(Predicate predicate, FlowDefinition flow, string path, List<ValidationIssue> issues)
    {
        if (predicate.Op != "pred" || predicate.Items != null || predicate.Extra is { Count: > 0 }
            || predicate.Args is not { Count: 3 } args || !args.TryGetValue("op", out var operation) || operation.ValueKind != JsonValueKind.String
            || operation.GetString() is not ("eq" or "ne" or "lt" or "lte" or "gt" or "gte")
            || !args.TryGetValue("left", out var left) || !args.TryGetValue("right", out var right))
        {
            issues.Add(new() { Path = path, Message = "value.compare须声明整数比较运算及left/right" });
            return;
        }
        // The unit comes from left when left is a ValueExpr with a string unit, and right must
        // then share it. For example, a left unit of gold forces right to declare gold. A bare
        // numeric left yields null, so both sides must be unitless.
        var unit = left.ValueKind == JsonValueKind.Object && left.TryGetProperty("unit", out var unitElement) && unitElement.ValueKind == JsonValueKind.String ? unitElement.GetString() : null;
        // Type is int here, so both operands must be int-typed, matching TryCompare, which reads
        // both sides with GetInt64.
        var expected = new FlowLocal { Type = "int", Unit = unit };
        ValidateExpression(left, flow, expected, path + "/args/left", issues); ValidateExpression(right, flow, expected, path + "/args/right", issues);
    }

    /// <summary>
    /// Shape errors are reported first. A bare number then suits only an int target with no unit; a
    /// ValueExpr must match the target's type and unit exactly before its kind is checked.
    /// </summary>
    public static void ValidateExpression(JsonElement value, FlowDefinition flow, FlowLocal expected, string path, List<ValidationIssue> issues)
    {
        void Add(string message) => issues.Add(new() { Path = path, Message = message });
        var shapeError = CheckExpressionShape(value);
        if (shapeError != null) Add(shapeError);
        else if (value.ValueKind == JsonValueKind.Number) { if (expected.Type != "int" || expected.Unit != null) Add("有类型或单位的目标须使用ValueExpr"); }
        else
        {
            // Deserializing is safe here because the shape check has passed.
            var expression = JsonSerializer.Deserialize<ValueExpr>(value.GetRawText())!;
            if (expression.Type != expected.Type || expression.Unit != expected.Unit) Add("ValueExpr类型或单位与目标声明不一致");
            else if (expression.Kind == "literal") { if (CheckValue(expected, expression.Value.Value) is { } error) Add(error); }
            else if (expression.Kind is "local_ref" or "input_ref")
            {
                // flow is accessed with ?., so a null flow makes every reference unresolved. A
                // match requires equal type, unit and precision. domain_fact has no further check
                // at validation time once type and unit agree.
                var reference = (expression.Kind == "local_ref" ? flow?.Locals : flow?.Inputs)?.FirstOrDefault(local => local.Key == expression.Value.Value.GetString());
                if (reference == null || reference.Type != expected.Type || reference.Unit != expected.Unit || reference.Precision != expected.Precision) Add("引用声明不存在或类型/单位/精度不一致");
            }
            else if (expression.Kind == "registered_formula")
            {
                var formula = expression.Value.Value;
                // The indexer cannot miss, because CheckExpressionShape already confirmed the id
                // is registered.
                var definition = ContentFormulaCatalog.Definitions[formula.GetProperty("id").GetString()!];
                // The formula's return type and precision must equal the target's. Each argument
                // is checked against the formula's type and precision, carrying the target's unit,
                // so left, right and the result share one unit.
                if (expected.Type != definition.Type || expected.Precision != definition.Precision) Add("登记公式返回声明与目标不一致");
                foreach (var parameter in formula.GetProperty("args").EnumerateObject())
                    ValidateExpression(parameter.Value, flow, new() { Type = definition.Type, Precision = definition.Precision, Unit = expected.Unit }, path + "/args/" + parameter.Name, issues);
            }
        }
    }

    /// <summary>
    /// Evaluates left and then right; a failure returns false with that side's reason. Both sides
    /// are read with GetInt64, so validation must have restricted them to ints. For example, left
    /// 3, right 5 and op lte give compared -1 and value true.
    /// </summary>
    internal static bool TryCompare(IReadOnlyDictionary<string, JsonElement> args, IReadOnlyDictionary<string, JsonElement> locals,
        IReadOnlyDictionary<string, JsonElement> inputs, IFactProvider facts, out bool value, out string reason)
    {
        value = false;
        if (!Evaluate(args["left"], locals, inputs, facts, out var left, out reason)
            || !Evaluate(args["right"], locals, inputs, facts, out var right, out reason)) return false;
        var compared = left.GetInt64().CompareTo(right.GetInt64());
        value = args["op"].GetString() switch
        {
            "eq" => compared == 0, "ne" => compared != 0, "lt" => compared < 0,
            "lte" => compared <= 0, "gt" => compared > 0, "gte" => compared >= 0,
            _ => throw new InvalidOperationException("未编译整数比较"),
        };
        return true;
    }

    /// <summary>
    /// Convenience overload that reads locals and inputs from the run snapshot.
    /// </summary>
    public static bool Evaluate(JsonElement source, RunSnapshot snapshot, IFactProvider facts, out JsonElement value, out string reason)
        => Evaluate(source, snapshot.Locals, snapshot.Inputs, facts, out value, out reason);

    /// <summary>
    /// A bare number is returned unchanged. The ref cases use dictionary indexers, which throw
    /// KeyNotFoundException for a key that is absent at run time.
    /// </summary>
    internal static bool Evaluate(JsonElement source, IReadOnlyDictionary<string, JsonElement> locals,
        IReadOnlyDictionary<string, JsonElement> inputs, IFactProvider facts, out JsonElement value, out string reason)
    {
        if (source.ValueKind == JsonValueKind.Number) { value = source; reason = ""; return true; }
        var expression = JsonSerializer.Deserialize<ValueExpr>(source.GetRawText())!; var child = expression.Value.Value;
        value = default; reason = "";
        switch (expression.Kind)
        {
            case "literal": value = child; return true;
            case "local_ref": value = locals[child.GetString()!]; return true;
            case "input_ref": value = inputs[child.GetString()!]; return true;
            // Text facts need an IContentValueFactProvider and must come back as JSON strings.
            // Numeric facts need an INumericFactProvider, and the number is serialized to a
            // JsonElement.
            case "domain_fact":
                if (expression.Type == "string")
                {
                    if (facts is not IContentValueFactProvider textFacts) { reason = "宿主未提供文字事实"; return false; }
                    if (!textFacts.TryGetValue(child.GetString()!, out value, out reason)) return false;
                    if (value.ValueKind != JsonValueKind.String) { reason = "所需文字事实实际不是文字: " + child.GetString(); return false; }
                    return true;
                }
                if (facts is not INumericFactProvider numericFacts) { reason = "宿主未提供数值事实"; return false; }
                if (!numericFacts.TryGetNumber(child.GetString()!, out var number, out reason)) return false;
                value = JsonSerializer.SerializeToElement(number); return true;
            // Arguments are evaluated in JSON order before the provider check. An argument failure
            // therefore reports its own reason even when no formula provider exists.
            case "registered_formula":
                var args = new Dictionary<string, JsonElement>();
                foreach (var parameter in child.GetProperty("args").EnumerateObject())
                {
                    if (!Evaluate(parameter.Value, locals, inputs, facts, out var parameterValue, out reason)) return false;
                    args.Add(parameter.Name, parameterValue);
                }
                if (facts is not IRegisteredContentFormulaProvider formulas) { reason = "宿主未提供登记公式"; return false; }
                return formulas.TryEvaluateFormula(child.GetProperty("id").GetString()!, args, out value, out reason);
        }
        // Any Kind outside these four cases throws.
        throw new InvalidOperationException("未编译ValueExpr");
    }

    /// <summary>
    /// set returns the new value as is. For strings, every other op concatenates. For int, add or
    /// else subtract runs in a checked context, so long.MaxValue + 1 throws OverflowException. Any
    /// other type is treated as decimal, whose arithmetic also throws on overflow.
    /// </summary>
    public static JsonElement Apply(string operation, JsonElement current, JsonElement value, string type)
    {
        if (operation == "set") return value;
        if (type == "string") return JsonSerializer.SerializeToElement(current.GetString() + value.GetString());
        if (type == "int") return JsonSerializer.SerializeToElement(operation == "add" ? checked(current.GetInt64() + value.GetInt64()) : checked(current.GetInt64() - value.GetInt64()));
        return JsonSerializer.SerializeToElement(operation == "add" ? current.GetDecimal() + value.GetDecimal() : current.GetDecimal() - value.GetDecimal());
    }

    /// <summary>
    /// A null predicate is skipped. value.compare and pet.matches get their own checkers, every
    /// predicate also passes through the actor/team checker, and Items are recursed into with their
    /// index appended to the path.
    /// </summary>
    private static void ValidateCondition(Predicate? predicate, string path, FlowDefinition flow, List<ValidationIssue> issues)
    {
        if (predicate == null) return;
        if (predicate.Pred == "value.compare") ValidateComparison(predicate, flow, path, issues);
        if (predicate.Pred == "pet.matches") ValidatePetMatch(predicate, flow, path, issues);
        ValidateActorAndTeamCondition(predicate, flow, path, issues);
        if (predicate.Items != null) for (int i = 0; i < predicate.Items.Count; i++) ValidateCondition(predicate.Items[i], path + "/items/" + i, flow, issues);
    }

    /// <summary>
    /// Walks the whole params tree. Any object whose kind is actor must name a declared actor in
    /// actor_ref. Array items keep their parent's path, without an index.
    /// </summary>
    private static void ValidateMotionActorReferences(JsonElement value, string path, FlowDefinition flow, List<ValidationIssue> issues)
    {
        if (value.ValueKind == JsonValueKind.Object)
        {
            if (value.TryGetProperty("kind", out var kind) && kind.ValueKind == JsonValueKind.String && kind.GetString() == "actor" && !flow.Actors.Contains(value.GetProperty("actor_ref").GetString()))
                issues.Add(new() { Path = path, Message = "未声明演员引用" });
            foreach (var field in value.EnumerateObject()) ValidateMotionActorReferences(field.Value, path + "/" + field.Name, flow, issues);
        }
        else if (value.ValueKind == JsonValueKind.Array)
            foreach (var item in value.EnumerateArray()) ValidateMotionActorReferences(item, path, flow, issues);
    }
}
