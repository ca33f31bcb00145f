/*
 * Defines the string ids of the mechanism affixes and a record holding one affix's targeting
 * filters and tuning numbers, read from and written to JSON through System.Text.Json snake_case
 * property names. Every property has an initializer, so a key missing from the JSON keeps its
 * default. TargetRole and TrueBodySlotIndex are nullable and default to null. A single record type
 * holds the tuning fields of every affix kind side by side.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// Mechanism affix ids.
/// </summary>
public static class MechanismAffixIds
{
    /// <summary>
    /// Each constant is the snake_case text that an affix_id value in JSON would carry.
    /// </summary>
    public const string MinionShieldAndDeathBacklash = "minion_shield_and_death_backlash";
    public const string TrueBodyKillWin = "true_body_kill_win";
    public const string ObsessionTalkAndDefendUnarmor = "obsession_talk_and_defend_unarmor";
    public const string TwinSymbiosisRevive = "twin_symbiosis_revive";
    public const string OddEvenMirrorShift = "odd_even_mirror_shift";
    public const string FeedFoodStuffedStun = "feed_food_stuffed_stun";
    public const string EscapeAtTurnEndBonus = "escape_at_turn_end_bonus";
    public const string PaperDollFireThunderChain = "paper_doll_fire_thunder_chain";

    /// <summary>
    /// Lists the eight constants in declaration order; a new id constant must also be added here to
    /// appear in All.
    /// </summary>
    public static readonly IReadOnlyList<string> All =
    [
        MinionShieldAndDeathBacklash,
        TrueBodyKillWin,
        ObsessionTalkAndDefendUnarmor,
        TwinSymbiosisRevive,
        OddEvenMirrorShift,
        FeedFoodStuffedStun,
        EscapeAtTurnEndBonus,
        PaperDollFireThunderChain,
    ];
}

/// <summary>
/// Mechanism affix configuration: targeting and tuning values.
/// </summary>
public sealed record MechanismAffixConfig
{
    /// <summary>
    /// Defaults to an empty string, which matches none of the MechanismAffixIds values.
    /// </summary>
    [JsonPropertyName("affix_id")]
    public string AffixId { get; init; } = string.Empty;

    /// <summary>
    /// Null when the key is absent, so "no role filter" stays distinct from any SlotRole value.
    /// </summary>
    [JsonPropertyName("target_role")]
    public SlotRole? TargetRole { get; init; }

    /// <summary>
    /// The three target lists start empty when their keys are absent, not null.
    /// </summary>
    [JsonPropertyName("target_slot_indices")]
    public List<int> TargetSlotIndices { get; init; } = new();

    [JsonPropertyName("target_unit_template_ids")]
    public List<string> TargetUnitTemplateIds { get; init; } = new();

    [JsonPropertyName("target_archetype_ids")]
    public List<string> TargetArchetypeIds { get; init; } = new();

    /// <summary>
    /// Tuning doubles such as this 0.15 and the 0.90 cap below are written as fractions of 1, not
    /// whole percents.
    /// </summary>
    [JsonPropertyName("damage_reduction_per_minion_pct")]
    public double DamageReductionPerMinionPct { get; init; } = 0.15;

    [JsonPropertyName("damage_reduction_cap_pct")]
    public double DamageReductionCapPct { get; init; } = 0.90;

    [JsonPropertyName("death_backlash_max_hp_pct")]
    public double DeathBacklashMaxHpPct { get; init; } = 0.12;

    /// <summary>
    /// Nullable, so an absent key gives null rather than slot 0.
    /// </summary>
    [JsonPropertyName("true_body_slot_index")]
    public int? TrueBodySlotIndex { get; init; }

    [JsonPropertyName("bubble_text")]
    public string BubbleText { get; init; } = string.Empty;

    /// <summary>First round from which stacking counts. Default 2 → stack counter starts on turn 2.</summary>
    [JsonPropertyName("stack_start_round")]
    public int StackStartRound { get; init; } = 2;

    /// <summary>
    /// The default of 0.25 is a fraction, like the other double tuning values.
    /// </summary>
    [JsonPropertyName("stack_damage_bonus_per_turn_pct")]
    public double StackDamageBonusPerTurnPct { get; init; } = 0.25;

    [JsonPropertyName("unarmor_defense_reduction_pct")]
    public double UnarmorDefenseReductionPct { get; init; } = 0.50;

    [JsonPropertyName("symbiosis_revive_hp_ratio")]
    public double SymbiosisReviveHpRatio { get; init; } = 0.60;

    [JsonPropertyName("odd_phys_dr_pct")]
    public double OddPhysDrPct { get; init; } = 0.70;

    [JsonPropertyName("odd_phys_reflect_pct")]
    public double OddPhysReflectPct { get; init; } = 0.30;

    [JsonPropertyName("odd_magic_vuln_pct")]
    public double OddMagicVulnPct { get; init; } = 0.40;

    [JsonPropertyName("even_phys_vuln_pct")]
    public double EvenPhysVulnPct { get; init; } = 0.40;

    [JsonPropertyName("opening_dr_pct")]
    public double OpeningDrPct { get; init; } = 0.50;

    [JsonPropertyName("stun_turns")]
    public int StunTurns { get; init; } = 2;

    [JsonPropertyName("stuffed_vuln_multiplier")]
    public double StuffedVulnMultiplier { get; init; } = 2.0;

    [JsonPropertyName("accepted_item_names")]
    public List<string> AcceptedItemNames { get; init; } = new();

    [JsonPropertyName("escape_round")]
    public int EscapeRound { get; init; } = 3;

    /// <summary>
    /// Unlike the fractional doubles, this is an int whose default is 50.
    /// </summary>
    [JsonPropertyName("paper_doll_dodge_bonus_pct")]
    public int PaperDollDodgeBonusPct { get; init; } = 50;

    [JsonPropertyName("phys_share_ratio")]
    public double PhysShareRatio { get; init; } = 0.8;

    /// <summary>
    /// The default of 0.25 is a fraction of 1.
    /// </summary>
    [JsonPropertyName("chain_explosion_boss_max_hp_pct")]
    public double ChainExplosionBossMaxHpPct { get; init; } = 0.25;
}
