/*
 * Plain data records that carry a benchmark profile bundle and its per-slot party templates,
 * shaped for System.Text.Json. Each property maps to a snake_case JSON key through
 * JsonPropertyName, and its initializer supplies the value whenever that key is absent from the
 * input. BenchmarkProfilesBundle holds the top-level lists, and its PartySlots are built from
 * BenchmarkPartySlotTemplate entries. Because the setters are init-only, changes after
 * construction go through with-expressions rather than assignment.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// Root of one bundle document; Version and DomainKey default to fixed strings, so a document that
/// omits them still carries both values.
/// </summary>
public sealed record BenchmarkProfilesBundle
{
    [JsonPropertyName("version")]
    public string Version { get; init; } = "v1.0.0";

    [JsonPropertyName("domain_key")]
    public string DomainKey { get; init; } = "benchmark_profiles";

    [JsonPropertyName("description_zh")]
    public string DescriptionZh { get; init; } = string.Empty;

    [JsonPropertyName("supported_levels")]
    public List<int> SupportedLevels { get; init; } = new() { 39, 69, 89, 109, 134, 145, 155, 175 };

    [JsonPropertyName("gem_cap_by_bracket")]
    public Dictionary<string, int> GemCapByBracket { get; init; } = new();

    [JsonPropertyName("tiers")]
    public List<BenchmarkTierSpec> Tiers { get; init; } = new();

    [JsonPropertyName("party_slots")]
    public List<BenchmarkPartySlotTemplate> PartySlots { get; init; } = new();

    [JsonPropertyName("lineups")]
    public List<BenchmarkLineupSpec> Lineups { get; init; } = new();
}

/// <summary>
/// One party member template; the non-empty string defaults give an unspecified slot a complete
/// default character and pet.
/// </summary>
public sealed record BenchmarkPartySlotTemplate
{
    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; init; }

    [JsonPropertyName("school")]
    public string School { get; init; } = string.Empty;

    [JsonPropertyName("race")]
    public string Race { get; init; } = "人";

    [JsonPropertyName("gender")]
    public string Gender { get; init; } = "男";

    [JsonPropertyName("model")]
    public string Model { get; init; } = "剑侠客";

    [JsonPropertyName("suit_effect_type")]
    public string SuitEffectType { get; init; } = "变化术";

    [JsonPropertyName("suit_effect_name")]
    public string SuitEffectName { get; init; } = "狂豹人形";

    [JsonPropertyName("zhonglingshi_trait")]
    public string ZhongLingShiTrait { get; init; } = "健步如飞";

    [JsonPropertyName("display_name_zh")]
    public string DisplayNameZh { get; init; } = string.Empty;

    [JsonPropertyName("role")]
    public string Role { get; init; } = "phys_burst";

    [JsonPropertyName("alloc_weights")]
    public StatAllocationWeights AllocWeights { get; init; } = new();

    [JsonPropertyName("core_active_skills")]
    public List<string> CoreActiveSkills { get; init; } = new();

    [JsonPropertyName("passive_bonus_skills")]
    public List<string> PassiveBonusSkills { get; init; } = new();

    [JsonPropertyName("pet_name")]
    public string PetName { get; init; } = string.Empty;

    [JsonPropertyName("pet_model")]
    public string PetModel { get; init; } = "吸血鬼";

    /// <summary>
    /// Created with an ordinal case-insensitive comparer, so on a default-constructed instance tier
    /// keys that differ only in letter case reach the same entry.
    /// </summary>
    [JsonPropertyName("pet_name_by_tier")]
    public Dictionary<string, string> PetNameByTier { get; init; } = new(StringComparer.OrdinalIgnoreCase);

    [JsonPropertyName("pet_model_by_tier")]
    public Dictionary<string, string> PetModelByTier { get; init; } = new(StringComparer.OrdinalIgnoreCase);

    [JsonPropertyName("pet_role")]
    public string PetRole { get; init; } = "phys";

    [JsonPropertyName("s0_tactical_archetype")]
    public string S0TacticalArchetype { get; init; } = string.Empty;

    [JsonPropertyName("pet_element")]
    public string PetElement { get; init; } = string.Empty;

    [JsonPropertyName("pet_alloc_weights")]
    public StatAllocationWeights PetAllocWeights { get; init; } = new();

    /// <summary>
    /// Keyed by tier string like the other two per-tier maps, with each tier giving its own ordered
    /// skill list.
    /// </summary>
    [JsonPropertyName("pet_skills_by_tier")]
    public Dictionary<string, List<string>> PetSkillsByTier { get; init; } = new(StringComparer.OrdinalIgnoreCase);
}
