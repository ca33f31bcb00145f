/*
 * Guild join request naming a target account and a school, which defaults to an empty string.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class JoinGuildRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }

    [JsonPropertyName("school")]
    public string School { get; set; } = "";
}
