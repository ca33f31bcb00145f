/*
 * Holds an immutable bag item record and an empty catalog request paired with a response. The
 * response carries each catalog table as a raw JSON string, so the receiver parses each one
 * itself.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Positional record with value equality; callers that omit the trailing arguments get page 0, slot
/// 0 and BattleUsable true.
/// </summary>
public sealed record BattleBagItemDto(string Id, string Name, int Count, int Page = 0, int Slot = 0, bool BattleUsable = true);

/// <summary>
/// Has no properties, so it serializes to an empty JSON object.
/// </summary>
public sealed class BattleUnitCatalogRequestDto
{
}

public sealed class BattleUnitCatalogResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("attack_distance_json")]
    public string? AttackDistanceJson { get; set; }

    [JsonPropertyName("attack_frame_json")]
    public string? AttackFrameJson { get; set; }

    [JsonPropertyName("weapon_alias_json")]
    public string? WeaponAliasJson { get; set; }

    [JsonPropertyName("capture_taunts_json")]
    public string? CaptureTauntsJson { get; set; }

    [JsonPropertyName("fighttxz_json")]
    public string? FighttxzJson { get; set; }

    [JsonPropertyName("effect_offsets_json")]
    public string? EffectOffsetsJson { get; set; }
}
