/*
 * Immutable record of an item id and a denominator, serialized as item_id and denominator.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed record ContentBattleDrop([property: JsonPropertyName("item_id")] int ItemId, [property: JsonPropertyName("denominator")] int Denominator);
