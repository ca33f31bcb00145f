/*
 * Holds the cost part of a skill definition read from JSON. It has HP, MP and rage amounts kept as
 * strings that default to "0", a cooldown in turns, guard and guard-message lists, and extra
 * resource costs.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.ResourceExp;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public class SkillCost
{
    /// <summary>
    /// Kept as a string rather than a number; the "0" default applies only when the key is absent.
    /// </summary>
    [JsonPropertyName("mp")]
    public string Mp { get; set; } = "0";

    [JsonPropertyName("rage")]
    public string Rage { get; set; } = "0";

    [JsonPropertyName("hp")]
    public string Hp { get; set; } = "0";

    [JsonPropertyName("cooldown_turns")]
    public int CooldownTurns { get; set; } = 0;

    [JsonPropertyName("guards")]
    public List<string> Guards { get; set; } = new();

    [JsonPropertyName("guard_messages")]
    public List<string> GuardMessages { get; set; } = new();

    [JsonPropertyName("resource_costs")]
    public List<ResourceCost> ResourceCosts { get; set; } = new();
}
