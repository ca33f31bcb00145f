using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

// Wire entry types that callers name but whose fields the library itself never touches.

/// <summary>
/// World view of a content run ("view"). Nothing in the library reads a field of it: the peer's fields are kept as they come
/// (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class ContentWorldViewDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One model alias of a movie script payload ("aliases"). Nothing in the library reads a field of it: the peer's fields are kept as they come
/// (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class MovieScriptModelAliasDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
