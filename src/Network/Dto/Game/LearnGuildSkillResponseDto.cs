/*
 * Reply to a guild skill learning request. It holds a success flag with an optional reason, the
 * skill and the levels learned, and the experience, silver, popularity and contribution spent. It
 * can also carry refreshed character, wallet and skill sync snapshots.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class LearnGuildSkillResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("skill_name")]
    public string? SkillName { get; set; }

    [JsonPropertyName("learned_levels")]
    public int LearnedLevels { get; set; }

    [JsonPropertyName("from_level")]
    public int FromLevel { get; set; }

    [JsonPropertyName("to_level")]
    public int ToLevel { get; set; }

    /// <summary>
    /// Experience and silver costs are long while popularity and contribution costs are int, so
    /// only the first two can go beyond the int range.
    /// </summary>
    [JsonPropertyName("spent_exp")]
    public long SpentExp { get; set; }

    [JsonPropertyName("spent_silver")]
    public long SpentSilver { get; set; }

    [JsonPropertyName("spent_popularity")]
    public int SpentPopularity { get; set; }

    [JsonPropertyName("spent_contribution")]
    public int SpentContribution { get; set; }

    [JsonPropertyName("character")]
    public CharacterDto? Character { get; set; }

    [JsonPropertyName("wallet")]
    public WalletDto? Wallet { get; set; }

    // 服务端学习成功后下发，客户端覆盖自身门派技能面板。
    [JsonPropertyName("skill_sync")]
    public GuildSkillSyncDto? SkillSync { get; set; }
}
