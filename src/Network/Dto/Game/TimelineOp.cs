/*
 * A timeline entry with a time value and a required op name, keeping any other JSON properties
 * loosely.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record TimelineOp
{
    [JsonPropertyName("t")]
    public int T { get; init; }

    [JsonPropertyName("op")]
    public required string Op { get; init; }

    /// <summary>
    /// Extension data collects every property other than t and op when reading and writes them back
    /// as siblings when writing.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Fields { get; init; } = [];
}
