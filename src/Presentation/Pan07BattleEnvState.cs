/*
 * Tracks the battle environment's presentation state and turns it into a render sample. That state
 * covers weather and its intensity, a background overlay and dim alpha, formation presets for
 * shared, ally and enemy slots with their asset ids, and a bounded queue of firework cues. ApplyOp
 * applies incremental operations, ApplySnapshot replaces every persistent field, and ResetEnv and
 * ClearAll wipe the state. Advance moves dim and weather fades and firework timers forward by
 * elapsed seconds. Each of these ends by calling RebuildSample, so CurrentSample always mirrors
 * the fields after a call. The degraded-asset map survives resets and is emptied only by ClearAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// Returned by Advance; CompletedFireworks lists the cues that expired during the step, in their
/// original queue order.
/// </summary>
public readonly record struct Pan07EnvAdvanceResult(
    bool Changed,
    Pan07EnvRenderSample Sample,
    IReadOnlyList<Pan07FireworkCue> CompletedFireworks);

/// <summary>
/// Returned by ResetEnv and ClearAll; the two flags describe the state before the wipe, while
/// Sample describes the state after it.
/// </summary>
public readonly record struct Pan07EnvResetResult(
    bool HadActiveVisual,
    bool TouchedBgDim,
    IReadOnlyList<Pan07FireworkCue> ClearedFireworks,
    Pan07EnvRenderSample Sample);

public sealed class Pan07BattleEnvState
{
    /// <summary>
    /// Ticks convert to seconds at this rate; the default firework length of 90 ticks becomes 1.5
    /// seconds.
    /// </summary>
    public const double TicksPerSecond = 60.0;
    public const int DefaultFireworkDurationTicks = 90;
    /// <summary>
    /// MaxFireworkCount clamps the Count of a single cue, while MaxActiveFireworks limits how many
    /// cues can be queued at once.
    /// </summary>
    public const int MaxFireworkCount = 32;
    public const int MaxActiveFireworks = 16;

    /// <summary>
    /// Pre-incremented when a cue is created, so the first cue gets id 1; no reset path sets it
    /// back.
    /// </summary>
    private long _nextFireworkSeq;
    private readonly List<Pan07FireworkCue> _fireworks = new();
    /// <summary>
    /// Keyed by the trimmed asset id with ordinal comparison; each value is the reason recorded for
    /// that asset.
    /// </summary>
    private readonly Dictionary<string, string> _degradedAssets = new(StringComparer.Ordinal);

    private string _weather = "none";
    /// <summary>
    /// Each fade keeps a from, current and target value: from is where the fade started, current is
    /// the interpolated value, and target is the end value that snapshots export.
    /// </summary>
    private float _fromWeatherIntensity;
    private float _currentWeatherIntensity;
    private float _targetWeatherIntensity;
    private string _overlayPreset = string.Empty;
    private float _fromDimAlpha;
    private float _currentDimAlpha;
    private float _targetDimAlpha;
    /// <summary>
    /// A duration of 0 means no fade is running; elapsed time counts up from 0 toward the duration.
    /// </summary>
    private double _transitionDurationSec;
    private double _transitionElapsedSec;
    private string _formationPreset = string.Empty;
    private string _allyFormationPreset = string.Empty;
    private string _enemyFormationPreset = string.Empty;
    private string _weatherAssetId = string.Empty;
    private string _formationAssetId = string.Empty;
    private string _allyFormationAssetId = string.Empty;
    private string _enemyFormationAssetId = string.Empty;

    public Pan07EnvRenderSample CurrentSample { get; private set; } = Pan07EnvRenderSample.Default;
    /// <summary>
    /// Builds a new array on every read, so callers get a copy that later changes do not affect.
    /// </summary>
    public IReadOnlyList<Pan07FireworkCue> ActiveFireworks => _fireworks.ToArray();
    public IReadOnlyDictionary<string, string> DegradedAssets => _degradedAssets;
    public bool IsTransitioning => _transitionDurationSec > 0 && _transitionElapsedSec < _transitionDurationSec;
    public bool HasActiveVisual => CurrentSample.HasActiveVisual;
    /// <summary>
    /// Reads the target alpha, so a dim that is fading out toward 0 already counts as gone.
    /// </summary>
    private bool HasBgDim => _targetDimAlpha > 0f || !string.IsNullOrEmpty(_overlayPreset);
    public int TotalFireworksSpawned { get; private set; }
    public int TotalFireworksCompleted { get; private set; }

    /// <summary>
    /// Example: 30 ticks become 0.5 seconds; zero or negative ticks become 0.
    /// </summary>
    public static double TicksToSeconds(int ticks) => ticks <= 0 ? 0.0 : ticks / TicksPerSecond;

    /// <summary>
    /// 规范天气标识：把常见中文/别名统一成 PAN 运行时认识的英文键；空、clear、off、晴、晴天 → none。
    /// </summary>
    public static string NormalizeWeather(string? weather)
    {
        if (string.IsNullOrWhiteSpace(weather)) return "none";
        var normalized = weather.Trim();
        switch (normalized)
        {
            case "晴":
            case "晴天":
            case "":
            case "无":
                return "none";
            case "雨":
            case "下雨":
                return "rain";
            case "雪":
            case "下雪":
                return "snow";
            case "风":
            case "狂风":
                return "wind";
            case "雾":
            case "迷雾":
                return "fog";
            case "沙":
            case "沙尘":
            case "沙暴":
                return "sandstorm";
        }
        // Any other value is lower-cased and passed through, e.g. " Rain " becomes "rain", "CLEAR"
        // becomes "none" and "Thunder" becomes "thunder".
        var lower = normalized.ToLowerInvariant();
        return lower is "clear" or "off" or "null" ? "none" : lower;
    }

    /// <summary>
    /// 规范阵法标识：空、普通、无、无阵法、none、normal 一律返回 null（关闭阵法）；其他去除首尾空白后保持原值。
    /// </summary>
    public static string? NormalizeFormationPreset(string? formationName)
    {
        // The switch is case-sensitive, so "None" or "Normal" are returned trimmed rather than as
        // null.
        if (string.IsNullOrWhiteSpace(formationName)) return null;
        var normalized = formationName.Trim();
        switch (normalized)
        {
            case "普通":
            case "无":
            case "无阵法":
            case "none":
            case "normal":
                return null;
        }
        return normalized;
    }

    /// <summary>
    /// NaN and infinities become 0; finite values are clamped, e.g. 1.5 becomes 1.
    /// </summary>
    public static float SanitizeAlpha(float value) => float.IsFinite(value) ? Math.Clamp(value, 0f, 1f) : 0f;
    public static float SanitizeIntensity(float? value, string normalizedWeather)
    {
        // A missing or non-finite intensity defaults to 0 for "none" and to 1 for any other
        // weather, e.g. "rain" with no value gives 1.
        if (value.HasValue && float.IsFinite(value.Value)) return Math.Clamp(value.Value, 0f, 1f);
        return string.Equals(normalizedWeather, "none", StringComparison.Ordinal) ? 0f : 1f;
    }

    public void MarkAssetDegraded(string assetId, string reason)
    {
        if (string.IsNullOrWhiteSpace(assetId)) return;
        // Marking the same id again overwrites its reason; a blank reason is stored as
        // "missing_asset".
        _degradedAssets[assetId.Trim()] = string.IsNullOrWhiteSpace(reason) ? "missing_asset" : reason.Trim();
    }

    public bool IsAssetDegraded(string? assetId)
        => !string.IsNullOrWhiteSpace(assetId) && _degradedAssets.ContainsKey(assetId.Trim());

    public Pan07EnvApplyResult ApplyOp(BattleEnvOpPayload payload)
    {
        // A null payload changes nothing, and its result reports false in the first flag.
        if (payload is null) return new Pan07EnvApplyResult(false, false, false, null, Array.Empty<Pan07FireworkCue>(), CurrentSample);

        // Captured before any reset so the result can report that a background dim was removed.
        var hadBgDim = HasBgDim;
        Pan07FireworkCue[] cleared = Array.Empty<Pan07FireworkCue>();
        var resetApplied = false;
        if (payload.Reset)
        {
            resetApplied = true;
            // Runs before the payload's own fields are read, so a reset payload that also carries
            // weather starts from a zeroed state.
            cleared = ResetPersistentAndFireworksInternal();
        }

        var normalizedWeather = NormalizeWeather(payload.Weather);
        var overlay = (payload.OverlayPreset ?? string.Empty).Trim();
        var dimAlpha = SanitizeAlpha(payload.DimAlpha);
        var formation = (payload.FormationPreset ?? string.Empty).Trim();
        var firework = (payload.FireworkPreset ?? string.Empty).Trim();
        var assetId = (payload.AssetId ?? string.Empty).Trim();
        var camp = (payload.Camp ?? string.Empty).Trim().ToLowerInvariant();
        // Negative tick counts are treated as 0, which applies the values instantly.
        var transitionTicks = Math.Max(0, payload.TransitionTicks);

        // An explicit intensity counts as a weather signal even when the weather itself normalizes
        // to "none".
        var hasWeatherSignal = !string.Equals(normalizedWeather, "none", StringComparison.Ordinal) || payload.WeatherIntensity.HasValue;
        var hasDimLikeSignal = !string.IsNullOrEmpty(overlay) || dimAlpha > 0f;
        var hasEnv = hasWeatherSignal || hasDimLikeSignal;
        var fireworksOnly = !payload.Reset && !string.IsNullOrEmpty(firework) && !hasEnv && string.IsNullOrEmpty(formation);
        var formationWithoutEnv = !payload.Reset && !string.IsNullOrEmpty(formation) && !hasEnv;
        // True for an overlay or dim change with no weather signal while some weather is already
        // showing, so the existing weather is kept.
        var dimOnlyWithoutReset = !payload.Reset && !hasWeatherSignal && hasDimLikeSignal && !string.Equals(_weather, "none", StringComparison.Ordinal);

        // Fireworks alone, or a formation without weather, overlay or dim, leave weather, overlay
        // and the running fade untouched.
        if (fireworksOnly || formationWithoutEnv) { }
        else if (dimOnlyWithoutReset)
        {
            _overlayPreset = overlay;
            // Reuses the current weather target, so rain at 0.8 stays at 0.8 while only the dim
            // fades, and the weather fade restarts from its current value.
            BeginTransition(dimAlpha, _targetWeatherIntensity, transitionTicks);
        }
        else if (!payload.Reset || hasEnv)
        {
            _weather = normalizedWeather;
            _overlayPreset = overlay;
            // The weather asset is cleared for "none"; otherwise a blank payload id keeps the
            // previous asset.
            if (string.Equals(_weather, "none", StringComparison.Ordinal)) _weatherAssetId = string.Empty;
            else if (!string.IsNullOrEmpty(assetId)) _weatherAssetId = assetId;
            var intensity = SanitizeIntensity(payload.WeatherIntensity, _weather);
            BeginTransition(dimAlpha, intensity, transitionTicks);
        }

        if (!string.IsNullOrEmpty(formation))
        {
            // The shared AssetId goes to a formation slot only when there is no weather signal,
            // since otherwise it was used for the weather.
            var formationAssetForSlot = hasWeatherSignal ? string.Empty : assetId;
            // Camp is lower-cased, so "Ally" matches "ally"; an empty or unknown camp writes to
            // the shared slot. Here a slot can only be overwritten, so clearing one needs a reset
            // or a snapshot.
            if (string.Equals(camp, "ally", StringComparison.Ordinal))
            {
                _allyFormationPreset = formation;
                if (!string.IsNullOrEmpty(formationAssetForSlot)) _allyFormationAssetId = formationAssetForSlot;
            }
            else if (string.Equals(camp, "enemy", StringComparison.Ordinal))
            {
                _enemyFormationPreset = formation;
                if (!string.IsNullOrEmpty(formationAssetForSlot)) _enemyFormationAssetId = formationAssetForSlot;
            }
            else
            {
                _formationPreset = formation;
                if (!string.IsNullOrEmpty(formationAssetForSlot)) _formationAssetId = formationAssetForSlot;
            }
        }

        Pan07FireworkCue? spawnedFirework = null;
        if (!string.IsNullOrEmpty(firework))
        {
            // An absent count gives 1, and a given count is clamped, e.g. 0 becomes 1 and 50
            // becomes 32. A missing or non-positive duration falls back to 90 ticks.
            var count = payload.FireworkCount.HasValue ? Math.Clamp(payload.FireworkCount.Value, 1, MaxFireworkCount) : 1;
            var durationTicks = payload.DurationTicks.HasValue && payload.DurationTicks.Value > 0
                ? payload.DurationTicks.Value
                : DefaultFireworkDurationTicks;

            // The cue receives the payload's AssetId even when the same id was also stored as the
            // weather asset; its elapsed time starts at 0.
            var cue = new Pan07FireworkCue(++_nextFireworkSeq, firework, count, assetId, TicksToSeconds(durationTicks), 0);
            // The oldest cue is dropped here without being reported as completed or cleared, and
            // TotalFireworksCompleted does not count it.
            if (_fireworks.Count >= MaxActiveFireworks) _fireworks.RemoveAt(0);
            _fireworks.Add(cue);
            TotalFireworksSpawned++;
            spawnedFirework = cue;
        }

        RebuildSample();
        // The third flag is true when the payload carried an overlay or dim, or when a dim present
        // before the call is gone afterwards, such as after a reset.
        return new Pan07EnvApplyResult(true, resetApplied, hasDimLikeSignal || (hadBgDim && !HasBgDim), spawnedFirework, cleared, CurrentSample);
    }

    public Pan07EnvAdvanceResult Advance(double deltaSeconds)
    {
        // A NaN, infinite, zero or negative delta changes nothing and reports Changed as false.
        if (!double.IsFinite(deltaSeconds) || deltaSeconds <= 0) return new Pan07EnvAdvanceResult(false, CurrentSample, Array.Empty<Pan07FireworkCue>());

        var changed = false;
        if (_transitionDurationSec > 0 && _transitionElapsedSec < _transitionDurationSec)
        {
            // Elapsed time is capped at the duration; e.g. a 0.5 s fade with steps of 0.3 s gives
            // t = 0.6, then t = 1.0.
            _transitionElapsedSec = Math.Min(_transitionDurationSec, _transitionElapsedSec + deltaSeconds);
            var t = Math.Clamp(_transitionElapsedSec / _transitionDurationSec, 0, 1);
            _currentDimAlpha = _fromDimAlpha + (_targetDimAlpha - _fromDimAlpha) * (float)t;
            _currentWeatherIntensity = _fromWeatherIntensity + (_targetWeatherIntensity - _fromWeatherIntensity) * (float)t;
            // Snapping to the targets removes rounding drift, and zeroing the duration ends
            // IsTransitioning.
            if (_transitionElapsedSec >= _transitionDurationSec)
            {
                _currentDimAlpha = _targetDimAlpha;
                _currentWeatherIntensity = _targetWeatherIntensity;
                _transitionDurationSec = 0;
                _transitionElapsedSec = 0;
            }
            changed = true;
        }

        List<Pan07FireworkCue>? completed = null;
        if (_fireworks.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; the completed
            // list is reversed afterwards to restore queue order.
            for (var i = _fireworks.Count - 1; i >= 0; i--)
            {
                var cue = _fireworks[i];
                var elapsed = cue.ElapsedSeconds + deltaSeconds;
                var advanced = cue with { ElapsedSeconds = Math.Min(cue.DurationSeconds, elapsed) };
                // Set for every live cue, so Changed stays true on each step while any firework is
                // queued.
                changed = true;
                if (advanced.IsExpired)
                {
                    (completed ??= new List<Pan07FireworkCue>()).Add(advanced);
                    _fireworks.RemoveAt(i);
                    TotalFireworksCompleted++;
                }
                else
                {
                    _fireworks[i] = advanced;
                }
            }

            completed?.Reverse();
        }

        if (changed) RebuildSample();

        return new Pan07EnvAdvanceResult(changed, CurrentSample, completed is { Count: > 0 } ? completed.ToArray() : Array.Empty<Pan07FireworkCue>());
    }

    public Pan07EnvApplyResult ApplySnapshot(BattleEnvSnapshotDto? snapshot)
    {
        var hadBgDim = HasBgDim;
        // Fireworks are cleared before the null check, so they are removed even when a snapshot is
        // applied. A null snapshot then acts as a full reset and reports the reset flag as true.
        var cleared = ClearFireworksInternal();
        if (snapshot is null)
        {
            ResetPersistentFieldsInternal();
            RebuildSample();
            return new Pan07EnvApplyResult(true, true, hadBgDim, null, cleared, CurrentSample);
        }

        _weather = NormalizeWeather(snapshot.Weather);
        _overlayPreset = (snapshot.OverlayPreset ?? string.Empty).Trim();
        _formationPreset = (snapshot.FormationPreset ?? string.Empty).Trim();
        _allyFormationPreset = (snapshot.AllyFormationPreset ?? string.Empty).Trim();
        _enemyFormationPreset = (snapshot.EnemyFormationPreset ?? string.Empty).Trim();
        // WeatherAssetId is preferred, and EnvAssetId is used only when WeatherAssetId is blank.
        _weatherAssetId = (string.IsNullOrWhiteSpace(snapshot.WeatherAssetId) ? (snapshot.EnvAssetId ?? string.Empty) : snapshot.WeatherAssetId).Trim();
        _formationAssetId = (snapshot.FormationAssetId ?? string.Empty).Trim();
        _allyFormationAssetId = (snapshot.AllyFormationAssetId ?? string.Empty).Trim();
        _enemyFormationAssetId = (snapshot.EnemyFormationAssetId ?? string.Empty).Trim();

        var dim = SanitizeAlpha(snapshot.DimAlpha);
        var weatherIntensity = SanitizeIntensity(snapshot.WeatherIntensity, _weather);
        // With zero ticks the values apply instantly, and any fade in progress stops.
        BeginTransition(dim, weatherIntensity, 0);
        RebuildSample();
        // Formation presets are only trimmed here, not normalized, and the degraded-asset map is
        // left as it is.
        return new Pan07EnvApplyResult(true, false, hadBgDim || HasBgDim, null, cleared, CurrentSample);
    }

    public BattleEnvSnapshotDto ExportSnapshot(float cameraZoom = 1f, float cameraOffsetX = 0f, float cameraOffsetY = 0f)
    {
        // Exports targets rather than current values, so an export taken mid-fade records the end
        // state. Feeding it back to ApplySnapshot restores those targets with no fade, while the
        // camera values are passed through only and are not stored here. Empty strings become
        // null, and both EnvAssetId and WeatherAssetId carry the weather asset.
        return new BattleEnvSnapshotDto
        {
            Weather = _weather,
            OverlayPreset = _overlayPreset,
            DimAlpha = _targetDimAlpha,
            WeatherIntensity = string.Equals(_weather, "none", StringComparison.Ordinal) ? null : _targetWeatherIntensity,
            CameraZoom = float.IsFinite(cameraZoom) ? cameraZoom : 1f,
            CameraOffsetX = float.IsFinite(cameraOffsetX) ? cameraOffsetX : 0f,
            CameraOffsetY = float.IsFinite(cameraOffsetY) ? cameraOffsetY : 0f,
            FormationPreset = string.IsNullOrEmpty(_formationPreset) ? null : _formationPreset,
            AllyFormationPreset = string.IsNullOrEmpty(_allyFormationPreset) ? null : _allyFormationPreset,
            EnemyFormationPreset = string.IsNullOrEmpty(_enemyFormationPreset) ? null : _enemyFormationPreset,
            EnvAssetId = string.IsNullOrEmpty(_weatherAssetId) ? null : _weatherAssetId,
            WeatherAssetId = string.IsNullOrEmpty(_weatherAssetId) ? null : _weatherAssetId,
            FormationAssetId = string.IsNullOrEmpty(_formationAssetId) ? null : _formationAssetId,
            AllyFormationAssetId = string.IsNullOrEmpty(_allyFormationAssetId) ? null : _allyFormationAssetId,
            EnemyFormationAssetId = string.IsNullOrEmpty(_enemyFormationAssetId) ? null : _enemyFormationAssetId,
        };
    }

    public Pan07EnvResetResult ResetEnv()
    {
        // Both flags are read before the wipe so callers can tell whether anything visible was
        // removed.
        var hadActiveVisual = HasActiveVisual;
        var hadBgDim = HasBgDim;
        var cleared = ResetPersistentAndFireworksInternal();
        RebuildSample();
        return new Pan07EnvResetResult(hadActiveVisual, hadBgDim, cleared, CurrentSample);
    }

    /// <summary>
    /// This matches ResetEnv but also forgets degraded assets.
    /// </summary>
    public Pan07EnvResetResult ClearAll()
    {
        var hadActiveVisual = HasActiveVisual;
        var hadBgDim = HasBgDim;
        var cleared = ResetPersistentAndFireworksInternal();
        _degradedAssets.Clear();
        RebuildSample();
        return new Pan07EnvResetResult(hadActiveVisual, hadBgDim, cleared, CurrentSample);
    }

    private void BeginTransition(float targetDim, float targetWeatherIntensity, int transitionTicks)
    {
        // Values are sanitized again here because ApplySnapshot and the dim-only branch pass
        // values through as well.
        _targetDimAlpha = SanitizeAlpha(targetDim);
        _targetWeatherIntensity = float.IsFinite(targetWeatherIntensity) ? Math.Clamp(targetWeatherIntensity, 0f, 1f) : 0f;
        if (transitionTicks <= 0)
        {
            _fromDimAlpha = _targetDimAlpha; _currentDimAlpha = _targetDimAlpha;
            _fromWeatherIntensity = _targetWeatherIntensity; _currentWeatherIntensity = _targetWeatherIntensity;
            _transitionDurationSec = 0; _transitionElapsedSec = 0;
            return;
        }
        // A fade starts from the current values, so an interrupted fade continues smoothly; e.g. a
        // dim at 0.4 given target 0 over 30 ticks goes from 0.4 to 0 in 0.5 s.
        _fromDimAlpha = _currentDimAlpha;
        _fromWeatherIntensity = _currentWeatherIntensity;
        _transitionDurationSec = TicksToSeconds(transitionTicks);
        _transitionElapsedSec = 0;
    }

    private Pan07FireworkCue[] ResetPersistentAndFireworksInternal()
    {
        // The persistent fields are reset before the fireworks are cleared; the cues that were
        // removed are returned.
        ResetPersistentFieldsInternal();
        return ClearFireworksInternal();
    }

    private void ResetPersistentFieldsInternal()
    {
        // The degraded assets, the running totals and the firework sequence are left unchanged.
        _weather = "none"; _fromWeatherIntensity = 0; _currentWeatherIntensity = 0; _targetWeatherIntensity = 0;
        _overlayPreset = string.Empty;
        _fromDimAlpha = 0; _currentDimAlpha = 0; _targetDimAlpha = 0;
        _transitionDurationSec = 0; _transitionElapsedSec = 0;
        _formationPreset = string.Empty; _allyFormationPreset = string.Empty; _enemyFormationPreset = string.Empty;
        _weatherAssetId = string.Empty; _formationAssetId = string.Empty;
        _allyFormationAssetId = string.Empty; _enemyFormationAssetId = string.Empty;
    }

    private Pan07FireworkCue[] ClearFireworksInternal()
    {
        // Returns the removed cues so the caller can stop their visuals.
        if (_fireworks.Count == 0) return Array.Empty<Pan07FireworkCue>();
        var cleared = _fireworks.ToArray();
        _fireworks.Clear();
        return cleared;
    }

    private void RebuildSample()
    {
        // Progress is 1 when no fade is running.
        var progress = _transitionDurationSec > 0 ? Math.Clamp(_transitionElapsedSec / _transitionDurationSec, 0, 1) : 1;
        var transitioning = IsTransitioning;
        // Both current and target dim are checked, so a fade-out still counts as active until it
        // finishes. Formation presets count as active, but asset ids alone do not.
        var hasActive = !string.Equals(_weather, "none", StringComparison.Ordinal)
                        || !string.IsNullOrEmpty(_overlayPreset)
                        || _currentDimAlpha > 0.0001f
                        || _targetDimAlpha > 0.0001f
                        || !string.IsNullOrEmpty(_formationPreset)
                        || !string.IsNullOrEmpty(_allyFormationPreset)
                        || !string.IsNullOrEmpty(_enemyFormationPreset)
                        || transitioning
                        || _fireworks.Count > 0;
        // The weather asset id fills two positions of the sample.
        CurrentSample = new Pan07EnvRenderSample(
            _weather,
            _currentWeatherIntensity,
            _overlayPreset,
            _currentDimAlpha,
            _targetDimAlpha,
            progress,
            transitioning,
            _formationPreset,
            _allyFormationPreset,
            _enemyFormationPreset,
            _weatherAssetId,
            _fireworks.Count,
            hasActive,
            _weatherAssetId,
            _formationAssetId,
            _allyFormationAssetId,
            _enemyFormationAssetId);
    }
}
