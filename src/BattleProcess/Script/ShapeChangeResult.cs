/*
 * Describes an appearance change as an immutable record serialized to JSON, keeping current shape,
 * ride and robot values beside a group of original-prefixed ones.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>
/// Several JSON keys differ from property names (Avatar is avt, ShapeExtra is shape_ex, Color is
/// color_str), so renaming a property leaves the wire format unchanged. Record equality compares
/// Avatar with the list's own Equals, which is reference equality for arrays and List&lt;int&gt;.
/// </summary>
public sealed record ShapeChangeResult(
    [property: JsonPropertyName("shape")] int Shape,
    [property: JsonPropertyName("desc")] int Desc,
    [property: JsonPropertyName("avt")] IReadOnlyList<int> Avatar,
    [property: JsonPropertyName("shape_ex")]
    int ShapeExtra,
    [property: JsonPropertyName("ride")] int Ride,
    [property: JsonPropertyName("ride_desc")]
    int RideDesc,
    [property: JsonPropertyName("robot")] int Robot,
    [property: JsonPropertyName("original_flag")]
    int OriginalFlag,
    [property: JsonPropertyName("original_shape")]
    int OriginalShape,
    [property: JsonPropertyName("original_desc")]
    int OriginalDesc,
    [property: JsonPropertyName("original_color_ex")]
    int OriginalColorExtra,
    [property: JsonPropertyName("color_str")]
    string Color,
    [property: JsonPropertyName("model_key")]
    string ModelKey);
