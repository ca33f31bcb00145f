/*
 * Defines the validation error and report records and the JSON converters for four blueprint row
 * types. Each converter accepts a row either as a compact positional array or as an object with
 * named keys, and always writes the compact array. Array reads go through the shared helper one
 * slot at a time in fixed order, then require the array to close. Object reads load the whole
 * object into a case-insensitive dictionary and fall back to 0 or an empty string for each missing
 * key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.JsonProcess;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// TargetId is optional and defaults to null when not passed.
/// </summary>
public sealed record BlueprintValidationError(
    string Code,
    string Rule,
    string MessageZh,
    string? TargetId = null);

/// <summary>
/// An immutable positional record of aggregate counts, sums and the error list, stamped with
/// CheckedAtUtc.
/// </summary>
public sealed record BlueprintValidationReport(
    bool IsHealthy,
    double MaxErrorPct,
    int GameplayCount,
    int CombatGameplayCount,
    int GateCount,
    int UniversalWheelCount,
    double UniversalWheelProbSumPct,
    double UniversalWheelValueSum,
    int MapChainCount,
    int LowDifficultyExclusiveCount,
    IReadOnlyList<BlueprintValidationError> Errors,
    DateTimeOffset CheckedAtUtc);

/// <summary>
/// 机器可读元组 converter 的公共读取方法：可读紧凑数组或对象两种形状，
/// 写出时保持紧凑数组形状。
/// </summary>
internal static class BlueprintTupleJsonHelper
{
    /// <summary>
    /// Advances one token and requires a Number, so callers must read slots in strict positional
    /// order. GetInt32 throws FormatException for a value such as 1.5 or one outside the Int32
    /// range, rather than JsonException.
    /// </summary>
    public static int ReadInt(ref Utf8JsonReader reader)
    {
        if (!reader.Read())
        {
            throw new JsonException("JSON 数组提前结束，预期整数。");
        }

        if (reader.TokenType != JsonTokenType.Number)
        {
            throw new JsonException($"预期整数，实际为 {reader.TokenType}。");
        }

        return reader.GetInt32();
    }

    /// <summary>
    /// Integer tokens are accepted as well, so 3 is returned as 3.0.
    /// </summary>
    public static double ReadDouble(ref Utf8JsonReader reader)
    {
        if (!reader.Read())
        {
            throw new JsonException("JSON 数组提前结束，预期数值。");
        }

        if (reader.TokenType != JsonTokenType.Number)
        {
            throw new JsonException($"预期数值，实际为 {reader.TokenType}。");
        }

        return reader.GetDouble();
    }

    /// <summary>
    /// A JSON null is rejected because its token type is Null, not String; the ?? only satisfies
    /// the nullable return of GetString.
    /// </summary>
    public static string ReadString(ref Utf8JsonReader reader)
    {
        if (!reader.Read())
        {
            throw new JsonException("JSON 数组提前结束，预期字符串。");
        }

        if (reader.TokenType != JsonTokenType.String)
        {
            throw new JsonException($"预期字符串，实际为 {reader.TokenType}。");
        }

        return reader.GetString() ?? string.Empty;
    }

    /// <summary>
    /// Runs after the last slot. For a 3-slot row, [1, 2.0, 3.0, 4] throws here, while a short
    /// array such as [1, 2.0] fails earlier because the next ReadDouble sees EndArray instead of a
    /// Number.
    /// </summary>
    public static void ExpectEndArray(ref Utf8JsonReader reader)
    {
        if (!reader.Read() || reader.TokenType != JsonTokenType.EndArray)
        {
            throw new JsonException("JSON 元组数组长度超出预期。");
        }
    }

    /// <summary>
    /// ParseValue consumes the whole object and leaves the reader on its EndObject, as a
    /// converter's Read must. Keys match ignoring case, so "ItemIdx" finds "itemIdx", and a
    /// repeated key keeps its last value. Clone is required because the document's elements become
    /// invalid once the using block disposes it.
    /// </summary>
    public static Dictionary<string, JsonElement> ReadObjectProperties(ref Utf8JsonReader reader)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var values = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);
        foreach (var property in document.RootElement.EnumerateObject())
        {
            values[property.Name] = property.Value.Clone();
        }

        return values;
    }
}

public sealed class BlueprintItemDefConverter : JsonConverter<BlueprintItemDef>
{
    /// <summary>
    /// Array form is [name, price, rare], for example ["x", 12.5, 2]. Object form reads the keys
    /// name, price and rare, and ignores unknown keys.
    /// </summary>
    public override BlueprintItemDef Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            var item = new BlueprintItemDef
            {
                Name = BlueprintTupleJsonHelper.ReadString(ref reader),
                Price = BlueprintTupleJsonHelper.ReadDouble(ref reader),
                Rare = BlueprintTupleJsonHelper.ReadInt(ref reader),
            };

            BlueprintTupleJsonHelper.ExpectEndArray(ref reader);
            return item;
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var properties = BlueprintTupleJsonHelper.ReadObjectProperties(ref reader);
            return new BlueprintItemDef
            {
                Name = properties.TryGetValue("name", out var name) ? name.GetString() ?? string.Empty : string.Empty,
                Price = properties.TryGetValue("price", out var price) ? price.GetDouble() : 0,
                Rare = properties.TryGetValue("rare", out var rare) ? rare.GetInt32() : 0,
            };
        }

        // Any other token, such as null or a bare number, ends up here.
        throw new JsonException($"BlueprintItemDef 不支持 token 类型 {reader.TokenType}。");
    }

    /// <summary>
    /// Always writes the array form, so an object-form input round-trips to an array like ["x",
    /// 12.5, 2].
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BlueprintItemDef value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        writer.WriteStringValue(value.Name);
        writer.WriteNumberValue(value.Price);
        writer.WriteNumberValue(value.Rare);
        writer.WriteEndArray();
    }
}

public sealed class BlueprintUniversalWheelEntryConverter : JsonConverter<BlueprintUniversalWheelEntry>
{
    /// <summary>
    /// universal_wheel_rows = [ItemIdx, Pct, Contrib, IsSurprise, Note]（5 元）。
    /// </summary>
    public override BlueprintUniversalWheelEntry Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // IsSurprise is read as an integer slot, so a JSON true or false in either form fails
        // instead of mapping to 1 or 0.
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            var entry = new BlueprintUniversalWheelEntry
            {
                ItemIdx = BlueprintTupleJsonHelper.ReadInt(ref reader),
                Pct = BlueprintTupleJsonHelper.ReadDouble(ref reader),
                Contrib = BlueprintTupleJsonHelper.ReadDouble(ref reader),
                IsSurprise = BlueprintTupleJsonHelper.ReadInt(ref reader),
                Note = BlueprintTupleJsonHelper.ReadString(ref reader),
            };

            BlueprintTupleJsonHelper.ExpectEndArray(ref reader);
            return entry;
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var properties = BlueprintTupleJsonHelper.ReadObjectProperties(ref reader);
            return new BlueprintUniversalWheelEntry
            {
                ItemIdx = properties.TryGetValue("itemIdx", out var idx) ? idx.GetInt32() : 0,
                Pct = properties.TryGetValue("pct", out var pct) ? pct.GetDouble() : 0,
                Contrib = properties.TryGetValue("contrib", out var contrib) ? contrib.GetDouble() : 0,
                IsSurprise = properties.TryGetValue("isSurprise", out var surprise) ? surprise.GetInt32() : 0,
                Note = properties.TryGetValue("note", out var note) ? note.GetString() ?? string.Empty : string.Empty,
            };
        }

        throw new JsonException($"BlueprintUniversalWheelEntry 不支持 token 类型 {reader.TokenType}。");
    }

    /// <summary>
    /// Writes the five slots in the same order Read expects them, keeping the round trip
    /// positional.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BlueprintUniversalWheelEntry value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        writer.WriteNumberValue(value.ItemIdx);
        writer.WriteNumberValue(value.Pct);
        writer.WriteNumberValue(value.Contrib);
        writer.WriteNumberValue(value.IsSurprise);
        writer.WriteStringValue(value.Note);
        writer.WriteEndArray();
    }
}

public sealed class BlueprintMapChainRowConverter : JsonConverter<BlueprintMapChainRow>
{
    /// <summary>map_chain_rows = [ItemIdx, Pct, Contrib]（3 元）。</summary>
    public override BlueprintMapChainRow Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Fewer than three elements fails on a type check, and more than three fails in
        // ExpectEndArray.
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            var row = new BlueprintMapChainRow
            {
                ItemIdx = BlueprintTupleJsonHelper.ReadInt(ref reader),
                Pct = BlueprintTupleJsonHelper.ReadDouble(ref reader),
                Contrib = BlueprintTupleJsonHelper.ReadDouble(ref reader),
            };

            BlueprintTupleJsonHelper.ExpectEndArray(ref reader);
            return row;
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var properties = BlueprintTupleJsonHelper.ReadObjectProperties(ref reader);
            return new BlueprintMapChainRow
            {
                ItemIdx = properties.TryGetValue("itemIdx", out var idx) ? idx.GetInt32() : 0,
                Pct = properties.TryGetValue("pct", out var pct) ? pct.GetDouble() : 0,
                Contrib = properties.TryGetValue("contrib", out var contrib) ? contrib.GetDouble() : 0,
            };
        }

        throw new JsonException($"BlueprintMapChainRow 不支持 token 类型 {reader.TokenType}。");
    }

    public override void Write(Utf8JsonWriter writer, BlueprintMapChainRow value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        writer.WriteNumberValue(value.ItemIdx);
        writer.WriteNumberValue(value.Pct);
        writer.WriteNumberValue(value.Contrib);
        writer.WriteEndArray();
    }
}

public sealed class BlueprintLinglongEntryConverter : JsonConverter<BlueprintLinglongEntry>
{
    /// <summary>linglong_entries = [ItemIdx, Qty]。</summary>
    public override BlueprintLinglongEntry Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Qty is read as a double, so both 2 and 2.5 are accepted.
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            var entry = new BlueprintLinglongEntry
            {
                ItemIdx = BlueprintTupleJsonHelper.ReadInt(ref reader),
                Qty = BlueprintTupleJsonHelper.ReadDouble(ref reader),
            };

            BlueprintTupleJsonHelper.ExpectEndArray(ref reader);
            return entry;
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var properties = BlueprintTupleJsonHelper.ReadObjectProperties(ref reader);
            // A missing qty key yields 0.
            return new BlueprintLinglongEntry
            {
                ItemIdx = properties.TryGetValue("itemIdx", out var idx) ? idx.GetInt32() : 0,
                Qty = properties.TryGetValue("qty", out var qty) ? qty.GetDouble() : 0,
            };
        }

        throw new JsonException($"BlueprintLinglongEntry 不支持 token 类型 {reader.TokenType}。");
    }

    public override void Write(Utf8JsonWriter writer, BlueprintLinglongEntry value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        writer.WriteNumberValue(value.ItemIdx);
        writer.WriteNumberValue(value.Qty);
        writer.WriteEndArray();
    }
}
