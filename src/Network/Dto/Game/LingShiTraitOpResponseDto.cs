/*
 * Trait operation response: success and reason, whether overwrite confirmation is required, and
 * the existing trait's type and level. It also holds the resulting trait, the silver and stamina
 * costs, and refreshed character, inventory and wallet snapshots taken from the save DTOs.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>灵饰词条操作响应</summary>
public sealed class LingShiTraitOpResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    /// <summary>
    /// Reason, the two trait type strings and the three snapshot objects have no initializer, so
    /// they stay null unless they are set.
    /// </summary>
    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonPropertyName("overwrite_required")]
    public bool OverwriteRequired { get; set; }

    [JsonPropertyName("existing_trait_type")]
    public string ExistingTraitType { get; set; }

    [JsonPropertyName("existing_trait_level")]
    public int ExistingTraitLevel { get; set; }

    [JsonPropertyName("result_trait_type")]
    public string ResultTraitType { get; set; }

    [JsonPropertyName("result_trait_level")]
    public int ResultTraitLevel { get; set; }

    [JsonPropertyName("cost_silver")]
    public long CostSilver { get; set; }

    [JsonPropertyName("cost_stamina")]
    public int CostStamina { get; set; }

    [JsonPropertyName("character")]
    public CharacterDto Character { get; set; }

    [JsonPropertyName("inventory")]
    public InventoryDto Inventory { get; set; }

    [JsonPropertyName("wallet")]
    public WalletDto Wallet { get; set; }
}
