/*
 * Defines plain JSON shapes for listing and launching blueprints, with each property bound to a
 * snake_case key through System.Text.Json attributes. A summary carries display text, a stage
 * count and a list of tiers, and each tier pairs a target level with a preset id. A launch request
 * names a gameplay id and can also name a tier preset and a benchmark tier.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class DirectorF2BlueprintTierDto
{
    [JsonPropertyName("target_level")]
    public int TargetLevel { get; set; }

    [JsonPropertyName("preset_id")]
    public string PresetId { get; set; } = string.Empty;

    [JsonPropertyName("label_zh")]
    public string LabelZh { get; set; } = string.Empty;
}

public sealed class DirectorF2BlueprintSummaryDto
{
    [JsonPropertyName("gameplay_id")]
    public string GameplayId { get; set; } = string.Empty;

    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;

    [JsonPropertyName("category_key")]
    public string CategoryKey { get; set; } = string.Empty;

    [JsonPropertyName("category_zh")]
    public string CategoryZh { get; set; } = string.Empty;

    [JsonPropertyName("entry_npc_zh")]
    public string EntryNpcZh { get; set; } = string.Empty;

    [JsonPropertyName("block_summary_zh")]
    public string BlockSummaryZh { get; set; } = string.Empty;

    [JsonPropertyName("description_zh")]
    public string DescriptionZh { get; set; } = string.Empty;

    [JsonPropertyName("stage_count")]
    public int StageCount { get; set; }

    /// <summary>
    /// A newly built summary starts with an empty list, so it serializes as an empty array rather
    /// than null.
    /// </summary>
    [JsonPropertyName("tiers")]
    public List<DirectorF2BlueprintTierDto> Tiers { get; set; } = new();
}

public sealed class DirectorF2ListBlueprintsRequestDto
{
    /// <summary>
    /// This has no initializer, so it is null when unset.
    /// </summary>
    [JsonPropertyName("category_filter")]
    public string CategoryFilter { get; set; }
}

public sealed class DirectorF2LaunchBlueprintRequestDto
{
    [JsonPropertyName("gameplay_id")]
    public string GameplayId { get; set; } = string.Empty;

    [JsonPropertyName("tier_preset_id")]
    public string TierPresetId { get; set; }

    [JsonPropertyName("benchmark_tier")]
    public string BenchmarkTier { get; set; }

    /// <summary>
    /// This defaults to true, so it reads as true when the key is absent or the field is never set.
    /// </summary>
    [JsonPropertyName("auto_grant_prerequisites")]
    public bool AutoGrantPrerequisites { get; set; } = true;
}
