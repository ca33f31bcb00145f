/*
 * Cosmetic metadata for a summon: boolean capability flags, a scheme count, an optional category
 * override, and optional lists of star-stage, mengying and child jinyi options.
 * SummonStarStageOptionDto describes one star level's shape, body kind, actions and color recipes.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class SummonCosmeticMetaDto
    {
        /// <summary>
        /// HasAvatar and CanRenderCodex default to true, so they read as true when their keys are
        /// absent. The other bools default to false.
        /// </summary>
        [JsonPropertyName("has_avatar")]
        public bool HasAvatar { get; set; } = true;
        [JsonPropertyName("can_render_codex")]
        public bool CanRenderCodex { get; set; } = true;
        [JsonPropertyName("is_child")]
        public bool IsChild { get; set; }
        [JsonPropertyName("has_star_stages")]
        public bool HasStarStages { get; set; }
        /// <summary>
        /// WhenWritingNull leaves a null value out of the output entirely. On reading, a missing
        /// key leaves the property null, so these optional fields round-trip as absent.
        /// </summary>
        [JsonPropertyName("category_override"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string CategoryOverride { get; set; }
        [JsonPropertyName("star_options"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<SummonStarStageOptionDto> StarOptions { get; set; }
        [JsonPropertyName("scheme_count")]
        public int SchemeCount { get; set; }
        [JsonPropertyName("has_ornament_origin")]
        public bool HasOrnamentOrigin { get; set; }
        [JsonPropertyName("has_ornament_jinjie")]
        public bool HasOrnamentJinjie { get; set; }
        [JsonPropertyName("mengying_options"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<SummonMengyingOptionDto> MengyingOptions { get; set; }
        [JsonPropertyName("child_jinyi_options"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ChildJinyiOptionDto> ChildJinyiOptions { get; set; }
    }

    /// <summary>
    /// One entry in StarOptions, keyed by StarLevel.
    /// </summary>
    public sealed class SummonStarStageOptionDto
    {
        [JsonPropertyName("star_level")]
        public int StarLevel { get; set; }
        [JsonPropertyName("shape")]
        public int Shape { get; set; }
        [JsonPropertyName("body_kind")]
        public string BodyKind { get; set; } = string.Empty;
        /// <summary>
        /// Both arrays start as shared empty arrays, so they are non-null when the keys are absent.
        /// An explicit JSON null would still set them to null.
        /// </summary>
        [JsonPropertyName("actions")]
        public string[] Actions { get; set; } = Array.Empty<string>();
        [JsonPropertyName("color_recipes")]
        public int[] ColorRecipes { get; set; } = Array.Empty<int>();
    }
}
