/*
 * Request to learn a named guild skill for a target account; Times stays 1 when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class LearnGuildSkillRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }

    [JsonPropertyName("skill_name")]
    public string SkillName { get; set; } = "";

    [JsonPropertyName("times")]
    public int Times { get; set; } = 1;
}
