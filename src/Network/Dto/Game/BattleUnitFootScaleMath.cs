/*
 * Computes per-unit visual overrides for battle units: stacked colour tint layers, pose overrides
 * and eased scale animations. A timeline op goes through an Apply*Op method, which reads its typed
 * payload plus optional extra JSON fields, and then into an Apply* method that stores an entry
 * keyed by unit id with start and expiry times in seconds. Readers such as GetActiveTint,
 * GetEffectivePose and EvaluateScale derive the current look from those entries. Tick removes
 * expired entries and reports which units changed. The *AtTick overloads convert ticks to seconds
 * at 60 per second, so callers must use one clock consistently for both applying and ticking.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Stateless helpers for scales, for repositioning a unit so its scaling pivots on a foot anchor,
/// and for named easing curves.
/// </summary>
public static class BattleUnitFootScaleMath
{
    /// <summary>
    /// Bounds that SanitizeScale clamps to. Both ApplyScale targets and ScaleAboutFoot targets pass
    /// through it.
    /// </summary>
    public const float MinScale = 0.05f;
    public const float MaxScale = 8f;

    /// <summary>
    /// Any usable value is clamped into [MinScale, MaxScale]: 10 becomes 8 and 0.01 becomes 0.05.
    /// NaN, infinity, zero or a negative value falls back to the neutral scale 1 rather than the
    /// minimum.
    /// </summary>
    public static float SanitizeScale(float value)
    {
        if (float.IsNaN(value) || float.IsInfinity(value) || value <= 0f)
            return 1f;
        return Math.Clamp(value, MinScale, MaxScale);
    }

            /// <summary>
            /// Moves a position so that changing scale from base to target keeps the foot anchor
            /// fixed. Each axis is scaled by target/base about the anchor. With position (10, 20),
            /// anchor (0, 0), base scale 1 and target 2, the ratio is 2 and the result is (20, 40)
            /// at scale 2. Axes are independent, so non-uniform scaling is allowed.
            /// </summary>
            public static FootScaleTransform ScaleAboutFoot(
                float basePosX,
                float basePosY,
                float baseScaleX,
                float baseScaleY,
                float targetScaleX,
                float targetScaleY,
                float footAnchorX = 0f,
                float footAnchorY = 0f)
    {
        // A base scale within 0.0001 of zero is treated as 1, which avoids dividing by zero. The
        // base is not sign-corrected or clamped, so a negative base flips the offset direction.
        var safeBaseX = MathF.Abs(baseScaleX) < 0.0001f ? 1f : baseScaleX;
        var safeBaseY = MathF.Abs(baseScaleY) < 0.0001f ? 1f : baseScaleY;
        var targetX = SanitizeScale(targetScaleX);
        var targetY = SanitizeScale(targetScaleY);
        var ratioX = targetX / safeBaseX;
        var ratioY = targetY / safeBaseY;
        // Offset from the anchor times the ratio, added back to the anchor. A point exactly on the
        // anchor does not move.
        var posX = footAnchorX + (basePosX - footAnchorX) * ratioX;
        var posY = footAnchorY + (basePosY - footAnchorY) * ratioY;
        return new FootScaleTransform(posX, posY, targetX, targetY);
    }

    /// <summary>
    /// Maps progress t to an eased fraction. t is clamped to [0, 1] first, so every curve starts at
    /// 0 and ends at 1. Names are trimmed and lower-cased. Blank or unrecognised names fall back to
    /// linear.
    /// </summary>
    public static float EvaluateEase(string? ease, float t)
    {
        var clamped = Math.Clamp(t, 0f, 1f);
        var mode = string.IsNullOrWhiteSpace(ease)
            ? "linear"
            : ease.Trim().ToLowerInvariant();

        // The in_out variants are piecewise around 0.5. For in_out_quad at t = 0.75 the second
        // branch gives 1 - (0.5^2) * 0.5 = 0.875.
        return mode switch
        {
            "in_quad" or "ease_in" => clamped * clamped,
            "out_quad" or "ease_out" => 1f - (1f - clamped) * (1f - clamped),
            "in_out_quad" or "ease_in_out" => clamped < 0.5f
                ? 2f * clamped * clamped
                : 1f - MathF.Pow(-2f * clamped + 2f, 2f) * 0.5f,
            "in_cubic" => clamped * clamped * clamped,
            "out_cubic" => 1f - MathF.Pow(1f - clamped, 3f),
            "in_out_cubic" => clamped < 0.5f
                ? 4f * clamped * clamped * clamped
                : 1f - MathF.Pow(-2f * clamped + 2f, 3f) * 0.5f,
            "smoothstep" => clamped * clamped * (3f - 2f * clamped),
            _ => clamped,
        };
    }
}

/// <summary>
/// Holds the mutable per-unit override state. It is not synchronised, so each instance is meant to
/// be driven from one thread.
/// </summary>
public sealed class BattleUnitMaterialState
{
    /// <summary>
    /// Conversion rate used by every *AtTick overload and by payload duration and hold fields. For
    /// example, 30 ticks is 0.5 s.
    /// </summary>
    public const double TicksPerSecond = 60d;
    /// <summary>
    /// Upper bound on how long a normal scale track eases from its start scale to its target. After
    /// that the track holds the target until it expires.
    /// </summary>
    public const double DefaultScaleRampSeconds = 0.2d;
    /// <summary>
    /// Pulse rate used for Red mode, or for pulse or flash blend names when no explicit pulse speed
    /// is given.
    /// </summary>
    public const float DefaultRedPulseHz = 3f;

    /// <summary>
    /// unit id → layer key → layer. Each layer key holds at most one layer per unit, so re-applying
    /// the same key replaces the layer instead of stacking it.
    /// </summary>
    private readonly Dictionary<int, Dictionary<string, BattleUnitTintLayer>> _tintStacks = new();
    /// <summary>
    /// At most one pose override per unit. A new pose replaces the old one.
    /// </summary>
    private readonly Dictionary<int, BattleUnitPoseOverride> _poses = new();
    /// <summary>
    /// At most one active scale animation per unit, evaluated on demand from its start time.
    /// </summary>
    private readonly Dictionary<int, BattleUnitScaleTrack> _scales = new();
    /// <summary>
    /// Latest evaluated scale per unit. It is written on apply and by Tick, and removed together
    /// with _scales.
    /// </summary>
    private readonly Dictionary<int, (float ScaleX, float ScaleY)> _currentScales = new();
    /// <summary>
    /// Monotonic stamp given to each new tint layer. GetActiveTint uses it to break priority ties
    /// in favour of the most recent layer.
    /// </summary>
    private long _nextSequence;

    public bool HasAnyActiveState =>
        _tintStacks.Count > 0 || _poses.Count > 0 || _scales.Count > 0;

    /// <summary>
    /// Negative tick counts are floored to 0, so they never produce negative durations or times.
    /// </summary>
    public static double TicksToSeconds(int ticks)
    {
        return Math.Max(0, ticks) / TicksPerSecond;
    }

    /// <summary>
    /// Rank used when picking the visible tint: Stone outranks Freeze, Gray, Red and ChangeColor,
    /// then ChangePP. Red and ChangeColor share 50, so between them the newer layer wins.
    /// </summary>
    public static int GetPriority(BattleUnitMaterialMode mode) => mode switch
    {
        BattleUnitMaterialMode.Stone => 100,
        BattleUnitMaterialMode.Freeze => 90,
        BattleUnitMaterialMode.Gray => 70,
        BattleUnitMaterialMode.Red => 50,
        BattleUnitMaterialMode.ChangeColor => 50,
        BattleUnitMaterialMode.ChangePP => 30,
        _ => 0,
    };

    /// <summary>
    /// Preset colour per material mode. ChangeColor, ChangePP and None fall back to white.
    /// </summary>
    public static BattleTintRgba GetDefaultColor(BattleUnitMaterialMode mode) => mode switch
    {
        BattleUnitMaterialMode.Stone => BattleTintRgba.StoneDefault,
        BattleUnitMaterialMode.Freeze => BattleTintRgba.FreezeDefault,
        BattleUnitMaterialMode.Gray => BattleTintRgba.GrayDefault,
        BattleUnitMaterialMode.Red => BattleTintRgba.RedDefault,
        _ => BattleTintRgba.White,
    };

    /// <summary>
    /// Matches English and localized aliases after trimming and lower-casing. Blank or unknown text
    /// yields ChangeColor, so an unrecognised mode still produces a tint. Only "none", "clear" or
    /// "default" yields None, which callers treat as clearing.
    /// </summary>
    public static BattleUnitMaterialMode ParseMode(string? modeOrBlend)
    {
        if (string.IsNullOrWhiteSpace(modeOrBlend))
            return BattleUnitMaterialMode.ChangeColor;
        var normalized = modeOrBlend.Trim().ToLowerInvariant();
        return normalized switch
        {
            "stone" or "petrify" or "petrified" or "石化" => BattleUnitMaterialMode.Stone,
            "freeze" or "frozen" or "ice" or "冰封" => BattleUnitMaterialMode.Freeze,
            "gray" or "grey" or "grayscale" or "desaturate" or "inactive" or "灰化" =>
                BattleUnitMaterialMode.Gray,
            "red" or "red_pulse" or "red_flash" or "crimson" or "红化" =>
                BattleUnitMaterialMode.Red,
            "change_pp" or "changepp" or "pp" or "palette" or "palette_swap" or "变色" =>
                BattleUnitMaterialMode.ChangePP,
            "change_color" or "changecolor" or "color" or "tint" or "pulse" or "flash" or
            "multiply" or "add" or "overlay" or "screen" or "mix" =>
                BattleUnitMaterialMode.ChangeColor,
            "none" or "clear" or "default" => BattleUnitMaterialMode.None,
            _ => BattleUnitMaterialMode.ChangeColor,
        };
    }

    /// <summary>
    /// Blend names are reduced to four kinds, and unknown names become Tint. The same text can also
    /// feed ParseMode: "pulse" is both the ChangeColor mode and the Add blend.
    /// </summary>
    public static BattleUnitTintBlendKind ParseBlendKind(string? blendMode)
    {
        if (string.IsNullOrWhiteSpace(blendMode))
            return BattleUnitTintBlendKind.Tint;

        var normalized = blendMode.Trim().ToLowerInvariant();
        return normalized switch
        {
            "multiply" or "mul" => BattleUnitTintBlendKind.Multiply,
            "add" or "additive" or "flash" or "pulse" => BattleUnitTintBlendKind.Add,
            "overlay" or "screen" => BattleUnitTintBlendKind.Overlay,
            _ => BattleUnitTintBlendKind.Tint,
        };
    }

    public static string NormalizePose(string? pose)
    {
        if (string.IsNullOrWhiteSpace(pose))
            return "idle";
        return pose.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Normalises the pose first, so null or blank input becomes "idle". Recognised aliases
    /// collapse onto a fixed set of battle action names. Anything unrecognised maps to the same
    /// action as idle.
    /// </summary>
    public static string MapPoseToBattleAction(string? pose)
    {
        var normalized = NormalizePose(pose);
        return normalized switch
        {
            "idle" or "stand" or "standby" or "待机" or "待战" => "待战",
            "defend" or "guard" or "defense" or "防御" => "防御",
            "channel" or "cast" or "magic" or "spell" or "施法" => "施法",
            "hit" or "hurt" or "beaten" or "挨打" => "挨打",
            "death" or "dead" or "down" or "fall" or "死亡" => "死亡",
            "attack" or "atk" or "攻击" => "攻击",
            "walk" or "run" or "move" or "rush" or "行走" or "跑去" => "跑去",
            _ => "待战",
        };
    }

    /// <summary>
    /// Layer key used when an op names no layer. It gives each mode one shared default slot per
    /// unit, so two Red ops without a layer id replace each other.
    /// </summary>
    public static string DefaultLayerKey(BattleUnitMaterialMode mode) => mode switch
    {
        BattleUnitMaterialMode.Stone => "stone",
        BattleUnitMaterialMode.Freeze => "freeze",
        BattleUnitMaterialMode.Gray => "gray",
        BattleUnitMaterialMode.Red => "red",
        BattleUnitMaterialMode.ChangeColor => "change_color",
        BattleUnitMaterialMode.ChangePP => "change_pp",
        _ => "none",
    };

    /// <summary>
    /// Interprets a tint op and returns the affected unit id, or 0 when the op is null or targets a
    /// non-positive unit. Besides the typed payload, it reads optional loose fields to choose the
    /// mode, the layer and the pulse rate, and whether to clear everything.
    /// </summary>
    public int ApplyTintOp(TimelineOp op, double nowSeconds)
    {
        if (op == null)
            return 0;
        var payload = op.ReadPayload<UnitTintOpPayload>();
        if (payload.Unit <= 0)
            return 0;

        // Mode text is taken from the first string field present among mode, preset and
        // material_mode. When none is present, the payload's blend mode text is parsed as the mode
        // instead.
        var modeText = ReadOptionalString(op, "mode")
            ?? ReadOptionalString(op, "preset")
            ?? ReadOptionalString(op, "material_mode");
        var layerKey = ReadOptionalString(op, "layer_id")
            ?? ReadOptionalString(op, "source")
            ?? ReadOptionalString(op, "status_id");
        var pulseSpeed = ReadOptionalFloat(op, "pulse_speed") ?? ReadOptionalFloat(op, "pulse_hz");
        // These only test whether a field is present. A present color_hex makes ApplyTint try to
        // parse the payload colour. Without it the mode's preset colour is used.
        var hasExplicitMode = op.Fields != null && op.Fields.ContainsKey("blend_mode");
        var hasExplicitColor = op.Fields != null && op.Fields.ContainsKey("color_hex");
        var clearAll = ReadOptionalBool(op, "clear_all");

        // Clear requests are resolved from broadest to narrowest: clear everything, then a named
        // layer, then all layers of one mode.
        if (payload.Clear)
        {
            // Clears every layer when clear_all is true, when blend mode is "all" or "*", or when
            // nothing narrows the request: no layer id, no mode text and no blend_mode field.
            if (clearAll || string.Equals(payload.BlendMode, "all", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(payload.BlendMode, "*", StringComparison.Ordinal) ||
                (string.IsNullOrWhiteSpace(layerKey) && string.IsNullOrWhiteSpace(modeText) && !hasExplicitMode))
            {
                ClearAllTints(payload.Unit);
                return payload.Unit;
            }

            // A named layer wins over any mode. For example, clearing with layer_id "poison"
            // removes only that layer, even if a mode is also given.
            if (!string.IsNullOrWhiteSpace(layerKey))
            {
                RemoveTintLayer(payload.Unit, layerKey!.Trim());
                return payload.Unit;
            }

            // Parsing here can yield ChangeColor for unknown text, so an unrecognised mode removes
            // ChangeColor layers. Only an explicit none, clear or default wipes the unit.
            var targetMode = ParseMode(string.IsNullOrWhiteSpace(modeText) ? payload.BlendMode : modeText);
            if (targetMode == BattleUnitMaterialMode.None)
                ClearAllTints(payload.Unit);
            else
                RemoveTintMode(payload.Unit, targetMode);
            return payload.Unit;
        }

        // A non-clear op whose mode parses to None still acts as a full clear of the unit.
        var mode = ParseMode(string.IsNullOrWhiteSpace(modeText) ? payload.BlendMode : modeText);
        if (mode == BattleUnitMaterialMode.None)
        {
            ClearAllTints(payload.Unit);
            return payload.Unit;
        }

        ApplyTint(payload.Unit, payload, nowSeconds, layerKey, mode, pulseSpeed, hasExplicitColor);
        return payload.Unit;
    }

    public int ApplyTintOpAtTick(TimelineOp op, int currentTick) =>
        ApplyTintOp(op, TicksToSeconds(currentTick));

    /// <summary>
    /// Adds or replaces a tint layer. When called directly, the mode defaults to parsing the
    /// payload blend text and the colour is assumed to be explicitly given. A Clear payload or None
    /// mode removes the named layer, otherwise every layer of the mode, otherwise all layers, and
    /// nothing is added.
    /// </summary>
    public void ApplyTint(
        int unitId,
        UnitTintOpPayload payload,
        double nowSeconds,
        string? layerKey = null,
        BattleUnitMaterialMode? explicitMode = null,
        float? pulseSpeedHz = null,
        bool hasExplicitColorHex = true)
    {
        if (unitId <= 0 || payload == null)
            return;

        var mode = explicitMode ?? ParseMode(payload.BlendMode);
        if (payload.Clear || mode == BattleUnitMaterialMode.None)
        {
            if (!string.IsNullOrWhiteSpace(layerKey))
                RemoveTintLayer(unitId, layerKey.Trim());
            else if (mode != BattleUnitMaterialMode.None)
                RemoveTintMode(unitId, mode);
            else
                ClearAllTints(unitId);
            return;
        }

        BattleTintRgba color;
        // When the hex colour fails to parse, or no colour was given, the mode's preset colour is
        // used.
        if (hasExplicitColorHex && BattleTintRgba.TryParseHex(payload.ColorHex, out var parsed))
        {
            // For preset modes, plain white "#FFFFFF" is read as "no colour chosen" and replaced
            // by the preset. For example, Stone with white gives StoneDefault, while ChangeColor
            // with white stays white.
            var preferPreset = mode == BattleUnitMaterialMode.Red ||
                               mode == BattleUnitMaterialMode.Stone ||
                               mode == BattleUnitMaterialMode.Freeze ||
                               mode == BattleUnitMaterialMode.Gray;
            color = preferPreset &&
                    string.Equals(payload.ColorHex.Trim(), "#FFFFFF", StringComparison.OrdinalIgnoreCase)
                ? GetDefaultColor(mode)
                : parsed;
        }
        else
        {
            color = GetDefaultColor(mode);
        }
        var intensity = float.IsNaN(payload.Intensity) || float.IsInfinity(payload.Intensity)
            ? 1f
            : Math.Clamp(payload.Intensity, 0f, 1f);
        var blendKind = ParseBlendKind(payload.BlendMode);
        // An explicit pulse rate is clamped to 0–20 Hz. A NaN or infinite rate, or none at all,
        // falls back to the mode or blend default, which is 3 Hz for red, pulse or flash and 0
        // otherwise.
        var pulseHz = pulseSpeedHz.HasValue
            ? (!float.IsNaN(pulseSpeedHz.Value) && !float.IsInfinity(pulseSpeedHz.Value)
                ? Math.Clamp(pulseSpeedHz.Value, 0f, 20f)
                : ResolveDefaultPulseHz(mode, payload.BlendMode))
            : ResolveDefaultPulseHz(mode, payload.BlendMode);
        // Zero or negative duration means the layer never expires by itself. It stays until it is
        // cleared or replaced.
        double? expires = payload.DurationTicks <= 0
            ? null
            : nowSeconds + TicksToSeconds(payload.DurationTicks);
        // Keys are trimmed here and in RemoveTintLayer, so " poison " and "poison" address the
        // same layer. Comparison is ordinal and case-sensitive.
        var key = string.IsNullOrWhiteSpace(layerKey) ? DefaultLayerKey(mode) : layerKey.Trim();

        if (!_tintStacks.TryGetValue(unitId, out var stack))
        {
            stack = new Dictionary<string, BattleUnitTintLayer>(StringComparer.Ordinal);
            _tintStacks[unitId] = stack;
        }

        // Sequence is pre-incremented so each layer gets a fresh, strictly larger stamp. Priority
        // is fixed from the mode at creation.
        stack[key] = new BattleUnitTintLayer(
            key,
            mode,
            GetPriority(mode),
            color,
            intensity,
            blendKind,
            pulseHz,
            nowSeconds,
            expires,
            ++_nextSequence);
    }

    /// <summary>
    /// Keys are collected first and removed afterwards, because a dictionary cannot be modified
    /// while it is being enumerated. Returns false when the unit has no layers of that mode.
    /// </summary>
    public bool RemoveTintMode(int unitId, BattleUnitMaterialMode mode)
    {
        if (!_tintStacks.TryGetValue(unitId, out var stack))
            return false;

        // The list is allocated lazily, so the common no-match case allocates nothing.
        List<string>? remove = null;
        foreach (var kv in stack)
        {
            if (kv.Value.Mode == mode)
            {
                remove ??= new List<string>();
                remove.Add(kv.Key);
            }
        }

        if (remove == null)
            return false;

        foreach (var key in remove)
            stack.Remove(key);
        // An emptied per-unit stack is dropped so HasAnyActiveState and GetTrackedUnits stop
        // reporting the unit.
        if (stack.Count == 0)
            _tintStacks.Remove(unitId);
        return true;
    }

    /// <summary>
    /// Returns whether a layer was actually removed. Blank keys and units with no stack return
    /// false without touching state.
    /// </summary>
    public bool RemoveTintLayer(int unitId, string layerKey)
    {
        if (string.IsNullOrWhiteSpace(layerKey) ||
            !_tintStacks.TryGetValue(unitId, out var stack))
            return false;

        var removed = stack.Remove(layerKey.Trim());
        if (stack.Count == 0)
            _tintStacks.Remove(unitId);
        return removed;
    }

    public void ClearAllTints(int unitId)
    {
        _tintStacks.Remove(unitId);
    }

    /// <summary>
    /// Selects one visible layer: the highest priority wins, and ties go to the larger sequence,
    /// meaning the newest. Expiry is not checked here, so a layer past its expiry time is still
    /// returned until Tick removes it.
    /// </summary>
    public BattleUnitTintLayer? GetActiveTint(int unitId)
    {
        if (!_tintStacks.TryGetValue(unitId, out var stack) || stack.Count == 0)
            return null;

        BattleUnitTintLayer? best = null;
        foreach (var layer in stack.Values)
        {
            // Example: ChangeColor (50, seq 1) then Red (50, seq 2) gives Red. A Stone layer (100)
            // beats both whatever its sequence.
            if (best == null ||
                layer.Priority > best.Priority ||
                (layer.Priority == best.Priority && layer.Sequence > best.Sequence))
            {
                best = layer;
            }
        }

        return best;
    }

    public int GetTintLayerCount(int unitId)
    {
        return _tintStacks.TryGetValue(unitId, out var stack) ? stack.Count : 0;
    }

    /// <summary>
    /// Same contract as ApplyTintOp: returns the unit id, or 0 for a null op or non-positive unit.
    /// </summary>
    public int ApplyPoseOp(TimelineOp op, double nowSeconds)
    {
        if (op == null)
            return 0;
        var payload = op.ReadPayload<UnitPoseOpPayload>();
        if (payload.Unit <= 0)
            return 0;
        ApplyPose(payload.Unit, payload, nowSeconds);
        return payload.Unit;
    }

    public int ApplyPoseOpAtTick(TimelineOp op, int currentTick) =>
        ApplyPoseOp(op, TicksToSeconds(currentTick));

    /// <summary>
    /// Replaces the unit's pose override. Clear removes it, so the effective pose returns to idle.
    /// </summary>
    public void ApplyPose(int unitId, UnitPoseOpPayload payload, double nowSeconds)
    {
        if (unitId <= 0 || payload == null)
            return;

        if (payload.Clear)
        {
            _poses.Remove(unitId);
            return;
        }

        var pose = NormalizePose(payload!.Pose);
        var holdTicks = Math.Max(0, payload.HoldTicks);
        // Looping idle with no hold is the same as having no override, so it removes the entry
        // instead of storing a redundant one.
        if (pose == "idle" && holdTicks == 0 && payload.Loop)
        {
            _poses.Remove(unitId);
            return;
        }

        // A hold of 0 ticks stores a pose that never expires on its own. A positive hold expires
        // that many ticks after nowSeconds.
        double? expires = holdTicks <= 0
            ? null
            : nowSeconds + TicksToSeconds(holdTicks);
        _poses[unitId] = new BattleUnitPoseOverride(
            pose,
            payload.Loop,
            nowSeconds,
            expires);
    }

    public BattleUnitPoseOverride? GetActivePose(int unitId)
    {
        return _poses.TryGetValue(unitId, out var pose) ? pose : null;
    }

    public string GetEffectivePose(int unitId)
    {
        return _poses.TryGetValue(unitId, out var pose) ? pose.Pose : "idle";
    }

    public void ClearPose(int unitId)
    {
        _poses.Remove(unitId);
    }

    public int ApplyScaleOp(TimelineOp op, double nowSeconds)
    {
        if (op == null)
            return 0;
        var payload = op.ReadPayload<UnitScaleOpPayload>();
        if (payload.Unit <= 0)
            return 0;
        ApplyScale(payload.Unit, payload, nowSeconds);
        return payload.Unit;
    }

    public int ApplyScaleOpAtTick(TimelineOp op, int currentTick) =>
        ApplyScaleOp(op, TicksToSeconds(currentTick));

    /// <summary>
    /// Starts a scale animation from the unit's currently evaluated scale, so a new op interrupts a
    /// running one without jumping. Targets are sanitised, so a bad value becomes 1. The branches
    /// below cover restoring to 1 over time, instantly setting or clearing a scale, and a timed
    /// animation.
    /// </summary>
    public void ApplyScale(int unitId, UnitScaleOpPayload payload, double nowSeconds)
    {
        if (unitId <= 0 || payload == null)
            return;

        // Must be evaluated before _scales is overwritten, because it reads the existing track.
        // With no track it returns 1.
        var (currentX, currentY, _) = EvaluateScale(unitId, nowSeconds);
        var targetX = BattleUnitFootScaleMath.SanitizeScale(payload.ScaleX);
        var targetY = BattleUnitFootScaleMath.SanitizeScale(payload.ScaleY);
        var duration = Math.Max(0, payload.DurationTicks);
        var durationSeconds = TicksToSeconds(duration);
        var ease = string.IsNullOrWhiteSpace(payload.Ease)
            ? "linear"
            : payload!.Ease!.Trim().ToLowerInvariant();

        // Both axes must be within 0.0001 of 1 for the target to count as neutral.
        var wantsRestoreToOne = MathF.Abs(targetX - 1f) < 0.0001f &&
                                MathF.Abs(targetY - 1f) < 0.0001f;

        // An instant restore drops all scale state. A timed restore eases from the current scale
        // back to 1 over the full duration and then expires.
        if (payload.Restore && wantsRestoreToOne)
        {
            if (duration <= 0)
            {
                _scales.Remove(unitId);
                _currentScales.Remove(unitId);
                return;
            }

            _scales[unitId] = new BattleUnitScaleTrack(
                currentX,
                currentY,
                1f,
                1f,
                ease,
                false,
                true,
                nowSeconds,
                durationSeconds,
                nowSeconds + durationSeconds);
            _currentScales[unitId] = (currentX, currentY);
            return;
        }

        // An instant non-neutral target is stored with zero duration and no expiry, so it persists
        // until another op or a clear. An instant neutral target simply removes the state.
        if (duration <= 0)
        {
            if (wantsRestoreToOne)
            {
                _scales.Remove(unitId);
                _currentScales.Remove(unitId);
                return;
            }

            _scales[unitId] = new BattleUnitScaleTrack(
                targetX,
                targetY,
                targetX,
                targetY,
                ease,
                false,
                false,
                nowSeconds,
                0,
                null);
            _currentScales[unitId] = (targetX, targetY);
            return;
        }

        // Timed track that expires at now + duration. The flag after the ease is true only for a
        // restore request whose target is not 1.
        _scales[unitId] = new BattleUnitScaleTrack(
            currentX,
            currentY,
            targetX,
            targetY,
            ease,
            payload.Restore && !wantsRestoreToOne,
            false,
            nowSeconds,
            durationSeconds,
            nowSeconds + durationSeconds);
        _currentScales[unitId] = (currentX, currentY);
    }

    /// <summary>
    /// Returns the scale at nowSeconds and whether a live track exists. A missing or expired track
    /// reports (1, 1, false), so callers see the neutral scale even before Tick removes the entry.
    /// </summary>
    public (float ScaleX, float ScaleY, bool HasTrack) EvaluateScale(int unitId, double nowSeconds)
    {
        if (!_scales.TryGetValue(unitId, out var track))
            return (1f, 1f, false);

        if (track.ExpiresAtSeconds.HasValue && nowSeconds >= track.ExpiresAtSeconds.Value)
            return (1f, 1f, false);

        // Zero-duration tracks are the persistent instant scales from ApplyScale and always report
        // their target.
        if (track.DurationSeconds <= 0)
            return (track.TargetScaleX, track.TargetScaleY, true);

        var elapsed = Math.Max(0, nowSeconds - track.StartedAtSeconds);

        if (track.IsRestoreToOne)
        {
            var alpha = BattleUnitFootScaleMath.EvaluateEase(
                track.Ease,
                (float)(elapsed / track.DurationSeconds));
            var outX = Lerp(track.FromScaleX, 1f, alpha);
            var outY = Lerp(track.FromScaleY, 1f, alpha);
            return (outX, outY, true);
        }

        // Pulse track: eases from start to target over the first half, then from target back to 1
        // over the second half. With a 1 s duration and a linear ease, elapsed 0.25 s gives
        // halfway to the target, and 0.75 s gives halfway back to 1.
        if (track.IsPulseRestore)
        {
            var half = track.DurationSeconds * 0.5d;
            if (elapsed <= half)
            {
                var localAlpha = half > 1e-6
                    ? BattleUnitFootScaleMath.EvaluateEase(track.Ease, (float)(elapsed / half))
                    : 1f;
                return (
                    Lerp(track.FromScaleX, track.TargetScaleX, localAlpha),
                    Lerp(track.FromScaleY, track.TargetScaleY, localAlpha),
                    true);
            }
            var localAlpha2 = half > 1e-6
                ? BattleUnitFootScaleMath.EvaluateEase(track.Ease, (float)((elapsed - half) / half))
                : 1f;
            return (
                Lerp(track.TargetScaleX, 1f, localAlpha2),
                Lerp(track.TargetScaleY, 1f, localAlpha2),
                true);
        }

        // A normal track eases only over min(duration, 0.2 s) and then holds the target. For a 0.5
        // s track at elapsed 0.1 s, progress is 0.1 / 0.2 = 0.5. From 0.2 s to 0.5 s it holds the
        // target, and from 0.5 s it reads as 1.
        var rampDuration = Math.Min(track.DurationSeconds, DefaultScaleRampSeconds);
        var progress = rampDuration > 1e-6
            ? (float)Math.Min(1d, elapsed / rampDuration)
            : 1f;
        var eased = BattleUnitFootScaleMath.EvaluateEase(track.Ease, progress);
        return (
            Lerp(track.FromScaleX, track.TargetScaleX, eased),
            Lerp(track.FromScaleY, track.TargetScaleY, eased),
            true);
    }

    public (float ScaleX, float ScaleY, bool HasTrack) EvaluateScaleAtTick(int unitId, int currentTick) =>
        EvaluateScale(unitId, TicksToSeconds(currentTick));

    public void ClearScale(int unitId)
    {
        _scales.Remove(unitId);
        _currentScales.Remove(unitId);
    }

    /// <summary>
    /// Advances time: removes expired tint layers, poses and scale tracks, and refreshes the cached
    /// scale of each live track. Returns the ids of units whose state changed, or was re-evaluated,
    /// as an empty array when there are none.
    /// </summary>
    public IReadOnlyCollection<int> Tick(double nowSeconds)
    {
        HashSet<int>? changed = null;

        if (_tintStacks.Count > 0)
        {
            // The key list is copied because _tintStacks can lose entries inside the loop.
            var tintUnits = new List<int>(_tintStacks.Keys);
            foreach (var unitId in tintUnits)
            {
                var stack = _tintStacks[unitId];
                List<string>? expired = null;
                foreach (var kv in stack)
                {
                    if (kv.Value.ExpiresAtSeconds.HasValue &&
                        nowSeconds >= kv.Value.ExpiresAtSeconds.Value)
                    {
                        expired ??= new List<string>();
                        expired.Add(kv.Key);
                    }
                }

                if (expired != null)
                {
                    foreach (var key in expired)
                        stack.Remove(key);
                    // An emptied stack is removed so the unit stops counting as tracked.
                    if (stack.Count == 0)
                        _tintStacks.Remove(unitId);
                    (changed ??= new HashSet<int>()).Add(unitId);
                }
            }
        }

        if (_poses.Count > 0)
        {
            List<int>? expired = null;
            foreach (var kv in _poses)
            {
                if (kv.Value.ExpiresAtSeconds.HasValue &&
                    nowSeconds >= kv.Value.ExpiresAtSeconds.Value)
                {
                    expired ??= new List<int>();
                    expired.Add(kv.Key);
                }
            }

            if (expired != null)
            {
                foreach (var unitId in expired)
                {
                    _poses.Remove(unitId);
                    (changed ??= new HashSet<int>()).Add(unitId);
                }
            }
        }

        if (_scales.Count > 0)
        {
            var scaleUnits = new List<int>(_scales.Keys);
            foreach (var unitId in scaleUnits)
            {
                var track = _scales[unitId];
                if (track.ExpiresAtSeconds.HasValue &&
                    nowSeconds >= track.ExpiresAtSeconds.Value)
                {
                    _scales.Remove(unitId);
                    _currentScales.Remove(unitId);
                    (changed ??= new HashSet<int>()).Add(unitId);
                    continue;
                }

                // Every unit with a live scale track is reported on each Tick, not only those that
                // expired, because its evaluated scale can change every frame.
                var evaluated = EvaluateScale(unitId, nowSeconds);
                _currentScales[unitId] = (evaluated.ScaleX, evaluated.ScaleY);
                (changed ??= new HashSet<int>()).Add(unitId);
            }
        }

        // The returned set is a new instance per call, and null is never returned.
        return changed == null ? Array.Empty<int>() : changed;
    }

    public IReadOnlyCollection<int> TickAt(int currentTick) => Tick(TicksToSeconds(currentTick));

    /// <summary>
    /// Union of the units with any tint, pose or scale entry. Each id appears once.
    /// </summary>
    public IEnumerable<int> GetTrackedUnits()
    {
        var set = new HashSet<int>();
        foreach (var key in _tintStacks.Keys) set.Add(key);
        foreach (var key in _poses.Keys) set.Add(key);
        foreach (var key in _scales.Keys) set.Add(key);
        return set;
    }

    /// <summary>
    /// Drops all override state for one unit, including its cached scale.
    /// </summary>
    public void ClearUnit(int unitId)
    {
        _tintStacks.Remove(unitId);
        _poses.Remove(unitId);
        _scales.Remove(unitId);
        _currentScales.Remove(unitId);
    }

    public void ClearAll()
    {
        _tintStacks.Clear();
        _poses.Clear();
        _scales.Clear();
        _currentScales.Clear();
    }

    /// <summary>
    /// t is clamped, so ease values outside [0, 1] never overshoot the endpoints.
    /// </summary>
    private static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    /// <summary>
    /// Red mode pulses regardless of blend text. Otherwise only the pulse and flash blend names
    /// pulse, and everything else is steady (0 Hz).
    /// </summary>
    private static float ResolveDefaultPulseHz(BattleUnitMaterialMode mode, string? blendMode)
    {
        if (mode == BattleUnitMaterialMode.Red)
            return DefaultRedPulseHz;
        if (!string.IsNullOrWhiteSpace(blendMode))
        {
            var normalized = blendMode.Trim().ToLowerInvariant();
            if (normalized is "pulse" or "flash" or "red_pulse" or "red_flash")
                return DefaultRedPulseHz;
        }

        return 0f;
    }

    /// <summary>
    /// Returns the field only when it is a JSON string. Missing fields, or fields of another JSON
    /// kind, give null, which lets the ?? chains fall through to the next candidate.
    /// </summary>
    private static string? ReadOptionalString(TimelineOp op, string key)
    {
        if (op.Fields != null &&
            op.Fields.TryGetValue(key, out var element) &&
            element.ValueKind == System.Text.Json.JsonValueKind.String)
        {
            return element.GetString();
        }

        return null;
    }

    /// <summary>
    /// Accepts only JSON numbers that TryGetSingle can read as a float. Anything else gives null,
    /// so the caller uses the mode default.
    /// </summary>
    private static float? ReadOptionalFloat(TimelineOp op, string key)
    {
        if (op.Fields != null &&
            op.Fields.TryGetValue(key, out var element) &&
            element.ValueKind == System.Text.Json.JsonValueKind.Number &&
            element.TryGetSingle(out var value))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// A missing field or a non-boolean value reads as false, so only a literal JSON true enables
    /// the option.
    /// </summary>
    private static bool ReadOptionalBool(TimelineOp op, string key)
    {
        if (op.Fields != null &&
            op.Fields.TryGetValue(key, out var element) &&
            (element.ValueKind == System.Text.Json.JsonValueKind.True ||
             element.ValueKind == System.Text.Json.JsonValueKind.False))
        {
            return element.GetBoolean();
        }

        return false;
    }
}
