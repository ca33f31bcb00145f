/*
 * Immutable record of five per-attribute weights that is read and written as JSON under lowercase
 * keys, with values set only by an initializer or deserialization.
 */
namespace Lordemex.SharedLogic.DirectorBenchmark;

using System.Text.Json.Serialization;

/// <summary>
/// Represents the desired attribute distribution for director benchmarks.
/// </summary>
public sealed record StatAllocationWeights
{
    /// <summary>
    /// A key missing from the JSON leaves its weight at 0.
    /// </summary>
    [JsonPropertyName("constitution")]
    public double Constitution { get; init; }

    [JsonPropertyName("magic")]
    public double Magic { get; init; }

    [JsonPropertyName("strength")]
    public double Strength { get; init; }

    [JsonPropertyName("stamina")]
    public double Stamina { get; init; }

    [JsonPropertyName("agility")]
    public double Agility { get; init; }
}
