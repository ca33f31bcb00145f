/*
 * Converts a war script command's args object between JSON and a string-to-string dictionary.
 * Reading flattens each value to text: strings as written, numbers in invariant culture, booleans
 * as "true"/"false", null as empty, and nested objects or arrays as their raw JSON text. Writing
 * emits every value as a JSON string, so a round trip turns 3 into "3" and true into "true".
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 解析 WarScriptCommand.args 时兼容字符串 / 数字 / 布尔，避免内置字典转换器对
/// 非字符串原始值抛出异常。
/// </summary>
public sealed class WarScriptArgsJsonConverter : JsonConverter<Dictionary<string, string>>
{
    public override Dictionary<string, string> Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        var dict = new Dictionary<string, string>(StringComparer.Ordinal);
        if (reader.TokenType == JsonTokenType.Null)
        {
            return dict;
        }
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException($"WarScriptCommand.args 须为 JSON 对象，实为 {reader.TokenType}");
        }

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return dict;
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException($"WarScriptCommand.args 期望属性名，实为 {reader.TokenType}");
            }

            var key = reader.GetString() ?? string.Empty;
            if (!reader.Read())
            {
                throw new JsonException($"WarScriptCommand.args 属性 {key} 缺少值");
            }

            // A repeated key keeps its last value because the indexer overwrites. Integers that
            // fit in 64 bits keep their exact digits, and other numbers go through double, so 1.50
            // becomes "1.5". ParseValue moves the reader to the end of a nested object or array,
            // so the next Read lands on the following property name.
            dict[key] = reader.TokenType switch
            {
                JsonTokenType.String => reader.GetString() ?? string.Empty,
                JsonTokenType.Number => reader.TryGetInt64(out var l)
                    ? l.ToString(CultureInfo.InvariantCulture)
                    : reader.GetDouble().ToString(CultureInfo.InvariantCulture),
                JsonTokenType.True => "true",
                JsonTokenType.False => "false",
                JsonTokenType.Null => string.Empty,
                JsonTokenType.StartObject or JsonTokenType.StartArray => JsonElement.ParseValue(ref reader).GetRawText(),
                _ => throw new JsonException($"WarScriptCommand.args 属性 {key} 不支持的 JSON 值类型: {reader.TokenType}")
            };
        }

        // Reached only when the input runs out before the closing brace.
        throw new JsonException("WarScriptCommand.args JSON 对象未正常闭合");
    }

    public override void Write(
        Utf8JsonWriter writer,
        Dictionary<string, string> value,
        JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        // A null dictionary is written as {}.
        if (value != null)
        {
            foreach (var (k, v) in value)
            {
                // A null value is written as an empty string, which is also what Read makes of a
                // JSON null.
                writer.WriteString(k, v ?? string.Empty);
            }
        }

        writer.WriteEndObject();
    }
}
