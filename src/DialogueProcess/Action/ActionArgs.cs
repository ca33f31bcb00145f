using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>
/// DialogueActionRef.Args 的**宽容读取工具**。
/// <para>
/// args 经 JSON 反序列化后是 <c>Dictionary&lt;string, object&gt;</c>，值可能是
/// <see cref="JsonElement"/>、原生 CLR 类型，也可能是字符串。
/// 本工具把这几种来源归一化为目标类型，避免各 action 内散落的类型转换。
/// </para>
/// <para>
/// 入：args 字典（可空）+ 字段 key。出：归一化后的 int / string / bool；缺失 / null / 类型不合 → 返默认值。
/// </para>
/// </summary>
public static class ActionArgs
{
    /// <summary>读 int 参数：int/long 直取，<see cref="JsonElement"/> 数字经 TryGetInt32，JsonElement 字符串与 string 经 int.TryParse，其余兜底 <paramref name="dflt"/>。</summary>
    public static int GetInt(IReadOnlyDictionary<string, object>? args, string key, int dflt = 0)
    {
        if (args == null || !args.TryGetValue(key, out var v) || v == null) return dflt;
        switch (v)
        {
            case int i: return i;
            // A long outside the int range wraps on the cast instead of falling back to dflt.
            case long l: return (int)l;
            case JsonElement je when je.ValueKind == JsonValueKind.Number:
                // Fractions or values out of int range fall back to dflt.
                return je.TryGetInt32(out var ji) ? ji : dflt;
            case JsonElement je when je.ValueKind == JsonValueKind.String:
                // Uses the current culture, unlike the plain string case below, which parses with
                // the invariant culture.
                return int.TryParse(je.GetString(), out var parsed) ? parsed : dflt;
            case string s when int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n):
                return n;
            default:
                return dflt;
        }
    }

    /// <summary>同 <see cref="GetInt(IReadOnlyDictionary{string,object}?,string,int)"/>，但缺键/值为 null 返 null（供**可缺省**的参数）。</summary>
    public static int? GetIntOrNull(IReadOnlyDictionary<string, object>? args, string key)
    {
        if (args == null || !args.TryGetValue(key, out var v) || v == null) return null;
        // Any present but unreadable value gives 0, the GetInt default, not null.
        return GetInt(args, key);
    }

    /// <summary>读 string 参数：字符串 / JsonElement 字符串 取串，其余值按 <c>ToString()</c>，兜底 <paramref name="dflt"/>。
    /// </summary>
    public static string GetString(IReadOnlyDictionary<string, object>? args, string key, string dflt = "")
    {
        if (args == null || !args.TryGetValue(key, out var v) || v == null) return dflt;
        return v switch
        {
            string s => s,
            JsonElement je when je.ValueKind == JsonValueKind.String => je.GetString() ?? dflt,
            _ => v.ToString() ?? dflt
        };
    }

    /// <summary>读 bool 参数：JsonElement true/false 或 <see cref="bool"/>，兜底 <paramref name="dflt"/>。</summary>
    public static bool GetBool(IReadOnlyDictionary<string, object>? args, string key, bool dflt = false)
    {
        if (args == null || !args.TryGetValue(key, out var v) || v == null) return dflt;
        return v switch
        {
            bool b => b,
            JsonElement je when je.ValueKind == JsonValueKind.True => true,
            JsonElement je when je.ValueKind == JsonValueKind.False => false,
            _ => dflt
        };
    }
}
