/*
 * Validates one JSON argument against a declared parameter type and returns null when it fits, or
 * a Chinese error message naming the parameter. Check switches on the Type string. The simple
 * kinds only inspect the JSON value kind. The structured kinds hand the value to readers and
 * validators in other classes and prefix their error with the parameter name. Check reads Values
 * only for enum and RefKind only for ref, and never reads Required or Zh.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Content;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 动作参数的类型化声明：
/// string / int / number / bool / array / object /
/// enum（值域：Values）/
/// ref（ID 字符串；可进一步限定引用类型 ID 前缀 RefKind）/
/// source_variables / coordinate / item_submit_schema /
/// motion_target / motion_route / value_expr / pred。
/// Zh 给界面标签/提示，不参与校验。
/// </summary>
public sealed class ParamDecl
{
    /// <summary>类型。</summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "string";

    /// <summary>界面标签/提示（不参与校验）。</summary>
    [JsonPropertyName("zh")]
    public string Zh { get; set; } = "";

    /// <summary>是否必填。</summary>
    [JsonPropertyName("required")]
    public bool Required { get; set; } = false;

    /// <summary>type=enum 时的合法值集合。</summary>
    [JsonPropertyName("values")]
    public List<string>? Values { get; set; }

    /// <summary>
    /// type=ref 时对引用 ID 的额外约束：要求 ID 的类型前缀匹配（如 "char"）。
    /// </summary>
    [JsonPropertyName("ref_kind")]
    public string? RefKind { get; set; }

    /// <summary>
    /// 校验一个 JSON 值是否符合该声明。合法返回 null，否则返回原因。
    /// </summary>
    public string? Check(string name, JsonElement v)
    {
        // The switch matches case-sensitively, so a Type of "Int" falls to default and every value
        // is rejected.
        switch (Type)
        {
            case "string":
                if (v.ValueKind != JsonValueKind.String) return "参数 " + name + " 须为字符串";
                break;
            case "int":
                // TryGetInt64 also rules out numbers that are not whole or that fall outside the
                // long range, so 3 passes while 3.5 fails.
                if (v.ValueKind != JsonValueKind.Number || !v.TryGetInt64(out _)) return "参数 " + name + " 须为整数";
                break;
            case "number":
                // Any JSON number passes here, fractional or whole, with no range limit.
                if (v.ValueKind != JsonValueKind.Number) return "参数 " + name + " 须为数值";
                break;
            case "bool":
                if (v.ValueKind != JsonValueKind.True && v.ValueKind != JsonValueKind.False) return "参数 " + name + " 须为布尔";
                break;
            case "array":
                if (v.ValueKind != JsonValueKind.Array) return "参数 " + name + " 须为数组";
                break;
            case "enum":
                if (v.ValueKind != JsonValueKind.String) return "参数 " + name + " 须为枚举字符串";
                // The null-forgiving operator is safe because the line above has already ensured
                // the value is a JSON string.
                var s = v.GetString()!;
                // A null Values list accepts any string. Matching is exact and case-sensitive, so
                // "Left" does not match "left".
                if (Values != null && !Values.Contains(s))
                    return $"参数 {name} 非法枚举值: {s}（合法: {string.Join("/", Values)}）";
                break;
            case "ref":
                if (v.ValueKind != JsonValueKind.String) return "参数 " + name + " 须为引用 ID 字符串";
                var id = v.GetString()!;
                // The ID syntax is checked first, so KindOf only ever sees a well-formed ID.
                if (!ContentIds.TryValidate(id, out var err)) return "参数 " + name + " 引用 ID 非法: " + err;
                // With RefKind "char", an ID whose kind is "item" fails, and the message reports
                // both kinds.
                if (RefKind != null && ContentIds.KindOf(id) != RefKind)
                    return $"参数 {name} 引用类型须为 {RefKind}，实为 {ContentIds.KindOf(id)}";
                break;
            case "source_variables":
                if (!ContentSourceVariables.TryRead(v, out _, out err)) return "参数 " + name + ": " + err;
                break;
            case "coordinate":
                if (!ContentCoordinate.TryRead(v, out _, out err)) return "参数 " + name + ": " + err;
                break;
            case "item_submit_schema":
                if (!ContentItemSubmissionSchema.TryRead(v, out _, out err)) return "参数 " + name + ": " + err;
                break;
            case "motion_target":
                // A staged npc/spawn is named by a string; a controlled actor by a selector object.
                if (v.ValueKind == JsonValueKind.String)
                {
                    // The prefixes are compared ordinally, so "NPC:a" is rejected. Only the prefix
                    // is checked, not the rest of the string.
                    if (!v.GetString()!.StartsWith("npc:", System.StringComparison.Ordinal) && !v.GetString()!.StartsWith("spawn:", System.StringComparison.Ordinal))
                        return "参数 " + name + " 须为npc:/spawn:目标或选择器";
                    break;
                }
                // Every non-string value, including arrays and numbers, goes to ValidateTarget.
                // All issues are collected, but only the first one is reported.
                var targetIssues = new List<ValidationIssue>();
                EventMotionValidation.ValidateTarget(v, name, targetIssues);
                if (targetIssues.Count > 0) return "参数 " + name + ": " + targetIssues[0];
                break;
            case "motion_route":
                var routeIssues = new List<ValidationIssue>();
                EventMotionValidation.ValidateRoute(v, name, routeIssues);
                if (routeIssues.Count > 0) return "参数 " + name + ": " + routeIssues[0];
                break;
            case "object":
                if (v.ValueKind != JsonValueKind.Object) return "参数 " + name + " 须为声明对象";
                break;
            case "value_expr":
                // The result of the shape check is returned as is, without the parameter-name
                // prefix used by the other cases.
                return FlowValues.CheckExpressionShape(v);
            case "pred":
                if (v.ValueKind != JsonValueKind.Object) return "参数 " + name + " 须为谓词对象";
                break;
            default:
                // An undeclared type rejects every value, so a typo in a declaration makes every
                // call fail.
                return "参数 " + name + " 声明了未知类型: " + Type;
        }
        // Only a case that ends in break reaches this point, meaning the value passed its check.
        return null;
    }
}
