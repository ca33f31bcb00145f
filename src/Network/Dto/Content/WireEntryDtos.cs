using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

// Wire entry types that callers name but whose fields nothing in the library reads: the
// peer's fields are kept as they come (by name, unchanged) and written back on serialization.

/// <summary>
/// World view of a content run ("view").
/// </summary>
public sealed class ContentWorldViewDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One model alias of a movie script payload ("aliases").
/// </summary>
public sealed class MovieScriptModelAliasDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
