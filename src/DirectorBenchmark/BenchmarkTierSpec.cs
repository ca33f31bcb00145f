/*
 * Holds one tier's tuning values as an immutable record that System.Text.Json fills from
 * snake_case keys, mapped by JsonPropertyName rather than by the C# property names. Every property
 * is init-only, so values are fixed once deserialization or an object initializer finishes. A key
 * missing from the input keeps the initializer value, or the type default (0, false, null) where
 * none is written. Record equality compares members by value, but SpecialEffects is a List
 * compared by reference, so two specs holding equal but separate lists are not equal.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    /// <summary>
    /// Tier spec used by the benchmark synthesizer.
    /// </summary>
    public sealed record BenchmarkTierSpec
    {
        /// <summary>
        /// Defaults to an empty string instead of null, so a spec read without this key still
        /// yields a non-null TierKey.
        /// </summary>
        [JsonPropertyName("tier_key")] public string TierKey { get; init; } = string.Empty;
        [JsonPropertyName("score")] public int Score { get; init; }
        [JsonPropertyName("label_zh")] public string LabelZh { get; init; } = string.Empty;
        [JsonPropertyName("description_zh")] public string DescriptionZh { get; init; } = string.Empty;
        [JsonPropertyName("equip_channel")] public string EquipChannel { get; init; } = string.Empty;
        /// <summary>
        /// The nullable members let a missing or null value stay distinct from an explicit zero.
        /// Non-nullable ones such as GemOffsetFromCap cannot tell an absent key from 0.
        /// </summary>
        [JsonPropertyName("equip_bracket_offset")] public int? EquipBracketOffset { get; init; }
        /// <summary>
        /// Defaults to 1.0, so a multiplier left unset does not change the value it multiplies.
        /// </summary>
        [JsonPropertyName("equip_quality_mult")] public double EquipQualityMult { get; init; } = 1.0;
        [JsonPropertyName("baseline_equip_mult")] public double? BaselineEquipMult { get; init; }
        /// <summary>
        /// Any string is accepted here with no check against known modes. An absent key gives
        /// "ratio_of_cap".
        /// </summary>
        [JsonPropertyName("gem_grade_mode")] public string GemGradeMode { get; init; } = "ratio_of_cap";
        /// <summary>
        /// GemRatio falls back to 0.67 when omitted, while ArmorGemRatio has no default and stays
        /// null.
        /// </summary>
        [JsonPropertyName("gem_ratio")] public double GemRatio { get; init; } = 0.67;
        [JsonPropertyName("armor_gem_ratio")] public double? ArmorGemRatio { get; init; }
        [JsonPropertyName("gem_offset_from_cap")] public int GemOffsetFromCap { get; init; }
        [JsonPropertyName("gem_cap_bonus")] public int? GemCapBonus { get; init; }
        [JsonPropertyName("has_jingzhi_effect")] public bool HasJingZhiEffect { get; init; }
        /// <summary>
        /// Initialized to a new empty list, so a spec without this key can be enumerated without a
        /// null check.
        /// </summary>
        [JsonPropertyName("special_effects")] public List<string> SpecialEffects { get; init; } = new();
        [JsonPropertyName("green_primary_mult")] public double? GreenPrimaryMult { get; init; }
        [JsonPropertyName("green_secondary_mult")] public double? GreenSecondaryMult { get; init; }
        /// <summary>
        /// Defaults to 0.45 when absent. The nullable CultivationOffsetFromCap beside it stays null
        /// unless given.
        /// </summary>
        [JsonPropertyName("cultivation_ratio")] public double CultivationRatio { get; init; } = 0.45;
        [JsonPropertyName("cultivation_offset_from_cap")] public int? CultivationOffsetFromCap { get; init; }
        /// <summary>
        /// A three-state flag: true, false, or null when the input leaves it unset.
        /// </summary>
        [JsonPropertyName("apply_layer21_equip_effects")] public bool? ApplyLayer21EquipEffects { get; init; }
        [JsonPropertyName("skill_level_delta")] public int SkillLevelDelta { get; init; }
        [JsonPropertyName("strengthen_skill_ratio")] public double StrengthenSkillRatio { get; init; } = 0.35;
        [JsonPropertyName("lingshi_grade")] public int LingShiGrade { get; init; }
        [JsonPropertyName("potential_bonus_mult")] public double PotentialBonusMult { get; init; }
        /// <summary>
        /// The default "red_6" and PetSkillCount's default of 6 are separate values. Nothing in
        /// this record keeps them consistent when only one is supplied.
        /// </summary>
        [JsonPropertyName("pet_skill_tier")] public string PetSkillTier { get; init; } = "red_6";
        [JsonPropertyName("pet_skill_count")] public int PetSkillCount { get; init; } = 6;
        [JsonPropertyName("pet_growth_factor")] public double PetGrowthFactor { get; init; } = 1.0;
        [JsonPropertyName("pet_potential_mult")] public double PetPotentialMult { get; init; } = 1.0;
        [JsonPropertyName("pet_base_atk_aptitude")] public int? PetBaseAtkAptitude { get; init; }
        [JsonPropertyName("pet_base_mag_aptitude")] public int? PetBaseMagAptitude { get; init; }
        [JsonPropertyName("pet_base_hp_aptitude")] public int? PetBaseHpAptitude { get; init; }
        [JsonPropertyName("pet_base_def_aptitude")] public int? PetBaseDefAptitude { get; init; }
        [JsonPropertyName("pet_base_spd_aptitude")] public int? PetBaseSpdAptitude { get; init; }
        [JsonPropertyName("pet_base_growth")] public double? PetBaseGrowth { get; init; }
        [JsonPropertyName("pet_scale_aptitude_by_level")] public bool? PetScaleAptitudeByLevel { get; init; }
        /// <summary>
        /// Unlike the other multipliers that default to 1.0, this one falls back to 0.65.
        /// </summary>
        [JsonPropertyName("pet_equip_mult")] public double PetEquipMult { get; init; } = 0.65;
        [JsonPropertyName("output_gem_target_grade")] public int OutputGemTargetGrade { get; init; }
        [JsonPropertyName("armor_gem_target_grade")] public int ArmorGemTargetGrade { get; init; }
        [JsonPropertyName("has_no_level_limit_effect")] public bool HasNoLevelLimitEffect { get; init; }
        [JsonPropertyName("double_plus_max_per_piece")] public int DoublePlusMaxPerPiece { get; init; }
        /// <summary>
        /// Defaults to 2 even though DoublePlusMaxPerPiece defaults to 0, so a spec omitting both
        /// carries a count of 2 with a zero per-piece maximum.
        /// </summary>
        [JsonPropertyName("double_plus_piece_count")] public int DoublePlusPieceCount { get; init; } = 2;
        [JsonPropertyName("equip_set_pieces")] public int EquipSetPieces { get; init; }
        /// <summary>
        /// A plain string tag whose default is the literal text "none", not null or empty.
        /// </summary>
        [JsonPropertyName("equip_set_tier_tag")] public string EquipSetTierTag { get; init; } = "none";
        [JsonPropertyName("equip_special_skill_count")] public int EquipSpecialSkillCount { get; init; }
        [JsonPropertyName("has_anger_belt")] public bool HasAngerBelt { get; init; }
        [JsonPropertyName("lingshi_extra_lines")] public int LingShiExtraLines { get; init; }
        [JsonPropertyName("zhonglingshi_grade")] public int ZhongLingShiGrade { get; init; }
        [JsonPropertyName("has_yupo")] public bool HasYuPo { get; init; }
        [JsonPropertyName("yupo_extra_lines")] public int YuPoExtraLines { get; init; }
        [JsonPropertyName("yupo_value_ratio")] public double YuPoValueRatio { get; init; }
        [JsonPropertyName("mount_initial_growth")] public double MountInitialGrowth { get; init; }
        [JsonPropertyName("mount_post_natal_growth")] public double MountPostNatalGrowth { get; init; }
        [JsonPropertyName("mount_ornament_realm")] public int MountOrnamentRealm { get; init; }
        /// <summary>
        /// Defaults to "normal". Like the other string selectors, any text is accepted.
        /// </summary>
        [JsonPropertyName("pet_rarity_tier")] public string PetRarityTier { get; init; } = "normal";
        [JsonPropertyName("pet_super_skill_cap")] public int PetSuperSkillCap { get; init; }
        [JsonPropertyName("pet_special_skill_count")] public int PetSpecialSkillCount { get; init; }
        [JsonPropertyName("pet_inner_pill_level")] public int PetInnerPillLevel { get; init; }
        /// <summary>
        /// The trailing pet integers all default to 0 when their keys are absent.
        /// </summary>
        [JsonPropertyName("pet_inner_pill_count")] public int PetInnerPillCount { get; init; }
    }
}
