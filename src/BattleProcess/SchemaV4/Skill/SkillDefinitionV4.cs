/*
 * Describes one skill as read from and written to JSON: identity, metadata, cost, targeting, named
 * phases and the phase to start in, optional strikes and post effects, transitions, and combo and
 * prerequisite settings. SkillDefinitionV4Registry indexes these by Id and by Metadata.SkillId.
 * Nested objects and lists start as empty instances, so a missing key yields an empty value, not
 * null. The exceptions are the members declared nullable and the string members with no
 * initializer.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.ResourceExp;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>技能 DSL v4.0 顶层结构。</summary>
public class SkillDefinitionV4
{
    /// <summary>
    /// Defaults to "4.0" when the key is absent; nothing here checks the value.
    /// </summary>
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "4.0";

    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("metadata")]
    public SkillMetadata Metadata { get; set; } = new();

    [JsonPropertyName("cost")]
    public SkillCost Cost { get; set; } = new();

    [JsonPropertyName("targeting")]
    public SkillTargeting Targeting { get; set; } = new();

    /// <summary>
    /// Has no initializer, so it stays null when the JSON omits the key.
    /// </summary>
    [JsonPropertyName("initial_phase")]
    public string InitialPhase { get; set; }

    [JsonPropertyName("phases")]
    public List<SkillPhase> Phases { get; set; } = new();

    /// <summary>
    /// Init-only, so it can be set only during deserialization or in an object initializer; null
    /// when absent and left out of output while null.
    /// </summary>
    [JsonPropertyName("strikes")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<SkillStrike>? Strikes { get; init; }

    [JsonPropertyName("post_effects")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<EffectStep>? PostEffects { get; init; }

    [JsonPropertyName("transitions")]
    public List<SkillTransition> Transitions { get; set; } = new();

    [JsonPropertyName("recast_initial_phase")]
    public string RecastInitialPhase { get; set; }

    [JsonPropertyName("allow_infinite_combo")]
    public bool AllowInfiniteCombo { get; set; }

    [JsonPropertyName("combo_no_discount")]
    public bool ComboNoDiscount { get; set; }

    [JsonPropertyName("combo_chance_bonus")]
    public int ComboChanceBonus { get; set; }

    /// <summary>
    /// Left out of output while false, its default.
    /// </summary>
    [JsonPropertyName("forbid_combo")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ForbidCombo { get; set; }

    /// <summary>
    /// Left out of output while 0.0.
    /// </summary>
    [JsonPropertyName("repeat_target_decay")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public double RepeatTargetDecay { get; set; }

    /// <summary>
    /// The 0.5 default applies only when the key is absent; an explicit value, including 0,
    /// replaces it.
    /// </summary>
    [JsonPropertyName("innate_combo_damage_ratio")]
    public double InnateComboDamageRatio { get; set; } = 0.5;

    [JsonPropertyName("affect_entries")]
    public List<AffectEntry> AffectEntries { get; set; } = new();

    /// <summary>
    /// Kept as a string; null when absent and then left out of output.
    /// </summary>
    [JsonPropertyName("innate_combo_chance")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? InnateComboChance { get; set; }

    [JsonPropertyName("ignore_artifacts")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool IgnoreArtifacts { get; set; }

    [JsonPropertyName("is_spell_cast_on_start")]
    public bool IsSpellCastOnStart { get; set; }

    [JsonPropertyName("spell_cast_skill_id")]
    public string SpellCastSkillId { get; set; }

    [JsonPropertyName("prerequisite_status")]
    public string PrerequisiteStatus { get; set; }

    [JsonPropertyName("prerequisite_redirect_skill")]
    public string PrerequisiteRedirectSkill { get; set; }

    /// <summary>
    /// Unlike the other nullable members, this has no ignore condition, so it is written as null
    /// rather than omitted when unset.
    /// </summary>
    [JsonPropertyName("load_skill_bonus")]
    public Dictionary<string, int>? LoadSkillBonus { get; set; }

    [JsonPropertyName("presentation")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public SkillPresentationRef? Presentation { get; init; }
}
