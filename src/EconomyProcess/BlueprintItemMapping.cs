/*
 * Immutable records that System.Text.Json reads and writes as a blueprint-to-item mapping, each
 * property bound to a fixed camelCase JSON name.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// The property: target puts each JsonPropertyName on the generated property, where the serializer
/// looks for it.
/// </summary>
public sealed record BlueprintItemMappingEntry(
    [property: JsonPropertyName("blueprintIndex")] int BlueprintIndex,
    [property: JsonPropertyName("blueprintName")] string BlueprintName,
    [property: JsonPropertyName("anchorPriceWan")] double AnchorPriceWan,
    [property: JsonPropertyName("rareFlag")] int RareFlag,
    [property: JsonPropertyName("category")] string Category,
    [property: JsonPropertyName("resolvedItemIds")] IReadOnlyList<int> ResolvedItemIds,
    [property: JsonPropertyName("resolvedItemNames")] IReadOnlyList<string> ResolvedItemNames,
    [property: JsonPropertyName("note")] string Note
);

/// <summary>
/// BlueprintCount is stored on its own rather than computed, so it can differ from Entries.Count.
/// </summary>
public sealed record BlueprintItemMappingDocument(
    [property: JsonPropertyName("schemaVersion")] string SchemaVersion,
    [property: JsonPropertyName("blueprintCount")] int BlueprintCount,
    [property: JsonPropertyName("entries")] IReadOnlyList<BlueprintItemMappingEntry> Entries
);
