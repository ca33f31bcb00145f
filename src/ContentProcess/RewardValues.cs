/*
 * Validates and evaluates value expressions on reward grants. Validate walks the payload's grants
 * array and reports issues only for grants that carry value_expr or item_id_expr.
 * ValidateReferences runs Validate for each reward node whose reward_ref resolves in the content
 * store and prefixes the issue paths with the node. Bind checks again against the active flow
 * plan, then evaluates each grant's expressions into literal Value and ItemRef, throwing on any
 * issue or evaluation failure.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>结算段值绑界但无已有种子之载体缺取——绑比较指显式载荷含为引用器之玩家插槽参照同设限，仅写此界拨之，免空导游览闻见。</summary>
public static class RewardValues
{
    /// <summary>Valid输出仅见显式载荷（为引用器串档代理等值溜达），译界有值域参照完整列宽。</summary>
    public static List<ValidationIssue> Validate(ContentDocument document, FlowDefinition? flow = null)
    {
        var issues = new List<ValidationIssue>();
        // A missing or non-object payload yields no issues. The grants key is matched
        // case-insensitively; if it is absent, FirstOrDefault returns a default property whose
        // value kind is Undefined, so the array check below returns early.
        if (document.Payload is not { ValueKind: JsonValueKind.Object } payload) return issues;
        var grants = payload.EnumerateObject().FirstOrDefault(static field =>
            field.Name.Equals("grants", StringComparison.OrdinalIgnoreCase)).Value;
        if (grants.ValueKind != JsonValueKind.Array) return issues;
        var position = 0;
        foreach (var grant in grants.EnumerateArray())
        {
            // The index advances for every element, including skipped non-objects, so each path
            // keeps the element's real array position.
            var basePath = $"/payload/grants/{position++}";
            if (grant.ValueKind != JsonValueKind.Object) continue;
            // Field lookups are case-insensitive. ToDictionary throws if a grant repeats a name
            // that differs only by case.
            var fields = grant.EnumerateObject().ToDictionary(field => field.Name, field => field.Value,
                StringComparer.OrdinalIgnoreCase);
            // Grants with only literal values are not checked here.
            if (!fields.ContainsKey("value_expr")
                && !fields.ContainsKey("item_id_expr")) continue;
            var type = fields.TryGetValue("type", out var rewardType)
                && rewardType.ValueKind == JsonValueKind.String ? rewardType.GetString() : null;
            // The type must be one of seven reward kinds; a missing or non-string type becomes
            // null and fails this check.
            if (type is not ("silver" or "xianyu" or "exp" or "party_exp"
                or "item" or "popularity" or "character_contribution"))
                issues.Add(new() { Path = basePath + "/type",
                    Message = "值绑定只用于已有货币、经验或物品奖励" });
            // An item grant without item_id_expr needs a string itemRef that parses to a positive
            // int: "42" passes, while "0" or "abc" fails.
            if (type == "item" && !fields.ContainsKey("item_id_expr")
                && (!fields.TryGetValue("itemRef", out var itemReference)
                    || itemReference.ValueKind != JsonValueKind.String
                    || !int.TryParse(itemReference.GetString(), out var itemId) || itemId <= 0))
                issues.Add(new() { Path = basePath + "/itemRef",
                    Message = "动态物品奖励须指定正32位物品编号或item_id_expr" });
            foreach (var key in new[] { "value_expr", "item_id_expr" })
            {
                if (!fields.TryGetValue(key, out var expression)) continue;
                if (expression.ValueKind != JsonValueKind.Object)
                {
                    issues.Add(new() { Path = basePath + "/" + key,
                        Message = "须使用ValueExpr对象，字面奖励沿value/itemRef" });
                    continue;
                }
                // Literal and expression forms exclude each other: value_expr conflicts with
                // value, and item_id_expr conflicts with itemRef.
                if (fields.ContainsKey(key == "value_expr" ? "value" : "itemRef"))
                    issues.Add(new() { Path = basePath + "/" + key,
                        Message = "字面值和表达式须二选一" });
                // item_id_expr is allowed only on item grants that also state a quantity, through
                // either value_expr or a literal value.
                if (key == "item_id_expr" && (type != "item"
                    || (!fields.ContainsKey("value_expr")
                        && !fields.ContainsKey("value"))))
                    issues.Add(new() { Path = basePath + "/" + key,
                        Message = "物品编号绑定须用于item并显式声明数量" });
                // The shape check runs first, and only a well-formed expression is type-checked.
                // With a flow it is checked against the flow as an int local; without one, its own
                // type must be int and its unit must be null.
                var shape = FlowValues.CheckExpressionShape(expression);
                if (shape is not null)
                    issues.Add(new() { Path = basePath + "/" + key, Message = shape });
                else if (flow is not null)
                    FlowValues.ValidateExpression(expression, flow,
                        new FlowLocal { Type = "int" }, basePath + "/" + key, issues);
                else if (expression.GetProperty("type").GetString() != "int"
                    || expression.GetProperty("unit").ValueKind != JsonValueKind.Null)
                    issues.Add(new() { Path = basePath + "/" + key, Message = "奖励值须为无量纲整数表达式" });
            }
        }
        return issues;
    }

    /// <summary>值绑定按流程值类型检查平凡为引用器串档代理等值——消耗物与结算同一复查缝。</summary>
    public static List<ValidationIssue> ValidateReferences(FlowDefinition flow, IContentStore content)
    {
        var issues = new List<ValidationIssue>();
        // A null store yields no issues.
        if (content is null) return issues;
        foreach (var node in flow.Nodes.Where(node => node.CapabilityRef.Id == "reward"))
        {
            JsonObject? document = null;
            string? revision = null;
            // Nodes without a string reward_ref, or whose reference is not in the store, are
            // skipped without any issue being reported.
            var hasReference = node.Params is { } parameters
                && parameters.TryGetProperty("reward_ref", out var rewardReference)
                && rewardReference.ValueKind == JsonValueKind.String
                && content.TryGet(rewardReference.GetString()!, out document, out revision);
            if (!hasReference) continue;
            // Issue paths are prefixed with the node id; for example, /payload/grants/0/type on
            // node n1 becomes /nodes/n1/payload/grants/0/type.
            issues.AddRange(Validate(document!.Deserialize<ContentDocument>()!, flow).Select(issue =>
                new ValidationIssue { Path = $"/nodes/{node.Id}{issue.Path}", Message = issue.Message }));
        }
        return issues;
    }

    internal static void Bind(ContentDocument document, IReadOnlyList<RewardDef.Grant> grants,
        DispatchContext context)
    {
        // Without a compiled program the flow is null, so Validate falls back to its flow-free
        // expression checks.
        var flow = context.Snapshot.Program is { } program
            ? FlowSubflows.ActivePlan(program.Flows[context.Snapshot.FlowId], context.Snapshot) : null;
        var issues = Validate(document, flow);
        // Any issue aborts binding before any grant is modified; the message joins the issues with
        // semicolons.
        if (issues.Count > 0) throw new InvalidOperationException(string.Join(";", issues));
        foreach (var grant in grants)
        {
            // This helper serializes the expression, evaluates it against the snapshot and facts,
            // and requires an Int64 result; a failed evaluation or a non-integer value throws.
            long Evaluate(ValueExpr expression)
            {
                if (!FlowValues.Evaluate(
                    JsonSerializer.SerializeToElement(expression), context.Snapshot, context.Facts,
                    out var value, out var error) || !value.TryGetInt64(out var result))
                    throw new InvalidOperationException("奖励值绑定失败: " + error);
                return result;
            }
            // Evaluated results overwrite the grant in place, so after Bind the grants carry
            // literal values.
            if (grant.ValueExpression is not null) grant.Value = Evaluate(grant.ValueExpression);
            if (grant.ItemIdExpression is { } itemIdExpression)
            {
                var itemId = Evaluate(itemIdExpression);
                // The item id must fit a positive 32-bit int: 3000000000 throws, while 42 becomes
                // "42", formatted with the invariant culture.
                if (itemId is <= 0 or > int.MaxValue) throw new InvalidOperationException("奖励物品编号须为正32位整数");
                grant.ItemRef = itemId.ToString(CultureInfo.InvariantCulture);
            }
            // A final check for any item grant that used an expression: the quantity must be
            // within 0 to int.MaxValue, and ItemRef must parse to a positive int, whether it was
            // evaluated or literal.
            if (grant.Type == "item" && (grant.ValueExpression is not null || grant.ItemIdExpression is not null)
                && (grant.Value is < 0 or > int.MaxValue || !int.TryParse(grant.ItemRef, out var parsedItemId) || parsedItemId <= 0))
                throw new InvalidOperationException("动态物品奖励须有正32位物品编号及非负32位数量；扣物沿inventory");
        }
    }
}
