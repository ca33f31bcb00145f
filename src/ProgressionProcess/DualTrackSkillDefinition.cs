using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// 双轨技能定义。
/// </summary>
public sealed record DualTrackSkillDefinition(
    [property: JsonPropertyName("skill_id")] string SkillId,
    [property: JsonPropertyName("alias_key")] string AliasKey,
    [property: JsonPropertyName("skill_code")] int SkillCode,
    [property: JsonPropertyName("name_zh")] string NameZh,
    [property: JsonPropertyName("track")] SkillTrackKind Track,
    [property: JsonPropertyName("max_level")] int MaxLevel,
    [property: JsonPropertyName("unlock_level")] int UnlockLevel,
    [property: JsonPropertyName("mentor_npc_id")] string MentorNpcId,
    [property: JsonPropertyName("mentor_name_zh")] string MentorNameZh,
    [property: JsonPropertyName("mentor_scene_id")] int MentorSceneId,
    [property: JsonPropertyName("mentor_scene_zh")] string MentorSceneZh,
    [property: JsonPropertyName("unlock_story_flag")] string UnlockStoryFlag,
    [property: JsonPropertyName("base_exp_cost_per_level")] long BaseExpCostPerLevel,
    [property: JsonPropertyName("base_silver_cost_per_level")] long BaseSilverCostPerLevel,
    [property: JsonPropertyName("base_guild_contrib_per_level")] int BaseGuildContribPerLevel,
    [property: JsonPropertyName("base_proficiency_per_level")] int BaseProficiencyPerLevel,
    [property: JsonPropertyName("effect_per_level")] double EffectPerLevel,
    [property: JsonPropertyName("effect_description_zh")] string EffectDescriptionZh);
