/*
 * Defines the JSON-bound shapes for skill damage and effect scripts: a damage spec made of formula
 * strings plus numeric and flag options, a recursive effect-step node, and a set of fixed-damage
 * terms. System.Text.Json maps each snake_case key onto its property through JsonPropertyName.
 * Keys left out of the JSON keep the initializer values, so an empty object gives a "physical"
 * spec with BaseCoef 1.2, crit multipliers of 2.0 and Jitter on. Formulas are kept as raw text and
 * are not parsed here. FixedSpec and MagicSpec hold nested sub-specs that stay null unless the
 * JSON supplies them.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>
    /// The formula-string properties up to ResultCorrection have no initializers, so an absent key
    /// leaves null. Every property after them carries an explicit default.
    /// </summary>
    public class DamageFormulaSpec
    {
        [JsonPropertyName("flat_formula")]
        public string? FlatFormula { get; set; }

        [JsonPropertyName("atk_extended")]
        public string? AtkExtended { get; set; }

        [JsonPropertyName("def_extended")]
        public string? DefExtended { get; set; }

        [JsonPropertyName("result_pct")]
        public string? ResultPct { get; set; }

        [JsonPropertyName("cultivation_coef")]
        public string? CultivationCoef { get; set; }

        [JsonPropertyName("cultivation_flat")]
        public string? CultivationFlat { get; set; }

        [JsonPropertyName("result_correction")]
        public string? ResultCorrection { get; set; }
        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "physical";
        /// <summary>
        /// IsFixed and FixedSpec are separate properties, and nothing in this class ties the flag
        /// to the sub-spec being present.
        /// </summary>
        [JsonPropertyName("is_fixed")]
        public bool IsFixed { get; set; } = false;
        [JsonPropertyName("fixed_spec")]
        public FixedDamageFormulaSpec? FixedSpec { get; set; } = null;
        [JsonPropertyName("magic_spec")]
        public MagicDamageFormulaSpec? MagicSpec { get; set; } = null;
        /// <summary>
        /// Default base coefficient when the JSON omits "base_coef".
        /// </summary>
        [JsonPropertyName("base_coef")]
        public double BaseCoef { get; set; } = 1.2;
        [JsonPropertyName("physical_crit_cap")]
        public float PhysicalCritCap { get; set; } = 1.0f;
        [JsonPropertyName("physical_crit_multiplier")]
        public float PhysicalCritMultiplier { get; set; } = 2.0f;
        [JsonPropertyName("spell_crit_cap")]
        public float SpellCritCap { get; set; } = 1.00f;
        [JsonPropertyName("spell_crit_multiplier")]
        public float SpellCritMultiplier { get; set; } = 2.0f;
        [JsonPropertyName("jitter")]
        public bool Jitter { get; set; } = true;
        [JsonPropertyName("enable_crit")]
        public bool EnableCrit { get; set; } = false;
        /// <summary>
        /// Nullable, so an absent "crit_rate_percent" (null) can be told apart from an explicit 0.
        /// CritRateBonus below is a plain int that falls back to 0.
        /// </summary>
        [JsonPropertyName("crit_rate_percent")]
        public int? CritRatePercent { get; set; }
        [JsonPropertyName("crit_rate_bonus")]
        public int CritRateBonus { get; set; } = 0;
        [JsonPropertyName("dodgeable")]
        public bool Dodgeable { get; set; } = false;
        [JsonPropertyName("element")]
        public string? Element { get; set; } = null;
        /// <summary>
        /// Bound to the JSON key "source_category", not "category", even though the property is
        /// named Category.
        /// </summary>
        [JsonPropertyName("source_category")]
        public string? Category { get; set; } = null;
        [JsonPropertyName("drain_mp_ratio")]
        public double DrainMpRatio { get; set; } = 0.0;
        /// <summary>
        /// Defaults to 1.0, while the ratio fields around it default to 0.0.
        /// </summary>
        [JsonPropertyName("crit_rate_mult")]
        public double CritRateMult { get; set; } = 1.0;
        [JsonPropertyName("max_hp_wound_ratio")]
        public double MaxHpWoundRatio { get; set; } = 0.0;
        [JsonPropertyName("max_hp_wound_counter_element")]
        public string? MaxHpWoundCounterElement { get; set; } = null;
        [JsonPropertyName("add_mp_formula")]
        public string? AddMpFormula { get; set; } = null;
        [JsonPropertyName("extra_hp_loss_formula")]
        public string? ExtraHpLossFormula { get; set; } = null;
        [JsonPropertyName("spell_lifesteal_ratio")]
        public double SpellLifestealRatio { get; set; } = 0.0;
    }

    /// <summary>
    /// One node of an effect script. Then, Else and Effects each hold child EffectStep lists, so
    /// steps nest into a tree of any depth.
    /// </summary>
    public class EffectStep
    {
        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;
        [JsonPropertyName("target")]
        public string? Target { get; set; }
        /// <summary>
        /// Each parameter value stays an unconverted JsonElement, so whoever reads a key decides
        /// its type.
        /// </summary>
        [JsonPropertyName("params")]
        public Dictionary<string, System.Text.Json.JsonElement>? Params { get; set; }
        /// <summary>
        /// JsonIgnore keeps Author out of both reading and writing. After deserialization it holds
        /// default(EffectAuthor) until code assigns it.
        /// </summary>
        [JsonIgnore]
        public EffectAuthor Author { get; set; }
        [JsonPropertyName("guard")]
        public string? Guard { get; set; }
        [JsonPropertyName("then")]
        public List<EffectStep>? Then { get; set; }
        [JsonPropertyName("else")]
        public List<EffectStep>? Else { get; set; }
        [JsonPropertyName("effects")]
        public List<EffectStep>? Effects { get; set; }
        [JsonPropertyName("bind_to_lifecycle")]
        public string? BindToLifecycle { get; set; }
        [JsonPropertyName("register_lifecycle")]
        public string? RegisterLifecycle { get; set; }
        /// <summary>
        /// The "_comment" key in data files is bound here rather than being dropped during
        /// deserialization.
        /// </summary>
        [JsonPropertyName("_comment")]
        public string? Comment { get; set; }
    }

    /// <summary>
    /// No JsonPropertyName attributes here, so keys bind by property name, such as
    /// "SkillPolynomial". Matching is case-sensitive unless the caller's serializer options turn on
    /// case-insensitive names.
    /// </summary>
    public class FixedDamageFormulaSpec
    {
        public string? SkillPolynomial { get; set; }
        public string? SkillPolynomial2 { get; set; }
        public string? EquipAllDamageTerm { get; set; }
        public string? EquipWeaponDamageTerm { get; set; }
        public string? AttributeTerm { get; set; }
        public string? LingShiFixedTerm { get; set; }
        public string? RuneFixedTerm { get; set; }
        public string? ExtraBaseTerm { get; set; }
        public string? FormationCoef { get; set; }
        public string? SplitCoef { get; set; }
        public string? CultivationCoef { get; set; }
        public string? CultivationFlatAdd { get; set; }
        public string? PointSelectAdd { get; set; }
        public string? ExtraFlatAdd { get; set; }
    }
}
