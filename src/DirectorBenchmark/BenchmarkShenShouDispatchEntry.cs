/*
 * Holds one dispatch entry read from JSON: a priority, a slot index, a sub-slot index, a model
 * name, and form and archetype strings.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark;

public sealed record BenchmarkShenShouDispatchEntry
{
    [JsonPropertyName("priority")]
    public int Priority { get; init; }

    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; init; }

    [JsonPropertyName("sub_slot_index")]
    public int SubSlotIndex { get; init; }

    [JsonPropertyName("model")]
    public string Model { get; init; } = string.Empty;

    /// <summary>
    /// If the JSON omits these keys, the initializers leave "physic" and "phys_bruiser" in place.
    /// </summary>
    [JsonPropertyName("form")]
    public string Form { get; init; } = "physic";

    [JsonPropertyName("tactical_archetype")]
    public string TacticalArchetype { get; init; } = "phys_bruiser";
}
