/*
 * Holds a named attribute bound from JSON, which the adapter compiles into attr.gte checks with eq
 * overriding min and max.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>v0.3 一元谓词 · 属性 min/max/eq。</summary>
public class AttrPredicate
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("min")] public int? Min { get; set; }
    [JsonPropertyName("max")] public int? Max { get; set; }
    [JsonPropertyName("eq")] public int? Eq { get; set; }
}
