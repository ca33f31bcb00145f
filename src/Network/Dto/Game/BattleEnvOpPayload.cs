/*
 * Immutable record that System.Text.Json reads and writes under snake_case key names. It has no
 * methods or shared state. Non-nullable members always serialize, falling back to their
 * initializers when unset. Nullable members drop out of the JSON when null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>战场氛围载荷（kind=battle_env）。</summary>
public sealed record BattleEnvOpPayload
{
    /// <summary>
    /// Defaults to "none" rather than empty. So a payload that omits the weather key still
    /// deserializes to "none", because System.Text.Json keeps initializer values for keys it does
    /// not find.
    /// </summary>
    [JsonPropertyName("weather")]
    public string Weather { get; init; } = "none";

    [JsonPropertyName("overlay_preset")]
    public string OverlayPreset { get; init; } = string.Empty;

    [JsonPropertyName("dim_alpha")]
    public float DimAlpha { get; init; }

    [JsonPropertyName("transition_ticks")]
    public int TransitionTicks { get; init; }

    [JsonPropertyName("reset")]
    public bool Reset { get; init; }

    /// <summary>
    /// From here through WeatherIntensity, a null value writes no key at all. A receiver can
    /// therefore tell "unset" from zero. For example, FireworkCount null emits nothing, while 0
    /// emits "firework_count":0.
    /// </summary>
    [JsonPropertyName("formation_preset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FormationPreset { get; init; }

    [JsonPropertyName("firework_preset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FireworkPreset { get; init; }

    [JsonPropertyName("firework_count")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? FireworkCount { get; init; }

    [JsonPropertyName("duration_ticks")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? DurationTicks { get; init; }

    [JsonPropertyName("asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AssetId { get; init; }

    [JsonPropertyName("camp")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Camp { get; init; }

    [JsonPropertyName("weather_intensity")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public float? WeatherIntensity { get; init; }

    /// <summary>
    /// From here on, members are non-nullable and are always written. Unset values go out as 0,
    /// false, 0.0 or an empty string, so a receiver cannot distinguish them from deliberate zeros.
    /// </summary>
    [JsonPropertyName("field_skill_id")]
    public int FieldSkillId { get; init; }

    [JsonPropertyName("fx_id")]
    public string FxId { get; init; } = string.Empty;

    [JsonPropertyName("blend")]
    public string Blend { get; init; } = string.Empty;

    [JsonPropertyName("img_tick")]
    public double ImgTick { get; init; }

    [JsonPropertyName("draw_style")]
    public int DrawStyle { get; init; }

    [JsonPropertyName("camp_offset_x")]
    public double CampOffsetX { get; init; }

    [JsonPropertyName("camp_offset_y")]
    public double CampOffsetY { get; init; }

    [JsonPropertyName("enemy_camp")]
    public bool EnemyCamp { get; init; }

    [JsonPropertyName("persistent_enemy_hp")]
    public bool PersistentEnemyHp { get; init; }

    [JsonPropertyName("turn_timeout_delta_sec")]
    public int TurnTimeoutDeltaSec { get; init; }

    [JsonPropertyName("bopen")]
    public int Bopen { get; init; }
}
