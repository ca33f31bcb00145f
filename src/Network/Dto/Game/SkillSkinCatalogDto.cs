/*
 * Request and response shapes for a skill-skin catalog. The response lists skin sets, each set
 * lists skills, and each skill carries a preview animation built from ordered layers that point to
 * assets by SHA-256 and give tick ranges and frame tracks. Alongside the catalog the response
 * reports which sets are unlocked, which skills are learned, the skill icons and the current equip
 * mapping. SetSkillSkinEquipRequestDto changes one entry of that mapping for a character.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class SkillCatalogRequestDto
    {
        /// <summary>
        /// Nullable, so a client that has no cached catalog can leave it out.
        /// </summary>
        [JsonPropertyName("client_hash")]
        public string? ClientHash { get; set; }
    }

    public sealed class GetSkillSkinCatalogRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }
    }

    public sealed class SkillSkinPreviewLayerDto
    {
        /// <summary>
        /// Z gives the layer's stacking order within a preview.
        /// </summary>
        [JsonPropertyName("z")]
        public int Z { get; set; }

        /// <summary>
        /// The layer's image asset is referenced by this content hash, not by a path.
        /// </summary>
        [JsonPropertyName("sha256")]
        public string Sha256 { get; set; } = "";

        /// <summary>
        /// Defaults to "SP" and "mix", so a layer sent without format or blend still has values.
        /// </summary>
        [JsonPropertyName("format")]
        public string Format { get; set; } = "SP";

        [JsonPropertyName("blend")]
        public string Blend { get; set; } = "mix";

        [JsonPropertyName("start_tick")]
        public int StartTick { get; set; }

        [JsonPropertyName("end_tick")]
        public int EndTick { get; set; }

        /// <summary>
        /// A double, so the per-image tick step can be fractional, for example 1.5 ticks per frame.
        /// </summary>
        [JsonPropertyName("img_tick")]
        public double ImgTick { get; set; }

        /// <summary>
        /// FrameIndices, TrackX and TrackY are independent lists, and nothing in this class ties
        /// their lengths together.
        /// </summary>
        [JsonPropertyName("frame_indices")]
        public List<int> FrameIndices { get; set; } = new();

        [JsonPropertyName("track_x")]
        public List<int> TrackX { get; set; } = new();

        [JsonPropertyName("track_y")]
        public List<int> TrackY { get; set; } = new();
    }

    public sealed class SkillSkinPreviewDto
    {
        /// <summary>
        /// Total preview length in ticks. Each layer plays only within its own StartTick to EndTick
        /// window.
        /// </summary>
        [JsonPropertyName("duration_ticks")]
        public int DurationTicks { get; set; }

        [JsonPropertyName("origin_x")]
        public int OriginX { get; set; }

        [JsonPropertyName("origin_y")]
        public int OriginY { get; set; }

        [JsonPropertyName("sound_key")]
        public string SoundKey { get; set; } = "";

        [JsonPropertyName("layers")]
        public List<SkillSkinPreviewLayerDto> Layers { get; set; } = new();
    }

    public sealed class SkillSkinSkillDto
    {
        [JsonPropertyName("rule_skill_id")]
        public string RuleSkillId { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("school")]
        public string School { get; set; } = "";

        [JsonPropertyName("is_stunt")]
        public bool IsStunt { get; set; }

        /// <summary>
        /// An int id kept next to the string RuleSkillId.
        /// </summary>
        [JsonPropertyName("base_mid")]
        public int BaseMid { get; set; }

        [JsonPropertyName("preview")]
        public SkillSkinPreviewDto Preview { get; set; } = new();

        [JsonPropertyName("recipe_id")]
        public string RecipeId { get; set; } = "";
    }

    public sealed class SkillSkinSetDto
    {
        [JsonPropertyName("set_id")]
        public string SetId { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("icon_sha256")]
        public string IconSha256 { get; set; } = "";

        [JsonPropertyName("icon_format")]
        public string IconFormat { get; set; } = "";

        [JsonPropertyName("skills")]
        public List<SkillSkinSkillDto> Skills { get; set; } = new();
    }

    public sealed class GetSkillSkinCatalogResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string? Reason { get; set; }

        /// <summary>
        /// Keyed by string, so the client looks assets up by name.
        /// </summary>
        [JsonPropertyName("ui_assets")]
        public Dictionary<string, SkillSkinUiAssetDto> UiAssets { get; set; } = new();

        [JsonPropertyName("sets")]
        public List<SkillSkinSetDto> Sets { get; set; } = new();

        /// <summary>
        /// UnlockedSets and LearnedSkillIds are plain string lists, so a membership check scans the
        /// list.
        /// </summary>
        [JsonPropertyName("unlocked_sets")]
        public List<string> UnlockedSets { get; set; } = new();

        [JsonPropertyName("learned_skill_ids")]
        public List<string> LearnedSkillIds { get; set; } = new();

        [JsonPropertyName("skill_icons")]
        public Dictionary<string, int> SkillIcons { get; set; } = new();

        /// <summary>
        /// A string-to-string map from skill to set, holding at most one set per key.
        /// </summary>
        [JsonPropertyName("equipped")]
        public Dictionary<string, string> Equipped { get; set; } = new();
    }

    public sealed class SetSkillSkinEquipRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("skill_id")]
        public string SkillId { get; set; } = "";

        /// <summary>
        /// Nullable, unlike SkillId, so a request can name a skill without naming a set.
        /// </summary>
        [JsonPropertyName("set_id")]
        public string? SetId { get; set; }
    }
}
