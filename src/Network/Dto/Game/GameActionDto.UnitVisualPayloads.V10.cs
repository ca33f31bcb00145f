/*
 * Defines three wire payloads as init-only records that set a unit's tint, pose and scale, with
 * JSON keys in snake_case. Defaults set in each parameterless constructor survive for any key the
 * JSON omits.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record UnitTintOpPayload
{
    public UnitTintOpPayload()
    {
        // Without these keys the tint is white at intensity 1 with multiply blending, rather than
        // a null color at zero intensity.
        ColorHex = "#FFFFFF";
        Intensity = 1f;
        BlendMode = "multiply";
    }

    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("color_hex")]
    public string ColorHex { get; init; }

    [JsonPropertyName("intensity")]
    public float Intensity { get; init; }

    [JsonPropertyName("blend_mode")]
    public string BlendMode { get; init; }

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}

public sealed record UnitPoseOpPayload
{
    public UnitPoseOpPayload()
    {
        Pose = "idle";
        // Loop defaults to true, so only an explicit false in the JSON disables it, while a
        // missing hold_ticks stays 0.
        Loop = true;
    }

    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("pose")]
    public string Pose { get; init; }

    [JsonPropertyName("hold_ticks")]
    public int HoldTicks { get; init; }

    [JsonPropertyName("loop")]
    public bool Loop { get; init; }

    [JsonPropertyName("clear")]
    public bool Clear { get; init; }
}

public sealed record UnitScaleOpPayload
{
    public UnitScaleOpPayload()
    {
        // Scale factors default to 1, so a missing scale_x or scale_y leaves that axis at unit
        // scale instead of zero.
        ScaleX = 1f;
        ScaleY = 1f;
        Ease = "linear";
    }

    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("scale_x")]
    public float ScaleX { get; init; }

    [JsonPropertyName("scale_y")]
    public float ScaleY { get; init; }

    [JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    [JsonPropertyName("ease")]
    public string Ease { get; init; }

    [JsonPropertyName("restore")]
    public bool Restore { get; init; }
}
