/*
 * Request and response shapes for fetching battle unit catalog tables. The request carries no
 * fields. The response returns a success flag, a reason, and several tables, each as a raw JSON
 * string under a snake_case name.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class BattleUnitCatalogRequestDto
{
}

public sealed class BattleUnitCatalogResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// Each table arrives as JSON text inside the JSON payload, so a receiver must parse it a
    /// second time.
    /// </summary>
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
