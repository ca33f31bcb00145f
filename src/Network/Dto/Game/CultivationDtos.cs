/*
 * Wire shapes for the cultivation sync and learn exchange, and for the cute-pet catalog and
 * visibility requests, serialized with System.Text.Json under snake_case names.
 * LearnCultivationResponseDto can embed a full CultivationSyncDto under "sync", next to character
 * and wallet snapshots. Player and pet progress go in parallel lists, Items and PetItems, each
 * with its own current key.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class CultivationSyncDto
{
    [JsonPropertyName("char_level")] public int CharLevel { get; set; }
    /// <summary>
    /// If the payload omits "current", deserialization keeps this initializer, so Current is
    /// "Attack" rather than null; PetCurrent falls back to "AttackCtrl" the same way.
    /// </summary>
    [JsonPropertyName("current")] public string Current { get; set; } = "Attack";
    [JsonPropertyName("pet_current")] public string PetCurrent { get; set; } = "AttackCtrl";
    /// <summary>
    /// The [] initializers give an empty list when the key is absent, so callers can iterate
    /// without a null check.
    /// </summary>
    [JsonPropertyName("items")] public List<CultivationEntryDto> Items { get; set; } = [];
    [JsonPropertyName("pet_items")] public List<CultivationEntryDto> PetItems { get; set; } = [];
}

public sealed class LearnCultivationResponseDto
{
    [JsonPropertyName("success")] public bool Success { get; set; }
    [JsonPropertyName("reason")] public string? Reason { get; set; }
    [JsonPropertyName("key")] public string? Key { get; set; }
    [JsonPropertyName("is_pet")] public bool IsPet { get; set; }
    /// <summary>
    /// FromLevel and ToLevel bound the learned range, and LearnedLevels holds a separate count
    /// beside them; for example 3 to 5 would pair with 2.
    /// </summary>
    [JsonPropertyName("from_level")] public int FromLevel { get; set; }
    [JsonPropertyName("to_level")] public int ToLevel { get; set; }
    [JsonPropertyName("learned_levels")] public int LearnedLevels { get; set; }
    [JsonPropertyName("learn_times")] public int LearnTimes { get; set; }
    [JsonPropertyName("spent_silver")] public long SpentSilver { get; set; }
    [JsonPropertyName("spent_exp")] public long SpentExp { get; set; }
    [JsonPropertyName("spent_contribution")] public int SpentContribution { get; set; }
    /// <summary>
    /// These snapshots are nullable, so a failed response can carry just Success and Reason.
    /// </summary>
    [JsonPropertyName("character")] public CharacterDto? Character { get; set; }
    [JsonPropertyName("wallet")] public WalletDto? Wallet { get; set; }
    [JsonPropertyName("sync")] public CultivationSyncDto? Sync { get; set; }
}

public sealed class GetCutePetCatalogRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
}

public sealed class GetCutePetCatalogResponseDto
{
    [JsonPropertyName("success")] public bool Success { get; set; }
    [JsonPropertyName("reason")] public string? Reason { get; set; }
    /// <summary>
    /// Kept as a raw JsonElement, so the layout is not bound to any type; it stays null when the
    /// key is absent.
    /// </summary>
    [JsonPropertyName("ui_layout")] public System.Text.Json.JsonElement? UiLayout { get; set; }
    [JsonPropertyName("ui_assets")] public Dictionary<string, CutePetUiAssetDto> UiAssets { get; set; } = new();
    [JsonPropertyName("state")] public CutePetStateDto? State { get; set; }
    [JsonPropertyName("entries")] public List<CutePetCatalogEntryDto> Entries { get; set; } = [];
}

public sealed class SetCutePetVisibleRequestDto
{
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
    /// <summary>
    /// Nullable, so a request that leaves Visible out can be told apart from one that sends false.
    /// </summary>
    [JsonPropertyName("visible")] public bool? Visible { get; set; }
}
