/*
 * Keeps one shared set of System.Text.Json options and thin wrappers around them, so messages,
 * DTOs and payloads are all read and written the same way. The options use snake_case names, leave
 * out nulls on write, produce compact output, escape text loosely, and include a converter that
 * turns object-typed values into plain CLR values. Incoming GameMessage payloads go through
 * DeserializePayload, and values to send become a JsonElement through SerializeToElement.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Serialization;

/// <summary>
/// 网络序列化辅助类
/// 统一处理GameMessage的序列化和反序列化
/// </summary>
public static class NetworkSerializer
{
    /// <summary>
    /// 默认JsonSerializerOptions（使用snake_case命名策略）
    /// </summary>
    public static readonly JsonSerializerOptions Options = CreateOptions();

    /// <summary>
    /// 创建JsonSerializerOptions
    /// </summary>
    private static JsonSerializerOptions CreateOptions()
    {
        // System.Text.Json locks an options instance after its first use, so every setting and
        // converter has to be in place before Options is published. With case-insensitivity off,
        // keys must match exactly: "max_hp" binds, but "MaxHp" does not.
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            DictionaryKeyPolicy = JsonNamingPolicy.SnakeCaseLower,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = false,
            PropertyNameCaseInsensitive = false,
            MaxDepth = 256,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // 支持中文等Unicode字符
        };

        // Registered for the object type only, so it handles values declared as object, or nested
        // inside one, and leaves typed DTO properties to the default converters.
        options.Converters.Add(new ObjectJsonConverter());

        return options;
    }

    /// <summary>
    /// 序列化对象为JSON字符串
    /// </summary>
    public static string Serialize<T>(T obj) =>
        JsonSerializer.Serialize(obj, Options);

    /// <summary>
    /// 从JSON字符串反序列化对象
    /// </summary>
    public static T? Deserialize<T>(string json) =>
        JsonSerializer.Deserialize<T>(json, Options);

    /// <summary>
    /// 序列化对象为 UTF-8 字节。
    /// </summary>
    public static byte[] SerializeToUtf8Bytes<T>(T value) =>
        JsonSerializer.SerializeToUtf8Bytes(value, Options);

    /// <summary>
    /// 从 UTF-8 字节反序列化对象（支持 ReadOnlySpan&lt;byte&gt; 输入）。
    /// </summary>
    public static T? Deserialize<T>(ReadOnlySpan<byte> utf8Json) =>
        JsonSerializer.Deserialize<T>(utf8Json, Options);

    /// <summary>
    /// 从GameMessage的Payload字段反序列化为指定类型
    /// </summary>
    public static T? DeserializePayload<T>(JsonElement? payload) =>
        payload.HasValue ? JsonSerializer.Deserialize<T>(payload.Value, Options) : default;

    /// <summary>
    /// 序列化值到JsonElement
    /// </summary>
    public static JsonElement SerializeToElement<T>(T value) =>
        JsonSerializer.SerializeToElement(value, Options);
}

/// <summary>
/// Object类型的JSON转换器
/// 用于处理动态类型（如identifier可以是int或string）
/// </summary>
public sealed class ObjectJsonConverter : JsonConverter<object>
{
    public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Turns each token into a CLR value and calls itself for nested containers. Arrays become
        // List<object?> and objects become Dictionary<string, object?>.
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
                return true;
            case JsonTokenType.False:
                return false;
            // A number gets the narrowest type that fits: 42 becomes an int, 5000000000 becomes a
            // long because it exceeds Int32, and 1.5 becomes a double because both integer reads
            // fail.
            case JsonTokenType.Number:
                if (reader.TryGetInt32(out int intValue))
                    return intValue;
                if (reader.TryGetInt64(out long longValue))
                    return longValue;
                return reader.GetDouble();
            case JsonTokenType.String:
                return reader.GetString();
            case JsonTokenType.Null:
                return null;
            case JsonTokenType.StartArray:
                var list = new List<object?>();
                // Each Read moves to the next element. The recursive call reads a nested container
                // through to its own end token, so this loop stops only at this array's EndArray.
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                {
                    list.Add(Read(ref reader, typeof(object), options));
                }
                return list;
            case JsonTokenType.StartObject:
                var dict = new Dictionary<string, object?>();
                while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                {
                    if (reader.TokenType != JsonTokenType.PropertyName)
                        throw new JsonException($"期望 PropertyName · 实际 {reader.TokenType}");
                    string key = reader.GetString() ?? string.Empty;
                    // Moves from the property name to its value before recursing. Because the
                    // indexer is used, a repeated key replaces the earlier value instead of
                    // throwing.
                    reader.Read();
                    dict[key] = Read(ref reader, typeof(object), options);
                }
                return dict;
            default:
                throw new JsonException($"未支持 token: {reader.TokenType}");
        }
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        // Dispatches on the runtime type, so the value is written by its own type's serializer: a
        // boxed int comes out as a JSON number.
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
