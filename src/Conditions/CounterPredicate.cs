/*
 * Counter bound read by key. Compiles eq to var.eq, otherwise min to var.gte and max to var.lt at
 * max + 1.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>v0.3 一元谓词 · 章计数器 min/max/eq(spec §6.3.3)。</summary>
public class CounterPredicate
{
    [JsonPropertyName("key")] public string Key { get; set; } = "";
    [JsonPropertyName("min")] public int? Min { get; set; }
    [JsonPropertyName("max")] public int? Max { get; set; }
    [JsonPropertyName("eq")] public int? Eq { get; set; }
}
