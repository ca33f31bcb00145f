/*
 * Request and response shapes for account permissions and skill unlocks, mapped to snake_case JSON
 * names. The two request types carry only the target account id. The unlock responses pair a
 * success flag and optional reason with unlocked-name lists and level maps. The set response adds
 * two optional sync blocks.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class GetAccountPermissionsRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}

public sealed class AccountPermissionsPushDto
{
    /// <summary>
    /// Starts as an empty map, so a payload without "permissions" deserializes as no permissions
    /// rather than null.
    /// </summary>
    [JsonPropertyName("permissions")]
    public Dictionary<string, bool> Permissions { get; set; } = [];
}

public sealed class GetAccountSkillUnlocksRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}

public sealed class GetAccountSkillUnlocksResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("unlocked_life_skills")]
    public List<string> UnlockedLifeSkills { get; set; } = [];

    [JsonPropertyName("unlocked_cultivations")]
    public List<string> UnlockedCultivations { get; set; } = [];

    /// <summary>
    /// Goes through PreserveKeyDictionaryConverter&lt;int&gt; instead of the default dictionary
    /// handling. SetAccountSkillUnlockResponseDto puts the same converter on its matching level
    /// maps.
    /// </summary>
    [JsonPropertyName("life_skill_levels")]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<int>))]
    public Dictionary<string, int> LifeSkillLevels { get; set; } = [];

    [JsonPropertyName("cultivation_levels")]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<int>))]
    public Dictionary<string, int> CultivationLevels { get; set; } = [];
}

/// <summary>
/// Repeats every field of GetAccountSkillUnlocksResponseDto, including the converters on the level
/// maps, and adds two nullable blocks. A field changed in one type has to be changed in the other
/// to keep them alike.
/// </summary>
public sealed class SetAccountSkillUnlockResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("unlocked_life_skills")]
    public List<string> UnlockedLifeSkills { get; set; } = [];

    [JsonPropertyName("unlocked_cultivations")]
    public List<string> UnlockedCultivations { get; set; } = [];

    [JsonPropertyName("life_skill_levels")]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<int>))]
    public Dictionary<string, int> LifeSkillLevels { get; set; } = [];

    [JsonPropertyName("cultivation_levels")]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<int>))]
    public Dictionary<string, int> CultivationLevels { get; set; } = [];

    /// <summary>
    /// Stays null when the payload omits "life_forge". The same holds for "cultivation_sync" below,
    /// so readers must null-check both.
    /// </summary>
    [JsonPropertyName("life_forge")]
    public LifeForgeDto? LifeForge { get; set; }

    [JsonPropertyName("cultivation_sync")]
    public CultivationSyncDto? CultivationSync { get; set; }
}
