/*
 * Immutable records that carry a unit's battle visuals (tint layers, scale tracks, pose overrides
 * and a foot position-and-scale transform), most timed by a start in seconds and an optional
 * expiry.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleUnitTintLayer(
    string LayerKey,
    BattleUnitMaterialMode Mode,
    int Priority,
    BattleTintRgba Color,
    float Intensity,
    BattleUnitTintBlendKind BlendKind,
    float PulseSpeedHz,
    double StartedAtSeconds,
    double? ExpiresAtSeconds,
    long Sequence);

public sealed record BattleUnitScaleTrack(
    float FromScaleX,
    float FromScaleY,
    float TargetScaleX,
    float TargetScaleY,
    string Ease,
    bool IsPulseRestore,
    bool IsRestoreToOne,
    double StartedAtSeconds,
    double DurationSeconds,
    double? ExpiresAtSeconds)
{
    /// <summary>
    /// True only when DurationSeconds is zero or negative and IsRestoreToOne is false; for example,
    /// DurationSeconds 0 gives true, but the same track with IsRestoreToOne set gives false.
    /// </summary>
    public bool IsPersistent => DurationSeconds <= 0d && !IsRestoreToOne;
}

public sealed record BattleUnitPoseOverride(
    string Pose,
    bool Loop,
    double StartedAtSeconds,
    double? ExpiresAtSeconds);

public readonly record struct FootScaleTransform(
    float PositionX,
    float PositionY,
    float ScaleX,
    float ScaleY);
