/*
 * A System.Text.Json record with snake_case keys describing one benchmark lineup: labels, a
 * formation name, tactical tags, low- and high-tier dispatch queues and party slot templates.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark;

public sealed record BenchmarkLineupSpec
{
    [JsonPropertyName("lineup_key")]
    public string LineupKey { get; init; } = string.Empty;

    [JsonPropertyName("label_zh")]
    public string LabelZh { get; init; } = string.Empty;

    [JsonPropertyName("description_zh")]
    public string DescriptionZh { get; init; } = string.Empty;

    [JsonPropertyName("formation_zh")]
    public string FormationZh { get; init; } = "风扬阵";

    /// <summary>
    /// Each list starts empty, so JSON that omits the key gives an empty list rather than null,
    /// though an explicit null in the JSON still replaces it.
    /// </summary>
    [JsonPropertyName("tactical_tags_zh")]
    public List<string> TacticalTagsZh { get; init; } = [];

    [JsonPropertyName("low_tier_shenshou_queue")]
    public List<BenchmarkShenShouDispatchEntry> LowTierShenShouQueue { get; init; } = [];

    [JsonPropertyName("high_tier_shenshou_queue")]
    public List<BenchmarkShenShouDispatchEntry> HighTierShenShouQueue { get; init; } = [];

    [JsonPropertyName("party_slots")]
    public List<BenchmarkPartySlotTemplate> PartySlots { get; init; } = [];
}
