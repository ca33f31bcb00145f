/*
 * Immutable records that System.Text.Json fills from snake_case JSON keys to describe a content
 * roster. A definition holds variants and a formation pool of strings. Each variant carries an
 * optional Predicate condition, an integer weight, nested member lists and optional named boolean
 * flags.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace Lordemex.SharedLogic.ContentProcess
{

    /// <summary>
    /// When a JSON key is absent, the parameter's default is used, so only the first three fields
    /// must be present.
    /// </summary>
    public sealed record ContentRosterMember(
        [property: JsonPropertyName("source_enemy_id")] int SourceEnemyId,
        [property: JsonPropertyName("encounter_id")] string EncounterId,
        [property: JsonPropertyName("slot")] int Slot,
        [property: JsonPropertyName("no_action")] bool NoAction = false,
        [property: JsonPropertyName("name")] string? Name = null,
        [property: JsonPropertyName("model_pool")] List<string>? ModelPool = null,
        [property: JsonPropertyName("level_percent")] int? LevelPercent = null,
        [property: JsonPropertyName("fixed_level")] int? FixedLevel = null);

    /// <summary>
    /// Slots nests two levels, with each outer entry being its own list of members.
    /// </summary>
    public sealed record ContentRosterVariant(
        [property: JsonPropertyName("condition")] Predicate? Condition,
        [property: JsonPropertyName("weight")] int Weight,
        [property: JsonPropertyName("slots")] List<List<ContentRosterMember>> Slots,
        [property: JsonPropertyName("initial_flags")] Dictionary<string, bool>? InitialFlags);

    /// <summary>
    /// PartyScope falls back to null when its key is omitted.
    /// </summary>
    public sealed record ContentRosterDefinition(
        [property: JsonPropertyName("variants")] List<ContentRosterVariant> Variants,
        [property: JsonPropertyName("formation_pool")] List<string> FormationPool,
        [property: JsonPropertyName("party_scope")] string? PartyScope = null);
}
