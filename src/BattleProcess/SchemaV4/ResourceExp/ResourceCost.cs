using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.ResourceExp;

/// <summary>
/// One school-resource cost of a skill (SkillCost.ResourceCosts): the resource key as
/// BattleResourceRegistry knows it (name, alias or "name·sub") and the amount, a formula text.
/// </summary>
public class ResourceCost
{
    [JsonPropertyName("resource")]
    public string Resource { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public string Amount { get; set; } = "0";
}
