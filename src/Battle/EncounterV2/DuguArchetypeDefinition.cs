/*
 * Holds one archetype's settings as read from JSON: an identifier, display text, a base kind
 * string and a set of double multipliers for stats, damage taken and seal resistance. Each
 * property maps to a snake_case key through JsonPropertyName, and the init-only setters fix the
 * values once deserialization or an object initializer has set them.
 */
namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// As a record, two definitions compare equal when every property value matches.
/// </summary>
public sealed record DuguArchetypeDefinition
{
    [System.Text.Json.Serialization.JsonPropertyName("archetype_id")]
    public string ArchetypeId { get; init; } = string.Empty;
    [System.Text.Json.Serialization.JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;
    [System.Text.Json.Serialization.JsonPropertyName("description")]
    public string Description { get; init; } = string.Empty;
    /// <summary>
    /// Unlike the text fields above, which fall back to an empty string, this one keeps its own
    /// non-empty default when the key is absent.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("dugu_base_kind")]
    public string DuguBaseKind { get; init; } = "物法";
    /// <summary>
    /// Every multiplier from here down starts at 1.0, so JSON that omits a key yields a factor of
    /// 1.0 rather than 0.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("hp_mult")]
    public double HpMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("damage_mult")]
    public double DamageMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("defense_mult")]
    public double DefenseMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("magic_damage_mult")]
    public double MagicDamageMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("magic_defense_mult")]
    public double MagicDefenseMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("speed_mult")]
    public double SpeedMult { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("dodge_mult")]
    public double DodgeMult { get; init; } = 1.0;
    /// <summary>
    /// The C# names here differ from the shorter JSON keys, so renaming either property must leave
    /// its attribute value untouched.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("phys_damage_taken_mult")]
    public double PhysDamageTakenMultiplier { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("mag_damage_taken_mult")]
    public double MagDamageTakenMultiplier { get; init; } = 1.0;
    [System.Text.Json.Serialization.JsonPropertyName("seal_res_pct")]
    public double SealResPct { get; init; } = 1.0;
}
