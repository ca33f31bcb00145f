/*
 * Guild skill sync contracts under snake_case JSON names. The request names a target account. The
 * reply reports eligibility, school, character level and skill entries, and the school defaults to
 * a fixed text.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class GuildSkillSyncRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}

public sealed class GuildSkillSyncDto
{
    [JsonPropertyName("eligible")]
    public bool Eligible { get; set; }

    [JsonPropertyName("school")]
    public string School { get; set; } = "无门派";

    [JsonPropertyName("char_level")]
    public int CharLevel { get; set; }

    [JsonPropertyName("skills")]
    public List<GuildSkillEntryDto> Skills { get; set; } = new();
}
