/*
 * Drives a battle camera through Idle, Active and Returning phases and produces per-frame
 * transform samples made of base offset, shake and zoom. Apply validates and clamps a cue payload,
 * records the current sample as the starting point and enters Active. Tick eases from that start
 * toward a target derived from the focus unit, and when a timed cue ends it hands off to
 * Returning, which eases back to identity and then calls ResetImmediate. Apply and
 * BeginSmoothReset both start from CurrentSample, so the order of calls decides where each ease
 * begins.
 */
using System;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 镜头变换输出样本：与瞬移滤波器样本同构，便于宿主侧统一矩阵应用。
/// </summary>
public readonly record struct BattleCameraTransformSample(
    float StageOffsetX,
    float StageOffsetY,
    float BaseOffsetX,
    float BaseOffsetY,
    float ShakeOffsetX,
    float ShakeOffsetY,
    float Zoom,
    BattleCameraCuePhase Phase,
    bool IsActive)
{
    /// <summary>
    /// Zero offsets, zoom 1 and the Idle phase; this sample is returned whenever the camera is idle
    /// or hard-reset.
    /// </summary>
    public static readonly BattleCameraTransformSample Identity = new(
        StageOffsetX: 0f,
        StageOffsetY: 0f,
        BaseOffsetX: 0f,
        BaseOffsetY: 0f,
        ShakeOffsetX: 0f,
        ShakeOffsetY: 0f,
        Zoom: 1f,
        Phase: BattleCameraCuePhase.Idle,
        IsActive: false);
}

/// <summary>
/// 战斗主时间轴镜头事件状态机（纯函数内核，无 I/O）。
/// </summary>
public sealed class BattleCameraCueState
{
    /// <summary>
    /// Converts payload DurationTicks to seconds, e.g. 18 ticks → 0.3 s.
    /// </summary>
    public const double TicksPerSecond = 60.0;
    public const float MinZoom = 0.5f;
    public const float MaxZoom = 3.0f;
    public const float MaxShakeAmplitude = 96f;
    public const float MaxOffsetPx = 480f;
    public const float DefaultViewportWidth = 1280f;
    public const float DefaultViewportHeight = 720f;
    public const float DefaultFocusPullWeight = 0.5f;
    public const double DefaultTransitionInSec = 0.12;
    public const double DefaultReturnDurationSec = 0.18;
    /// <summary>
    /// 0.3 s of shake, used by shake-only cues without a duration and by shake inside an indefinite
    /// hold.
    /// </summary>
    public const int DefaultShakeDurationTicks = 18;

    /// <summary>
    /// Fraction in [0,1] of the distance from the viewport centre toward the focus unit that the
    /// camera aims at.
    /// </summary>
    private readonly float _focusPullWeight;
    private readonly double _defaultReturnDurationSec;

    /// <summary>
    /// Start values of the current ease: Active lerps from them to the target, and Returning lerps
    /// from them to identity.
    /// </summary>
    private float _fromBaseOffsetX;
    private float _fromBaseOffsetY;
    private float _fromZoom = 1f;
    private double _transitionInSec;
    private double _shakeDurationSec;
    private double _returnDurationSec;
    /// <summary>
    /// Incremented for each accepted cue and used to pick shake phases, so back-to-back cues shake
    /// differently.
    /// </summary>
    private int _cueGeneration;
    /// <summary>
    /// Last finite focus position, kept so the aim holds if the unit's position stops resolving; it
    /// is cleared on a new cue, on a reset and when the unit is cleared.
    /// </summary>
    private Pan10Point? _lastResolvedFocusPoint;

    public BattleCameraCuePhase Phase { get; private set; } = BattleCameraCuePhase.Idle;

    public bool IsActive => Phase != BattleCameraCuePhase.Idle;

    public string ActiveCueType { get; private set; } = "reset";

    public int FocusUnit { get; private set; }

    public float TargetOffsetX { get; private set; }

    public float TargetOffsetY { get; private set; }

    public float TargetZoom { get; private set; } = 1f;

    public float ShakeAmplitude { get; private set; }

    public double DurationSec { get; private set; }

    public double ElapsedSec { get; private set; }

    /// <summary>
    /// True when a cue changes offset or zoom but has no duration; the camera then stays Active
    /// until a reset, another cue, the focus unit being cleared or the end of the timeline.
    /// </summary>
    public bool IsIndefiniteHold { get; private set; }

    public BattleCameraTransformSample CurrentSample { get; private set; } = BattleCameraTransformSample.Identity;

    public BattleCameraCueState(
        float focusPullWeight = DefaultFocusPullWeight,
        double defaultReturnDurationSec = DefaultReturnDurationSec)
    {
        // Non-finite weights fall back to the default, and finite ones are clamped, e.g. 1.5 → 1.
        _focusPullWeight = Single.IsFinite(focusPullWeight)
            ? Math.Clamp(focusPullWeight, 0f, 1f)
            : DefaultFocusPullWeight;

        _defaultReturnDurationSec = Double.IsFinite(defaultReturnDurationSec) && defaultReturnDurationSec > 0
            ? defaultReturnDurationSec
            : DefaultReturnDurationSec;

        CurrentSample = BattleCameraTransformSample.Identity;
    }

    public static string NormalizeCueType(string? cueType)
    {
        // Null or blank cue types count as a reset.
        if (String.IsNullOrWhiteSpace(cueType))
        {
            return "reset";
        }

        return cueType.Trim().ToLowerInvariant();
    }

    public static bool IsResetCueType(string? cueType)
    {
        return NormalizeCueType(cueType) switch
        {
            "reset" or "clear" or "none" or "restore" => true,
            _ => false,
        };
    }

    /// <summary>
    /// 计算调度器时间单一真源的本 tick 等效增量：
    /// <para>effective = min(Wall, BusinessFrame) × Speed</para>
    /// <para>BusinessFrame = 不倍速业务帧 contract；Wall = 当帧内经页面持有的浏览器 Wall 仅滚动量。</para>
    /// </summary>
    public static double ResolveEffectiveTickDeltaSec(
        double frameDeltaSec,
        double speedMultiplier,
        double? intraFrameWallElapsedSec = null)
    {
        // A non-finite or non-positive frame delta becomes 0, so nothing advances.
        var business = Double.IsFinite(frameDeltaSec) && frameDeltaSec > 0d ? frameDeltaSec : 0d;
        // Speed has a floor of 0.01, and a non-finite speed means normal speed.
        var speed = Double.IsFinite(speedMultiplier) ? Math.Max(0.01d, speedMultiplier) : 1d;

        // When a wall time is given, the smaller of the two times is used, and an invalid wall
        // time gives 0. Example: business 0.0167, wall 0.01, speed 2 → 0.02.
        var wallCap = intraFrameWallElapsedSec.HasValue
            ? Math.Min(business, Double.IsFinite(intraFrameWallElapsedSec.Value) && intraFrameWallElapsedSec.Value > 0d
                ? intraFrameWallElapsedSec.Value
                : 0d)
            : business;

        return wallCap * speed;
    }

    /// <summary>
    /// 应用镜头负载（进入 Active）。保留进入/作用中/返回分相；丢包/过期按当前有效相对值 BeginSmoothReset。
    /// </summary>
    public BattleCameraTransformSample Apply(
        CameraCueOpPayload? payload,
        float viewportWidth = DefaultViewportWidth,
        float viewportHeight = DefaultViewportHeight,
        Func<int, Pan10Point?>? resolveUnitPos = null)
    {
        // A missing payload snaps straight to identity without easing.
        if (payload is null)
        {
            return ResetImmediate();
        }

        var cueType = NormalizeCueType(payload.CueType);
        // Negative tick counts become 0, which means no explicit duration.
        var durationTicks = Math.Max(0, payload.DurationTicks);

        if (IsResetCueType(cueType))
        {
            // A reset with a duration eases back over it, e.g. 30 ticks → 0.5 s; BeginSmoothReset
            // still snaps if the camera is idle.
            if (durationTicks > 0)
            {
                return BeginSmoothReset(durationTicks / TicksPerSecond);
            }

            return ResetImmediate();
        }

        // Zero, negative or non-finite zoom means 1; other values are clamped to 0.5–3.
        var zoom = Single.IsFinite(payload.Zoom) && payload.Zoom > 0f
            ? Math.Clamp(payload.Zoom, MinZoom, MaxZoom)
            : 1f;
        var offsetX = Single.IsFinite(payload.OffsetX) ? Math.Clamp(payload.OffsetX, -MaxOffsetPx, MaxOffsetPx) : 0f;
        var offsetY = Single.IsFinite(payload.OffsetY) ? Math.Clamp(payload.OffsetY, -MaxOffsetPx, MaxOffsetPx) : 0f;
        var shake = Single.IsFinite(payload.ShakeAmplitude) && payload.ShakeAmplitude > 0f
            ? Math.Clamp(payload.ShakeAmplitude, 0f, MaxShakeAmplitude)
            : 0f;
        var focusUnit = Math.Max(0, payload.FocusUnit);
        // Tells a cue that moves or zooms the camera apart from one that only shakes; the
        // tolerance ignores float noise.
        var hasBase = focusUnit > 0 ||
                      MathF.Abs(zoom - 1f) > 0.0001f ||
                      MathF.Abs(offsetX) > 0.0001f ||
                      MathF.Abs(offsetY) > 0.0001f;

        // A cue with no base change and no shake behaves as a reset, smooth when a cue is already
        // running.
        if (!hasBase && shake <= 0.0001f)
        {
            return IsActive
                ? BeginSmoothReset(durationTicks > 0 ? durationTicks / TicksPerSecond : _defaultReturnDurationSec)
                : ResetImmediate();
        }

        // Starting from the live sample lets a cue that interrupts another, or a return in
        // progress, ease from where the camera is instead of jumping.
        _fromBaseOffsetX = CurrentSample.BaseOffsetX;
        _fromBaseOffsetY = CurrentSample.BaseOffsetY;
        _fromZoom = CurrentSample.Zoom;

        ActiveCueType = cueType;
        FocusUnit = focusUnit;
        TargetOffsetX = offsetX;
        TargetOffsetY = offsetY;
        TargetZoom = zoom;
        ShakeAmplitude = shake;
        _lastResolvedFocusPoint = null;
        _cueGeneration++;

        // Three timing cases. With explicit ticks, the cue and its shake last that long. A
        // shake-only cue without ticks lasts 0.3 s. A base change without ticks becomes an
        // indefinite hold, with 0.3 s of shake if any.
        if (durationTicks > 0)
        {
            DurationSec = durationTicks / TicksPerSecond;
            IsIndefiniteHold = false;
            _shakeDurationSec = DurationSec;
        }
        else if (!hasBase && shake > 0.0001f)
        {
            DurationSec = DefaultShakeDurationTicks / TicksPerSecond;
            IsIndefiniteHold = false;
            _shakeDurationSec = DurationSec;
        }
        else
        {
            DurationSec = 0d;
            IsIndefiniteHold = true;
            _shakeDurationSec = shake > 0.0001f ? DefaultShakeDurationTicks / TicksPerSecond : 0d;
        }

        // Shake-only cues snap the base to target at once. Timed cues ease in over the smaller of
        // 0.12 s and 35% of the duration, e.g. 12 ticks = 0.2 s → 0.07 s.
        _transitionInSec = !hasBase
            ? 0d
            : IsIndefiniteHold
                ? DefaultTransitionInSec
                : Math.Min(DefaultTransitionInSec, DurationSec * 0.35d);

        ElapsedSec = 0d;
        Phase = BattleCameraCuePhase.Active;
        // At elapsed 0 the base still equals the start values whenever there is an ease-in.
        CurrentSample = EvaluateActive(viewportWidth, viewportHeight, resolveUnitPos, includeShake: true);
        return CurrentSample;
    }

    /// <summary>每渲染帧推进；deltaSeconds 来自宿主统一调度器时间单一真源。</summary>
    public BattleCameraTransformSample Tick(
        double deltaSeconds,
        float viewportWidth = DefaultViewportWidth,
        float viewportHeight = DefaultViewportHeight,
        Func<int, Pan10Point?>? resolveUnitPos = null)
    {
        // While idle each tick re-asserts identity.
        if (Phase == BattleCameraCuePhase.Idle)
        {
            CurrentSample = BattleCameraTransformSample.Identity;
            return CurrentSample;
        }

        // Invalid or negative deltas count as 0, which freezes progress for this frame.
        var dt = Double.IsFinite(deltaSeconds) && deltaSeconds > 0 ? deltaSeconds : 0d;

        if (Phase == BattleCameraCuePhase.Active)
        {
            ElapsedSec += dt;

            // At the end of a timed cue, elapsed is clamped and the final base is evaluated
            // without shake, so the return starts from a steady position.
            if (!IsIndefiniteHold && ElapsedSec >= DurationSec)
            {
                var overshoot = ElapsedSec - DurationSec;
                ElapsedSec = DurationSec;

                var lastActive = EvaluateActive(viewportWidth, viewportHeight, resolveUnitPos, includeShake: false);
                // If the cue ended at identity there is nothing to return from.
                if (IsNearIdentity(lastActive.BaseOffsetX, lastActive.BaseOffsetY, lastActive.Zoom))
                {
                    return ResetImmediate();
                }

                BeginSmoothResetFrom(
                    lastActive.BaseOffsetX,
                    lastActive.BaseOffsetY,
                    lastActive.Zoom,
                    _defaultReturnDurationSec);

                // Overshoot carries into Returning so time is not lost, e.g. a 0.3 s cue at 0.32 s
                // starts its return 0.02 s in.
                return overshoot > 0 ? AdvanceReturning(overshoot) : CurrentSample;
            }

            CurrentSample = EvaluateActive(viewportWidth, viewportHeight, resolveUnitPos, includeShake: true);
            return CurrentSample;
        }

        return AdvanceReturning(dt);
    }

    /// <summary>丢包 / 提前过期 / 关单位 / 时间轴末尾：按当前有效相对值写 Returning，重置慢跑不归零（非 Idle 时）。</summary>
    public BattleCameraTransformSample BeginSmoothReset(double durationSec = DefaultReturnDurationSec)
    {
        // Idle state or a near-zero duration snaps instead of easing.
        if (Phase == BattleCameraCuePhase.Idle)
        {
            return ResetImmediate();
        }

        if (!Double.IsFinite(durationSec) || durationSec <= 1e-6)
        {
            return ResetImmediate();
        }

        // Starts from the base offsets, which exclude shake, so any shake stops at once.
        return BeginSmoothResetFrom(
            CurrentSample.BaseOffsetX,
            CurrentSample.BaseOffsetY,
            CurrentSample.Zoom,
            durationSec);
    }

    /// <summary>只归零镜头；Stage/角色补间与陈旧状态由调用方处理。</summary>
    public BattleCameraTransformSample ResetImmediate()
    {
        // Clears every field, including the start values and the return duration, so the next cue
        // eases from identity.
        Phase = BattleCameraCuePhase.Idle;
        ActiveCueType = "reset";
        FocusUnit = 0;
        TargetOffsetX = 0f;
        TargetOffsetY = 0f;
        TargetZoom = 1f;
        ShakeAmplitude = 0f;
        DurationSec = 0d;
        ElapsedSec = 0d;
        IsIndefiniteHold = false;
        _fromBaseOffsetX = 0f;
        _fromBaseOffsetY = 0f;
        _fromZoom = 1f;
        _transitionInSec = 0d;
        _shakeDurationSec = 0d;
        _returnDurationSec = 0d;
        _lastResolvedFocusPoint = null;
        CurrentSample = BattleCameraTransformSample.Identity;
        return CurrentSample;
    }

    /// <summary>
    /// Acts only on a positive id equal to the current focus. The focus falls back to the viewport
    /// centre, an indefinite hold returns home, and a timed cue runs to its end aimed at the
    /// centre.
    /// </summary>
    public void OnUnitCleared(int unitId)
    {
        if (unitId <= 0 || FocusUnit != unitId)
        {
            return;
        }

        FocusUnit = 0;
        _lastResolvedFocusPoint = null;

        if (Phase == BattleCameraCuePhase.Active && IsIndefiniteHold)
        {
            BeginSmoothReset(_defaultReturnDurationSec);
        }
    }

    public void OnTimelinePlaybackEnded()
    {
        if (Phase == BattleCameraCuePhase.Active && IsIndefiniteHold)
        {
            BeginSmoothReset(_defaultReturnDurationSec);
        }
    }

    private BattleCameraTransformSample BeginSmoothResetFrom(float fromX, float fromY, float fromZoom, double durationSec)
    {
        // Skips Returning when the start point is already at identity.
        if (IsNearIdentity(fromX, fromY, fromZoom))
        {
            return ResetImmediate();
        }

        _fromBaseOffsetX = fromX;
        _fromBaseOffsetY = fromY;
        _fromZoom = fromZoom;
        Phase = BattleCameraCuePhase.Returning;

        ActiveCueType = "reset";
        FocusUnit = 0;
        TargetOffsetX = 0f;
        TargetOffsetY = 0f;
        TargetZoom = 1f;
        ShakeAmplitude = 0f;
        IsIndefiniteHold = false;
        _shakeDurationSec = 0d;
        _returnDurationSec = durationSec;
        DurationSec = durationSec;
        ElapsedSec = 0d;
        _lastResolvedFocusPoint = null;

        // The first Returning sample equals the start values with no shake.
        CurrentSample = new BattleCameraTransformSample(
            StageOffsetX: _fromBaseOffsetX,
            StageOffsetY: _fromBaseOffsetY,
            BaseOffsetX: _fromBaseOffsetX,
            BaseOffsetY: _fromBaseOffsetY,
            ShakeOffsetX: 0f,
            ShakeOffsetY: 0f,
            Zoom: _fromZoom,
            Phase: BattleCameraCuePhase.Returning,
            IsActive: true);

        return CurrentSample;
    }

    private BattleCameraTransformSample AdvanceReturning(double dt)
    {
        ElapsedSec += dt;

        // The return finishes when elapsed reaches its duration; the tolerance also covers a zero
        // duration.
        if (_returnDurationSec <= 1e-6 || ElapsedSec >= _returnDurationSec)
        {
            return ResetImmediate();
        }

        // Example: duration 0.18 s, elapsed 0.09 → rt 0.5, eased 0.875, and a start zoom of 2
        // gives 2 + (1−2)·0.875 = 1.125.
        var rt = (float)Math.Clamp(ElapsedSec / _returnDurationSec, 0d, 1d);
        var eased = EaseOutCubic(rt);

        var baseX = Lerp(_fromBaseOffsetX, 0f, eased);
        var baseY = Lerp(_fromBaseOffsetY, 0f, eased);
        var zoom = Lerp(_fromZoom, 1f, eased);

        CurrentSample = new BattleCameraTransformSample(
            StageOffsetX: baseX,
            StageOffsetY: baseY,
            BaseOffsetX: baseX,
            BaseOffsetY: baseY,
            ShakeOffsetX: 0f,
            ShakeOffsetY: 0f,
            Zoom: zoom,
            Phase: BattleCameraCuePhase.Returning,
            IsActive: true);

        return CurrentSample;
    }

    private BattleCameraTransformSample EvaluateActive(
        float viewportWidth,
        float viewportHeight,
        Func<int, Pan10Point?>? resolveUnitPos,
        bool includeShake = true)
    {
        var (targetX, targetY) = ComputeTargetBaseOffset(viewportWidth, viewportHeight, resolveUnitPos);

        // With no ease-in the target is taken at once.
        var lerpT = _transitionInSec <= 1e-6
            ? 1f
            : EaseOutCubic((float)Math.Clamp(ElapsedSec / _transitionInSec, 0d, 1d));

        var baseX = Lerp(_fromBaseOffsetX, targetX, lerpT);
        var baseY = Lerp(_fromBaseOffsetY, targetY, lerpT);
        var zoom = Lerp(_fromZoom, TargetZoom, lerpT);

        float shakeX = 0f;
        float shakeY = 0f;
        // Shake applies only before the shake duration ends, and not when the caller excludes it.
        if (includeShake && ShakeAmplitude > 0.0001f && _shakeDurationSec > 1e-6 && ElapsedSec < _shakeDurationSec)
        {
            var shakeT = Math.Clamp(ElapsedSec / _shakeDurationSec, 0d, 1d);
            // The envelope decays from 1 to 0 over the shake duration.
            var envelope = MathF.Pow((float)(1d - shakeT), 1.15f);
            var timeSeed = (float)ElapsedSec;
            // The phases vary with the cue generation, mod 7 and mod 5. Each axis mixes two
            // sinusoids weighted 0.65 and 0.35, so its magnitude never exceeds the amplitude.
            var phaseA = 0.73f + ((_cueGeneration % 7) * 0.91f);
            var phaseB = 1.97f + ((_cueGeneration % 5) * 1.13f);

            var noiseX = MathF.Sin(timeSeed * 144.51326f + phaseA) * 0.65f +
                         MathF.Cos(timeSeed * 232.47786f + (phaseA * 1.7f)) * 0.35f;
            var noiseY = MathF.Cos(timeSeed * 119.38052f + phaseB) * 0.65f +
                         MathF.Sin(timeSeed * 194.77875f + (phaseB * 1.3f)) * 0.35f;

            shakeX = noiseX * ShakeAmplitude * envelope;
            shakeY = noiseY * ShakeAmplitude * envelope;
        }

        // Stage carries base plus shake, while Base excludes the shake so later eases start from a
        // steady position.
        return new BattleCameraTransformSample(
            StageOffsetX: baseX + shakeX,
            StageOffsetY: baseY + shakeY,
            BaseOffsetX: baseX,
            BaseOffsetY: baseY,
            ShakeOffsetX: shakeX,
            ShakeOffsetY: shakeY,
            Zoom: zoom,
            Phase: BattleCameraCuePhase.Active,
            IsActive: true);
    }

    private (float OffsetX, float OffsetY) ComputeTargetBaseOffset(
        float viewportWidth,
        float viewportHeight,
        Func<int, Pan10Point?>? resolveUnitPos)
    {
        // Viewport sizes of 1 or less, or non-finite sizes, fall back to 1280×720.
        var width = Single.IsFinite(viewportWidth) && viewportWidth > 1f ? viewportWidth : DefaultViewportWidth;
        var height = Single.IsFinite(viewportHeight) && viewportHeight > 1f ? viewportHeight : DefaultViewportHeight;
        var centerX = width * 0.5f;
        var centerY = height * 0.5f;

        var focusX = centerX;
        var focusY = centerY;

        if (FocusUnit > 0)
        {
            var liveFocus = resolveUnitPos?.Invoke(FocusUnit);
            // Only finite live positions replace the cached point.
            if (liveFocus is { IsFinite: true } lf)
            {
                _lastResolvedFocusPoint = lf;
            }

            if (_lastResolvedFocusPoint is { IsFinite: true } resolved)
            {
                // The aim is pulled toward the unit by the weight and then kept in the middle 70%
                // of the viewport. Example: width 1280 with the unit at X 1200 → 640 + 560·0.5 =
                // 920, which lies inside [192, 1088].
                focusX = Math.Clamp(
                    centerX + ((resolved.X - centerX) * _focusPullWeight),
                    width * 0.15f,
                    width * 0.85f);
                focusY = Math.Clamp(
                    centerY + ((resolved.Y - centerY) * _focusPullWeight),
                    height * 0.15f,
                    height * 0.85f);
            }
        }

        // Centre minus the zoomed focus, plus the extra offset. Example: zoom 1 with focus 920 →
        // −280; zoom 2 with focus at the centre 640 → −640.
        var targetX = centerX - (focusX * TargetZoom) + TargetOffsetX;
        var targetY = centerY - (focusY * TargetZoom) + TargetOffsetY;

        return (targetX, targetY);
    }

    /// <summary>
    /// Offsets within 0.001 and zoom within 0.0001 of 1 count as identity.
    /// </summary>
    private static bool IsNearIdentity(float baseX, float baseY, float zoom)
    {
        return MathF.Abs(baseX) <= 0.001f &&
               MathF.Abs(baseY) <= 0.001f &&
               MathF.Abs(zoom - 1f) <= 0.0001f;
    }

    /// <summary>
    /// 1 − (1 − t)³ moves fast at first and slows toward the end; t 0.5 → 0.875.
    /// </summary>
    private static float EaseOutCubic(float t)
    {
        var x = Math.Clamp(t, 0f, 1f);
        var inverse = 1f - x;
        return 1f - (inverse * inverse * inverse);
    }

    /// <summary>
    /// Not clamped; every caller passes t already kept within [0,1].
    /// </summary>
    private static float Lerp(float a, float b, float t)
    {
        return a + ((b - a) * t);
    }
}
