/*
 * Records one skill a character holds: its integer skill id, level, experience as a long, and
 * acquisition time. It has the same shape and JSON keys as CharacterSkillCombatDto.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class CharacterSkillAssistDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("skill_id")]
    public int SkillId { get; set; }

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("exp")]
    public long Exp { get; set; }

    [JsonPropertyName("acquired_at")]
    public DateTime AcquiredAt { get; set; }
}
