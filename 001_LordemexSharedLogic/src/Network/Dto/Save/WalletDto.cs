/*
 * Carries one account's wallet: the currency balances as long values and the activity, stamina,
 * vitality and contribution counters as int, each under its snake_case JSON name.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class WalletDto
{
    [JsonPropertyName("id")] public long Id { get; set; }

    [JsonPropertyName("account_id")] public long AccountId { get; set; }

    [JsonPropertyName("silver")] public long Silver { get; set; }

    [JsonPropertyName("xianyu")] public long Xianyu { get; set; }

    [JsonPropertyName("yuanbao")] public long Yuanbao { get; set; }

    /// <summary>魂玉</summary>
    [JsonPropertyName("hun_yu")] public long HunYu { get; set; }

    /// <summary>活跃度</summary>
    [JsonPropertyName("activity_points")] public int ActivityPoints { get; set; }

    /// <summary>精力</summary>
    [JsonPropertyName("stamina")] public int Stamina { get; set; }

    /// <summary>体力</summary>
    [JsonPropertyName("vitality")] public int Vitality { get; set; }

    /// <summary>
    /// Cap for Stamina, sent alongside it; nothing in this class keeps Stamina at or below it.
    /// </summary>
    [JsonPropertyName("max_stamina")] public int MaxStamina { get; set; }

    /// <summary>
    /// Cap for Vitality, with the same lack of clamping as MaxStamina.
    /// </summary>
    [JsonPropertyName("max_vitality")] public int MaxVitality { get; set; }

    /// <summary>贡献</summary>
    [JsonPropertyName("contribution")] public int Contribution { get; set; }

    [JsonPropertyName("last_updated_at")] public DateTime LastUpdatedAt { get; set; }
}
