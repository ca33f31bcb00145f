/*
 * Defines immutable records that System.Text.Json fills from snake_case content keys: monster
 * templates, weighted encounter candidates, per-stat multipliers and party-size scaling settings.
 * Every property is init-only, so values are fixed once deserialization ends, and any key missing
 * from the JSON keeps its initializer default. UnitTemplateV2 nests a StatMultiplierVector, and
 * EncounterCandidateWeight refers to a template only through its id string.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// Per-stat multipliers loaded from JSON content. Every multiplier defaults to 1.0, so a
    /// new instance (see Identity) leaves stats unchanged. The damage-taken overrides are
    /// optional and stay null unless authored.
    /// </summary>
    public sealed record StatMultiplierVector
    {
        /// <summary>
        /// One shared instance is enough because the record is immutable; a with-expression yields
        /// a changed copy and leaves this one untouched.
        /// </summary>
        public static readonly StatMultiplierVector Identity = new();

        [JsonPropertyName("hp_mult")]
        public double HpMult { get; init; } = 1.0;

        [JsonPropertyName("mp_mult")]
        public double MpMult { get; init; } = 1.0;

        [JsonPropertyName("damage_mult")]
        public double DamageMult { get; init; } = 1.0;

        [JsonPropertyName("defense_mult")]
        public double DefenseMult { get; init; } = 1.0;

        [JsonPropertyName("magic_damage_mult")]
        public double MagicDamageMult { get; init; } = 1.0;

        [JsonPropertyName("magic_defense_mult")]
        public double MagicDefenseMult { get; init; } = 1.0;

        [JsonPropertyName("speed_mult")]
        public double SpeedMult { get; init; } = 1.0;

        /// <summary>
        /// Null marks a value that was never authored, so it can be told apart from any number,
        /// including 1.0.
        /// </summary>
        [JsonPropertyName("phys_damage_taken_mult_override")]
        public double? PhysDamageTakenMultOverride { get; init; }

        [JsonPropertyName("mag_damage_taken_mult_override")]
        public double? MagDamageTakenMultOverride { get; init; }
    }

    /// <summary>
    /// Monster template as authored in the unit template content. One entry per monster.
    /// </summary>
    public sealed record UnitTemplateV2
    {
        [JsonPropertyName("unit_template_id")]
        public string UnitTemplateId { get; init; } = string.Empty;

        [JsonPropertyName("display_name")]
        public string DisplayName { get; init; } = string.Empty;

        [JsonPropertyName("model_id")]
        public string ModelId { get; init; } = "大海龟";

        [JsonPropertyName("archetype_id")]
        public string ArchetypeId { get; init; } = "high_phys";

        [JsonPropertyName("element")]
        public string Element { get; init; } = string.Empty;

        /// <summary>
        /// When skill_ids is absent, each instance gets its own new empty list. Init only fixes the
        /// reference, so the list's contents can still be changed later.
        /// </summary>
        [JsonPropertyName("skill_ids")]
        public List<string> SkillIds { get; init; } = new();

        [JsonPropertyName("gambit_profile_id")]
        public string GambitProfileId { get; init; } = "default_phys";

        /// <summary>
        /// When unit_multipliers is absent, the template points at the shared Identity instance
        /// rather than a new copy.
        /// </summary>
        [JsonPropertyName("unit_multipliers")]
        public StatMultiplierVector UnitMultipliers { get; init; } = StatMultiplierVector.Identity;

        [JsonPropertyName("catchable")]
        public bool Catchable { get; init; }

        /// <summary>
        /// An absent pet_template_id becomes 0, just as an absent catchable key leaves Catchable
        /// false.
        /// </summary>
        [JsonPropertyName("pet_template_id")]
        public int PetTemplateId { get; init; }

        [JsonPropertyName("variant")]
        public string Variant { get; init; } = "野怪";

        [JsonPropertyName("is_mutated")]
        public bool IsMutated { get; init; }
    }

    /// <summary>
    /// One weighted candidate for a monster slot in an encounter.
    /// </summary>
    public sealed record EncounterCandidateWeight
    {
        [JsonPropertyName("unit_template_id")]
        public string UnitTemplateId { get; init; } = string.Empty;

        /// <summary>
        /// An omitted weight becomes 100, not 0.
        /// </summary>
        [JsonPropertyName("weight")]
        public int Weight { get; init; } = 100;

        /// <summary>
        /// This stays null unless the content supplies a role.
        /// </summary>
        [JsonPropertyName("override_role")]
        public SlotRole? OverrideRole { get; init; }

        [JsonPropertyName("display_name_override")]
        public string? DisplayNameOverride { get; init; }
    }

    /// <summary>
    /// PartySize multiplier scaling rule. Default values:
    ///   * PerExtraPlayerHpBonusPct      = 0.08
    ///   * PerExtraPlayerDamageBonusPct  = 0.04
    ///   * BaseMinionSlotsAtSolo         = 4
    ///   * ExtraSlotsPerPlayer           = 2
    /// </summary>
    public sealed record PartySizeScalingRule
    {
        [JsonPropertyName("per_extra_player_hp_bonus_pct")]
        public double PerExtraPlayerHpBonusPct { get; init; } = 0.08;

        [JsonPropertyName("per_extra_player_damage_bonus_pct")]
        public double PerExtraPlayerDamageBonusPct { get; init; } = 0.04;

        /// <summary>
        /// The slot counts are plain ints with no bounds check, so zero or negative values pass
        /// through deserialization unchanged.
        /// </summary>
        [JsonPropertyName("base_minion_slots_at_solo")]
        public int BaseMinionSlotsAtSolo { get; init; } = 4;

        [JsonPropertyName("extra_slots_per_player")]
        public int ExtraSlotsPerPlayer { get; init; } = 2;
    }
}
