/*
 * Pairs a cost type with its formula text, both plain strings that default to empty.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

public class SkillCost
{
    [JsonPropertyName("类型")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("公式")]
    public string Formula { get; set; } = string.Empty;
}
