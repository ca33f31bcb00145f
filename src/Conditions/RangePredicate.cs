/*
 * Unnamed level bound, compiled into level.gte checks, with eq overriding min and max.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>v0.3 一元谓词 · 等级 min/max/eq。</summary>
public class RangePredicate
{
    [JsonPropertyName("min")] public int? Min { get; set; }
    [JsonPropertyName("max")] public int? Max { get; set; }
    [JsonPropertyName("eq")] public int? Eq { get; set; }
}
