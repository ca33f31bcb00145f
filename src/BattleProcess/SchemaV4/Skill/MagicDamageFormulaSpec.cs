/*
 * Holds the magic-damage formula terms as JSON-bound strings, one per term, each null when its
 * snake_case key is absent. DamageFormulaSpec.MagicSpec carries an instance of it.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    public class MagicDamageFormulaSpec
    {
        [JsonPropertyName("skill_term")]
        public string? SkillTerm { get; set; }

        [JsonPropertyName("magic_coef")]
        public string? MagicCoef { get; set; }

        [JsonPropertyName("overall_coef")]
        public string? OverallCoef { get; set; }

        [JsonPropertyName("split_coef")]
        public string? SplitCoef { get; set; }

        [JsonPropertyName("tier_coef")]
        public string? TierCoef { get; set; }

        [JsonPropertyName("extra_flat_add")]
        public string? ExtraFlatAdd { get; set; }

        [JsonPropertyName("final_mult")]
        public string? FinalMult { get; set; }
    }
}
