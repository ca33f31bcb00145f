using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// Menu and classification data of a skill definition ("metadata"); SkillMetadataRegistry.Rebuild
/// turns it into a SkillMetaEntry. An unset cast type counts as "主动", as in SkillMetaEntry.
/// </summary>
public class SkillMetadata
{
    [JsonPropertyName("skill_id")] public int SkillId { get; set; }
    [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
    [JsonPropertyName("tooltip")] public string Tooltip { get; set; } = string.Empty;
    [JsonPropertyName("description")] public string Description { get; set; } = string.Empty;
    [JsonPropertyName("icon")] public string Icon { get; set; } = string.Empty;
    [JsonPropertyName("cast_type")] public string CastType { get; set; } = "主动";
    [JsonPropertyName("source_type")] public string SourceType { get; set; } = string.Empty;
    [JsonPropertyName("category")] public string Category { get; set; } = string.Empty;
    [JsonPropertyName("rarity")] public string Rarity { get; set; } = string.Empty;
    [JsonPropertyName("is_exclusive")] public bool IsExclusive { get; set; }
    [JsonPropertyName("is_special")] public bool IsSpecial { get; set; }
    [JsonPropertyName("school")] public string School { get; set; } = string.Empty;
    [JsonPropertyName("passive_family")] public string PassiveFamily { get; set; } = string.Empty;
}

/// <summary>One strike of a skill: its StrikeMode and the steps it runs.</summary>
public class SkillStrike
{
    [JsonPropertyName("mode")] public string Mode { get; set; } = StrikeMode.Simultaneous;
    [JsonPropertyName("effects")] public List<EffectStep> Effects { get; set; } = new();
}

/// <summary>A move from one phase (SkillPhase.Id) to another, taken when Guard holds.</summary>
public class SkillTransition
{
    [JsonPropertyName("from")] public string From { get; set; } = string.Empty;
    [JsonPropertyName("to")] public string To { get; set; } = string.Empty;
    [JsonPropertyName("guard")] public string? Guard { get; set; }
}

/// <summary>When a phase ends (SkillPhase.ExitWhen): a guard formula.</summary>
public class PhaseExitCondition
{
    [JsonPropertyName("guard")] public string? Guard { get; set; }
}

/// <summary>Reference to the skill's presentation (render order) by id.</summary>
public class SkillPresentationRef
{
    [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
}
