/*
 * JSON contracts for raising a skill level. An empty sync request, a learn request naming one
 * skill, and a response that reports the outcome. The response also carries the charged costs, the
 * new level, and optional refreshed LifeForgeDto, wallet and character state. LifeForgeDto holds
 * the current contribution plus six string-keyed integer maps.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class LifeForgeDto
{
    [JsonPropertyName("contribution")]
    public int Contribution { get; set; }

    [JsonPropertyName("skill_levels")]
    public Dictionary<string, int> SkillLevels { get; set; } = new();

    [JsonPropertyName("proficiency")]
    public Dictionary<string, int> Proficiency { get; set; } = new();

    [JsonPropertyName("proficiency_cap")]
    public Dictionary<string, int> ProficiencyCap { get; set; } = new();

    [JsonPropertyName("max_levels")]
    public Dictionary<string, int> MaxLevels { get; set; } = new();

    [JsonPropertyName("next_cost_silver")]
    public Dictionary<string, int> NextCostSilver { get; set; } = new();

    [JsonPropertyName("next_cost_contribution")]
    public Dictionary<string, int> NextCostContribution { get; set; } = new();
}

/// <summary>
/// Has no fields, so an empty JSON object is a complete request.
/// </summary>
public sealed class LifeForgeSyncRequestDto
{
}

public sealed class LearnLifeSkillRequestDto
{
    /// <summary>旧服 [game/trainskill.php] 的技能参数：forge/jewel/recipe/stone/cook/rong/mix。</summary>
    [JsonPropertyName("skill")]
    public string Skill { get; set; } = "";
}

public sealed class LearnLifeSkillResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    /// <summary>
    /// Reason, LifeForge, Wallet and Characters are nullable, while the integer costs and NewLevel
    /// read 0 when absent.
    /// </summary>
    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("life_forge")]
    public LifeForgeDto? LifeForge { get; set; }

    [JsonPropertyName("wallet")]
    public WalletDto? Wallet { get; set; }

    [JsonPropertyName("characters")]
    public List<CharacterDto>? Characters { get; set; }

    [JsonPropertyName("cost_silver")]
    public int CostSilver { get; set; }

    [JsonPropertyName("cost_contribution")]
    public int CostContribution { get; set; }

    [JsonPropertyName("new_level")]
    public int NewLevel { get; set; }
}
