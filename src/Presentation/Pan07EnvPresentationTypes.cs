/*
 * Immutable records for environment presentation: a firework cue whose timing values derive from
 * its duration and elapsed time, a flat render snapshot of weather, dim, formation and asset
 * fields, and a result that pairs change flags and spawned or cleared cues with that snapshot.
 */
namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan07FireworkCue(
    long Sequence,
    string Preset,
    int Count,
    string AssetId,
    double DurationSeconds,
    double ElapsedSeconds)
{
    /// <summary>
    /// Clamped at zero, so elapsed 3 of duration 2 gives 0, not -1.
    /// </summary>
    public double RemainingSeconds => Math.Max(0d, DurationSeconds - ElapsedSeconds);

    /// <summary>
    /// A non-positive duration counts as complete instead of dividing by zero; elapsed 1 of
    /// duration 4 gives 0.25.
    /// </summary>
    public double Progress => DurationSeconds > 0d
        ? Math.Clamp(ElapsedSeconds / DurationSeconds, 0d, 1d)
        : 1d;

    public bool IsExpired => DurationSeconds <= 0d || ElapsedSeconds >= DurationSeconds;
}

public readonly record struct Pan07EnvRenderSample(
    string Weather,
    float WeatherIntensity,
    string OverlayPreset,
    float CurrentDimAlpha,
    float TargetDimAlpha,
    double TransitionProgress,
    bool IsTransitioning,
    string FormationPreset,
    string AllyFormationPreset,
    string EnemyFormationPreset,
    string EnvAssetId,
    int ActiveFireworkCount,
    bool HasActiveVisual,
    string WeatherAssetId = "",
    string FormationAssetId = "",
    string AllyFormationAssetId = "",
    string EnemyFormationAssetId = "")
{
    /// <summary>
    /// Transition progress 1 with no transition marks a settled state, and the omitted asset ids
    /// keep their empty defaults.
    /// </summary>
    public static readonly Pan07EnvRenderSample Default = new(
        Weather: "none",
        WeatherIntensity: 0f,
        OverlayPreset: string.Empty,
        CurrentDimAlpha: 0f,
        TargetDimAlpha: 0f,
        TransitionProgress: 1d,
        IsTransitioning: false,
        FormationPreset: string.Empty,
        AllyFormationPreset: string.Empty,
        EnemyFormationPreset: string.Empty,
        EnvAssetId: string.Empty,
        ActiveFireworkCount: 0,
        HasActiveVisual: false);
}

public readonly record struct Pan07EnvApplyResult(
    bool Changed,
    bool WasReset,
    bool TouchedBgDim,
    Pan07FireworkCue? SpawnedFirework,
    IReadOnlyList<Pan07FireworkCue> ClearedFireworks,
    Pan07EnvRenderSample Sample);
