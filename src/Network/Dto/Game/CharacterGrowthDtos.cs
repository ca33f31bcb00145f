/*
 * Defines the level-up request and the response sent after experience is gained, which embeds a
 * full CharacterDto.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>升级请求（协议字段名 character_id）</summary>
public class LevelUpRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Defaults to 1, so a request that omits levels asks for a single level.
    /// </summary>
    [JsonPropertyName("levels")]
    public int Levels { get; set; } = 1;

    [JsonPropertyName("no_exp_cost")]
    public bool NoExpCost { get; set; }
}

/// <summary>获得经验响应</summary>
public class GainExpResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("current_exp")]
    public long CurrentExp { get; set; }

    [JsonPropertyName("max_exp")]
    public long MaxExp { get; set; }

    [JsonPropertyName("can_level_up")]
    public bool CanLevelUp { get; set; }

    [JsonPropertyName("character")]
    public CharacterDto Character { get; set; }
}
