/*
 * Reads an item-submission input schema from a JSON element and rejects non-objects, unknown
 * properties and malformed JSON. It then requires a positive ItemId and Count. After a range
 * failure, schema can still hold the deserialized object.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Content;

namespace Lordemex.SharedLogic.ContentProcess;

public static class ContentItemSubmissionSchema
{
    /// <summary>
    /// Disallow makes unknown JSON members throw a JsonException, which the catch below turns into
    /// the error text.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new() { UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow };

    public static bool TryRead(JsonElement value, out ContentItemSubmitSchemaDto? schema, out string? error)
    {
        schema = null; error = null;
        if (value.ValueKind != JsonValueKind.Object) { error = "input_schema须为对象"; return false; }
        try { schema = JsonSerializer.Deserialize<ContentItemSubmitSchemaDto>(value.GetRawText(), Options); }
        catch (JsonException exception) { error = exception.Message; return false; }
        // ItemId is checked first, so only one message is reported; zero and negative values both
        // fail.
        error = schema!.ItemId <= 0 ? "input_schema.item_id须显式正整数"
            : schema.Count <= 0 ? "input_schema.count须显式正整数" : null;
        return error is null;
    }
}
