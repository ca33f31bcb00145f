/*
 * Holds encounter seed data for JSON serialization: a version tag, named numeric tuning knobs, and
 * lists of unit templates, lineups and encounter definitions, each bound to a snake_case property
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

public sealed record EncounterV2SeedBundle
{
    [JsonPropertyName("version")] public string Version { get; init; } = "v1.0.0";
    /// <summary>
    /// The default dictionary compares keys ignoring case, so a lookup of "Global_Monster_HP_Mult"
    /// finds the first entry.
    /// </summary>
    [JsonPropertyName("knobs")] public Dictionary<string, double> Knobs { get; init; } = new(StringComparer.OrdinalIgnoreCase)
    {
        ["global_monster_hp_mult"] = 1.0,
        ["global_monster_damage_mult"] = 1.0,
        ["global_monster_speed_mult"] = 1.0,
        ["global_monster_defense_mult"] = 1.0,
        ["fengyao_child_spawn_chance"] = 0.05,
    };
    [JsonPropertyName("unit_templates")] public List<UnitTemplateV2> UnitTemplates { get; init; } = new();
    [JsonPropertyName("lineups")] public List<EncounterLineupTemplateV2> Lineups { get; init; } = new();
    [JsonPropertyName("encounters")] public List<EncounterDefV2> Encounters { get; init; } = new();
}
