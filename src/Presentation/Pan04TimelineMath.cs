/*
 * Reads, checks and times the timeline ops for lingbao stages, jump attacks, flash moves, forced
 * moves and failed actions, then turns an accepted op into per-tick motion samples. A raw op is
 * first deserialized by TryReadPayloadSafe, which turns expected parse exceptions into an error
 * string, and then checked by the validator for its kind. TryValidatePan04Op and
 * GetOpDurationTicks choose a reader by op name. Scheduling resolves an absolute start tick with
 * TryResolveSubmitStartTick and keeps start plus duration within int range with
 * TryValidateOpScheduleRange. The Sample methods take a start tick, an already-read payload and a
 * possibly fractional current tick, and turn negative tick counts into zero instead of rejecting
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation
{
    /// <summary>
    /// Client-local shared helpers for PAN-04 timeline ops.
    ///
    /// The helpers are pure: they read and validate op payloads and compute timing and motion samples
    /// without mutating any state. Clients may use them as local presentation helpers only.
    /// </summary>
    public static class Pan04TimelineMath
    {
        /// <summary>
        /// Ticks per second of the timeline clock; every conversion between ticks and microseconds
        /// below uses it.
        /// </summary>
        public const int TickRate = 60;
        /// <summary>
        /// The same rate as a double, so the conversions divide in floating point rather than in
        /// integer arithmetic.
        /// </summary>
        public const double TicksPerSecond = TickRate;
        /// <summary>
        /// Upper bound on a single duration or on the summed phase ticks of one op; at 60 ticks per
        /// second, 36000 ticks is 600 seconds.
        /// </summary>
        public const int MaxDurationTicks = 36000;

        /// <summary>
        /// NormalizeLingBaoStage compares against these after trimming and lowering case, so they
        /// must stay lower case.
        /// </summary>
        public const string LingBaoStagePre = "pre";
        public const string LingBaoStageMain = "main";
        public const string LingBaoStagePost = "post";

        /// <summary>
        /// The last two are the short-abort outcomes, which end a stage sequence after the pre
        /// stage in ComputeLingBaoBoundaries.
        /// </summary>
        public const string LingBaoOutcomeTriggered = "triggered";
        public const string LingBaoOutcomeInsufficientYuan = "insufficient_yuan";
        public const string LingBaoOutcomeNotTriggered = "not_triggered";

        /// <summary>
        /// With settle the unit stays at the target and the return phase adds no ticks; return_home
        /// adds the return phase.
        /// </summary>
        public const string ForceMoveFinishReturnHome = "return_home";
        public const string ForceMoveFinishSettle = "settle";

        /// <summary>
        /// Fallback returned by ResolveActionFailTipText when the payload text is missing or only
        /// whitespace.
        /// </summary>
        public const string DefaultActionFailTipText = "行动失败";
        /// <summary>
        /// 12 ticks is 0.2 seconds; with the twelve evade offsets below, each offset would then
        /// last exactly one tick.
        /// </summary>
        public const int ActionFailDefaultDurationTicks = 12;

        public const int SwallowPerformId = 70140;
        public const int SwallowHideVictimTick = 21;

        /// <summary>
        /// Holds 23 ids; TryGetLockedLingBaoRecipeId builds a recipe id only for these.
        /// </summary>
        public static readonly IReadOnlyList<int> LockedLingBaoIds = new[]
        {
            7500, 7501, 7503, 7504, 7505, 7506, 7507, 7511, 7513,
            7515, 7517, 7518, 7519, 7520, 7526, 7527, 7528, 7531,
            7542, 7543, 7544, 7545, 7547,
        };

        /// <summary>
        /// Must stay declared after LockedLingBaoIds: static initializers run in textual order, and
        /// reading the list before it is assigned would pass null to the HashSet constructor, which
        /// throws.
        /// </summary>
        private static readonly HashSet<int> LockedLingBaoIdSet = new(LockedLingBaoIds);

        public static bool IsLockedLingBaoId(int performId)
        {
            return LockedLingBaoIdSet.Contains(performId);
        }

        /// <summary>
        /// A locked id such as 7500 yields "official:7500"; any other id returns false with an
        /// empty string, so the out value is never null.
        /// </summary>
        public static bool TryGetLockedLingBaoRecipeId(int performId, out string recipeId)
        {
            if (LockedLingBaoIdSet.Contains(performId))
            {
                recipeId = $"official:{performId}";
                return true;
            }

            recipeId = string.Empty;
            return false;
        }

        /// <summary>
        /// Rejects NaN and both infinities; coordinates, curve heights, alphas and clock readings
        /// pass through this before any arithmetic.
        /// </summary>
        public static bool IsFinite(double value) => !double.IsNaN(value) && !double.IsInfinity(value);
        public static bool IsFinite(float value) => !float.IsNaN(value) && !float.IsInfinity(value);

        /// <summary>
        /// Unit ids must be positive; every Validate method rejects zero and negatives through
        /// this.
        /// </summary>
        public static bool IsValidUnit(int unit) => unit > 0;
        /// <summary>
        /// Both coordinates must be present and finite; a null in either one fails.
        /// </summary>
        public static bool IsValidCoord(double? toX, double? toY) => toX.HasValue && toY.HasValue && IsFinite(toX.Value) && IsFinite(toY.Value);

        /// <summary>
        /// Returns the lower-case stage name, or null for empty, whitespace or unknown input; for
        /// example " MAIN " gives "main".
        /// </summary>
        public static string? NormalizeLingBaoStage(string? stage)
        {
            if (string.IsNullOrWhiteSpace(stage)) return null;
            var normalized = stage.Trim().ToLowerInvariant();
            return normalized is LingBaoStagePre or LingBaoStageMain or LingBaoStagePost ? normalized : null;
        }

        /// <summary>
        /// Unlike the stage, a missing outcome is not an error: null or whitespace counts as
        /// "triggered". Unknown text such as "skip" gives null, which ValidateLingBaoStage reports
        /// as invalid.
        /// </summary>
        public static string? NormalizeLingBaoOutcome(string? outcome)
        {
            if (string.IsNullOrWhiteSpace(outcome)) return LingBaoOutcomeTriggered;
            var normalized = outcome.Trim().ToLowerInvariant();
            return normalized is LingBaoOutcomeTriggered
                or LingBaoOutcomeInsufficientYuan
                or LingBaoOutcomeNotTriggered
                ? normalized : null;
        }

        /// <summary>
        /// True only for the two outcomes that abort after the pre stage; empty input gives false,
        /// which matches the "triggered" default in NormalizeLingBaoOutcome.
        /// </summary>
        public static bool IsLingBaoShortAbortOutcome(string? outcome)
        {
            if (string.IsNullOrWhiteSpace(outcome)) return false;
            return outcome.Trim().ToLowerInvariant() is LingBaoOutcomeInsufficientYuan or LingBaoOutcomeNotTriggered;
        }

        /// <summary>
        /// Strict form used by validation: empty input defaults to return_home, and unknown text
        /// gives null so the op is rejected.
        /// </summary>
        public static string? NormalizeForceMoveFinishStrict(string? finish)
        {
            if (string.IsNullOrWhiteSpace(finish)) return ForceMoveFinishReturnHome;
            var normalized = finish.Trim().ToLowerInvariant();
            return normalized is ForceMoveFinishReturnHome or ForceMoveFinishSettle ? normalized : null;
        }

        /// <summary>
        /// Lenient form used once a payload is accepted: only "settle", ignoring case and
        /// surrounding spaces, gives settle; anything else, including null or unknown text, gives
        /// return_home.
        /// </summary>
        public static string NormalizeForceMoveFinish(string? finish)
        {
            return string.Equals(finish?.Trim(), ForceMoveFinishSettle, StringComparison.OrdinalIgnoreCase)
                ? ForceMoveFinishSettle : ForceMoveFinishReturnHome;
        }

        /// <summary>
        /// Supplied text is trimmed; text that is only whitespace counts as missing.
        /// </summary>
        public static string ResolveActionFailTipText(string? tipText)
        {
            return string.IsNullOrWhiteSpace(tipText) ? DefaultActionFailTipText : tipText.Trim();
        }

        /// <summary>
        /// Checks run in order: unit, stage, duration within 0..MaxDurationTicks, then outcome. The
        /// first failure sets error and returns false, and a null outcome passes.
        /// </summary>
        public static bool ValidateLingBaoStage(LingBaoStageOpPayload? payload, out string error)
        {
            if (payload is null)
            {
                error = "lingbao_stage payload is null";
                return false;
            }

            if (!IsValidUnit(payload.Unit)) { error = $"invalid unit={payload.Unit}"; return false; }
            if (NormalizeLingBaoStage(payload.Stage) is null) { error = $"invalid stage='{payload.Stage}'"; return false; }
            if (payload.DurationTicks < 0 || payload.DurationTicks > MaxDurationTicks) { error = $"invalid duration_ticks={payload.DurationTicks}"; return false; }
            if (payload.Outcome is not null && NormalizeLingBaoOutcome(payload.Outcome) is null) { error = $"invalid outcome='{payload.Outcome}'"; return false; }

            // On success error is set to null despite its non-nullable type, so callers should
            // read it only after a false return.
            error = null!;
            return true;
        }

        /// <summary>
        /// Each phase count must be non-negative and their sum must be within MaxDurationTicks.
        /// Curve height must be finite and not negative, and alphas may be null, but every entry
        /// that is present must be finite.
        /// </summary>
        public static bool ValidateJumpAttack(JumpAttackOpPayload? payload, out string error)
        {
            if (payload is null) { error = "jump_attack payload is null"; return false; }
            if (!IsValidUnit(payload.Unit)) { error = $"invalid unit={payload.Unit}"; return false; }
            if (!IsValidCoord(payload.ToX, payload.ToY)) { error = $"missing or non-finite coordinates to_x={payload.ToX} to_y={payload.ToY}"; return false; }

            if (payload.OutTicks < 0 || payload.HoldTicks < 0 || payload.BackTicks < 0)
            { error = $"negative ticks out={payload.OutTicks} hold={payload.HoldTicks} back={payload.BackTicks}"; return false; }

            // Summed in long so three large ints cannot wrap to a small or negative total before
            // the limit check.
            var total = (long)payload.OutTicks + payload.HoldTicks + payload.BackTicks;
            if (total > MaxDurationTicks) { error = $"duration overflow total={total}"; return false; }
            if (!IsFinite(payload.CurveHeight) || payload.CurveHeight < 0) { error = $"invalid curve_height={payload.CurveHeight}"; return false; }

            if (payload.Alphas is not null)
            {
                for (var i = 0; i < payload.Alphas.Length; i++)
                {
                    if (!IsFinite(payload.Alphas[i])) { error = $"non-finite alpha at index {i}"; return false; }
                }
            }

            error = null!;
            return true;
        }

        /// <summary>
        /// Makes the same unit, coordinate and phase-sum checks as jump_attack; this payload has no
        /// curve or alpha data to check.
        /// </summary>
        public static bool ValidateFlashMove(FlashMoveOpPayload? payload, out string error)
        {
            if (payload is null) { error = "flash_move payload is null"; return false; }
            if (!IsValidUnit(payload.Unit)) { error = $"invalid unit={payload.Unit}"; return false; }
            if (!IsValidCoord(payload.ToX, payload.ToY)) { error = $"missing or non-finite coordinates to_x={payload.ToX} to_y={payload.ToY}"; return false; }

            if (payload.HideTicks < 0 || payload.StrikeTicks < 0 || payload.BackHideTicks < 0)
            { error = $"negative ticks hide={payload.HideTicks} strike={payload.StrikeTicks} back_hide={payload.BackHideTicks}"; return false; }

            var total = (long)payload.HideTicks + payload.StrikeTicks + payload.BackHideTicks;
            if (total > MaxDurationTicks) { error = $"duration overflow total={total}"; return false; }

            error = null!;
            return true;
        }

        /// <summary>
        /// Finish must be empty, "return_home" or "settle". Move and return ticks both count
        /// against MaxDurationTicks, even when settle leaves the return unused.
        /// </summary>
        public static bool ValidateForceMove(ForceMoveOpPayload? payload, out string error)
        {
            if (payload is null) { error = "force_move payload is null"; return false; }
            if (!IsValidUnit(payload.Unit)) { error = $"invalid unit={payload.Unit}"; return false; }
            if (!IsValidCoord(payload.ToX, payload.ToY)) { error = $"missing or non-finite coordinates to_x={payload.ToX} to_y={payload.ToY}"; return false; }

            if (payload.MoveTicks < 0 || payload.ReturnTicks < 0) { error = $"negative ticks move={payload.MoveTicks} return={payload.ReturnTicks}"; return false; }
            var total = (long)payload.MoveTicks + payload.ReturnTicks;
            if (total > MaxDurationTicks) { error = $"duration overflow total={total}"; return false; }
            if (NormalizeForceMoveFinishStrict(payload.Finish) is null) { error = $"invalid finish='{payload.Finish}'"; return false; }

            error = null!;
            return true;
        }

        /// <summary>
        /// Only unit and duration range are checked; a zero duration is valid and makes
        /// SampleActionFail report Completed at once.
        /// </summary>
        public static bool ValidateActionFail(ActionFailOpPayload? payload, out string error)
        {
            if (payload is null) { error = "action_fail payload is null"; return false; }
            if (!IsValidUnit(payload.Unit)) { error = $"invalid unit={payload.Unit}"; return false; }
            if (payload.DurationTicks < 0 || payload.DurationTicks > MaxDurationTicks) { error = $"invalid duration_ticks={payload.DurationTicks}"; return false; }

            error = null!;
            return true;
        }

        // ---------------------------------------------------------------
        // Safe payload read + validate (no throw)
        // ---------------------------------------------------------------
        private static bool TryReadPayloadSafe<TPayload>(TimelineOp? op, out TPayload? payload, out string error)
            where TPayload : class, new()
        {
            // A null op fails here. JSON, format, invalid-operation, not-supported and overflow
            // exceptions become an error string naming the op, and any other exception type still
            // propagates to the caller.
            if (op is null)
            {
                payload = null;
                error = "timeline op is null";
                return false;
            }

            try
            {
                payload = op.ReadPayload<TPayload>();
                error = null!;
                return true;
            }
            catch (Exception ex) when (
                ex is JsonException or FormatException or InvalidOperationException or
                      NotSupportedException or OverflowException)
            {
                payload = null;
                error = $"malformed payload for op='{op.Op}': {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Each TryRead method reads and then validates. &amp;&amp; skips validation when reading
        /// fails, and a validation failure overwrites error while payload keeps the value that was
        /// read, so a false return can still come with a non-null payload.
        /// </summary>
        public static bool TryReadLingBaoStagePayload(TimelineOp? op, out LingBaoStageOpPayload? payload, out string error)
            => TryReadPayloadSafe(op, out payload, out error) && ValidateLingBaoStage(payload, out error);

        public static bool TryReadJumpAttackPayload(TimelineOp? op, out JumpAttackOpPayload? payload, out string error)
            => TryReadPayloadSafe(op, out payload, out error) && ValidateJumpAttack(payload, out error);

        public static bool TryReadFlashMovePayload(TimelineOp? op, out FlashMoveOpPayload? payload, out string error)
            => TryReadPayloadSafe(op, out payload, out error) && ValidateFlashMove(payload, out error);

        public static bool TryReadForceMovePayload(TimelineOp? op, out ForceMoveOpPayload? payload, out string error)
            => TryReadPayloadSafe(op, out payload, out error) && ValidateForceMove(payload, out error);

        public static bool TryReadActionFailPayload(TimelineOp? op, out ActionFailOpPayload? payload, out string error)
            => TryReadPayloadSafe(op, out payload, out error) && ValidateActionFail(payload, out error);

        // ---------------------------------------------------------------
        // Unified op validation
        // ---------------------------------------------------------------
        public static bool TryValidatePan04Op(TimelineOp? op, out string error)
        {
            // Reads and checks an op of any of the five kinds and discards the payload, keeping
            // only the verdict and the error text.
            if (op is null)
            {
                error = "timeline op is null";
                return false;
            }

            // Matching uses the exact, case-sensitive op name; any other name goes to
            // FailUnknownPan04Op.
            return op.Op switch
            {
                "lingbao_stage" => TryReadLingBaoStagePayload(op, out _, out error),
                "jump_attack" => TryReadJumpAttackPayload(op, out _, out error),
                "flash_move" => TryReadFlashMovePayload(op, out _, out error),
                "force_move" => TryReadForceMovePayload(op, out _, out error),
                "action_fail" => TryReadActionFailPayload(op, out _, out error),
                _ => FailUnknownPan04Op(op.Op, out error),
            };
        }

        // ---------------------------------------------------------------
        // op duration
        // ---------------------------------------------------------------
        public static int GetOpDurationTicks(TimelineOp? op)
        {
            // Gives 0 for a null op, an unknown name, or a payload that fails reading or
            // validation, so this value alone cannot tell a rejected op from a zero-length one.
            if (op is null) return 0;

            switch (op.Op)
            {
                case "lingbao_stage":
                    // Validation already rejects negatives; Math.Max keeps each term non-negative
                    // regardless.
                    return TryReadLingBaoStagePayload(op, out var lingbao, out _) && lingbao is not null
                        ? Math.Max(0, lingbao.DurationTicks) : 0;

                case "jump_attack":
                    return TryReadJumpAttackPayload(op, out var jump, out _) && jump is not null
                        ? Math.Max(0, jump.OutTicks) + Math.Max(0, jump.HoldTicks) + Math.Max(0, jump.BackTicks) : 0;

                case "flash_move":
                    return TryReadFlashMovePayload(op, out var flash, out _) && flash is not null
                        ? Math.Max(0, flash.HideTicks) + Math.Max(0, flash.StrikeTicks) + Math.Max(0, flash.BackHideTicks) : 0;

                case "force_move":
                    if (TryReadForceMovePayload(op, out var force, out _) && force is not null)
                    {
                        // With settle only the move phase counts; for example move 20 and return
                        // 15 give 20 with settle and 35 with return_home.
                        var settle = string.Equals(NormalizeForceMoveFinish(force.Finish), ForceMoveFinishSettle, StringComparison.Ordinal);
                        return Math.Max(0, force.MoveTicks) + (settle ? 0 : Math.Max(0, force.ReturnTicks));
                    }

                    return 0;

                case "action_fail":
                    return TryReadActionFailPayload(op, out var fail, out _) && fail is not null
                        ? Math.Max(0, fail.DurationTicks) : 0;

                default:
                    return 0;
            }
        }

        // ---------------------------------------------------------------
        // Schedule range validation
        // ---------------------------------------------------------------
        public static bool TryValidateOpScheduleRange(int opTick, int durationTicks, int submitStartTick, out string error)
        {
            // Checked before scheduling: all three inputs must be non-negative, and both end ticks
            // must fit in int. The sums are done in long so they cannot wrap.
            if (opTick < 0) { error = $"negative op.T={opTick}"; return false; }
            if (durationTicks < 0) { error = $"negative duration_ticks={durationTicks}"; return false; }
            if (submitStartTick < 0) { error = $"negative submit_start_tick={submitStartTick}"; return false; }
            if ((long)opTick + durationTicks > int.MaxValue) { error = $"op tick range overflow t={opTick} dur={durationTicks}"; return false; }
            if ((long)submitStartTick + durationTicks > int.MaxValue) { error = $"submit tick range overflow start={submitStartTick} dur={durationTicks}"; return false; }

            error = null!;
            return true;
        }

        /// <summary>
        /// Chooses the absolute tick an op starts at. While a timeline plays, the op is aligned to
        /// the timeline base; otherwise it is offset from the current monotonic tick.
        /// </summary>
        public static bool TryResolveSubmitStartTick(
            int opTick,
            int timelineBaseTick,
            double monotonicTick,
            bool isTimelinePlaying,
            bool isAdhocInjection,
            out int submitStartTick,
            out string error)
        {
            // Set first, so every failure path leaves 0 in the out value.
            submitStartTick = 0;
            if (opTick < 0) { error = $"negative op.T={opTick}"; return false; }

            // Adhoc injections are not aligned to the running timeline base; they are scheduled
            // relative to the current monotonic tick instead.
            if (isTimelinePlaying && !isAdhocInjection)
            {
                // Base 1000 and op.T 30 give 1030. The long sum also rejects a negative base that
                // would give a negative start.
                long aligned = (long)timelineBaseTick + (long)opTick;
                if (aligned < 0 || aligned > int.MaxValue)
                {
                    error = $"submit start tick overflow base={timelineBaseTick} t={opTick}";
                    return false;
                }

                submitStartTick = (int)aligned;
                error = null!;
                return true;
            }

            // Rounded up so a fractional clock reading never schedules the op before the present
            // moment; 512.3 with op.T 30 gives 513 + 30 = 543.
            double nowTicks = Math.Ceiling(monotonicTick);
            // NaN, infinity, negative readings and readings beyond int range are rejected before
            // the cast to long.
            if (!IsFinite(nowTicks) || nowTicks < 0 || nowTicks > int.MaxValue)
            {
                error = $"monotonic tick out of range now={monotonicTick}";
                return false;
            }

            long aligned2 = (long)nowTicks + opTick;
            if (aligned2 > int.MaxValue)
            {
                error = $"submit start tick overflow now={nowTicks} t={opTick}";
                return false;
            }

            submitStartTick = (int)aligned2;
            error = null!;
            return true;
        }

        /// <summary>
        /// Shared failure for unknown names, so the switch arm can set error and return false in
        /// one expression.
        /// </summary>
        private static bool FailUnknownPan04Op(string opName, out string error)
        {
            error = $"not a pan04 op: '{opName}'";
            return false;
        }

        /// <summary>
        /// Lays out the pre, main and post stages back to back from startTick; a negative duration
        /// counts as 0.
        /// </summary>
        public static LingBaoStageBoundaries ComputeLingBaoBoundaries(
            int startTick,
            int preDurationTicks,
            int mainDurationTicks,
            int postDurationTicks,
            string? outcome)
        {
            int pre = Math.Max(0, preDurationTicks);
            int main = Math.Max(0, mainDurationTicks);
            int post = Math.Max(0, postDurationTicks);
            int preEnd = startTick + pre;

            // A short-abort outcome shrinks main and post to zero length at preEnd and shows only
            // pre; start 100 with pre 10 puts every later boundary at 110, with a total of 10.
            if (IsLingBaoShortAbortOutcome(outcome))
            {
                return new LingBaoStageBoundaries(startTick, preEnd, preEnd, preEnd, preEnd, preEnd,
                    ShortAborted: true, ShowPre: true, ShowMain: false, ShowPost: false,
                    TotalDurationTicks: pre);
            }

            // Normal case: start 100, pre 10, main 30 and post 5 give preEnd 110, mainEnd 140, end
            // 145 and a total of 45.
            int mainEnd = preEnd + main;
            int totalEnd = mainEnd + post;
            return new LingBaoStageBoundaries(startTick, preEnd, preEnd, mainEnd, mainEnd, totalEnd,
                ShortAborted: false, ShowPre: true, ShowMain: true, ShowPost: true,
                TotalDurationTicks: pre + main + post);
        }

        /// <summary>
        /// A parabola that is 0 at both ends and reaches curveHeight at the midpoint; height 40
        /// gives 40 at 0.5 and 30 at 0.25. Non-finite input or a non-positive height gives 0, and
        /// progress is clamped to 0..1.
        /// </summary>
        public static double SampleJumpHeight(double progress01, double curveHeight)
        {
            if (!IsFinite(progress01) || !IsFinite(curveHeight) || curveHeight <= 0) return 0;
            double t = Math.Clamp(progress01, 0, 1);
            return 4.0 * curveHeight * t * (1 - t);
        }

        /// <summary>
        /// Treats the array as evenly spaced keyframes across progress 0..1 and interpolates
        /// linearly between neighbours; null or empty means fully opaque, and a single entry is a
        /// constant.
        /// </summary>
        public static float SampleAlphaArray(float[]? alphas, double progress01)
        {
            if (alphas is null || alphas.Length == 0) return 1f;
            if (alphas.Length == 1) return IsFinite(alphas[0]) ? Math.Clamp(alphas[0], 0f, 1f) : 1f;

            double t = IsFinite(progress01) ? Math.Clamp(progress01, 0, 1) : 0;
            // Alphas {0, 1, 0.5} at progress 0.75 give scaled 1.5, from 1, to 2, segT 0.5, and a
            // result of 0.75. At progress 1, from and to are both the last index.
            double scaled = t * (alphas.Length - 1);
            int from = Math.Clamp((int)Math.Floor(scaled), 0, alphas.Length - 1);
            int to = Math.Min(from + 1, alphas.Length - 1);
            double segT = scaled - from;

            // Each keyframe is clamped to 0..1 and a non-finite one counts as 1, so a bad entry
            // shows as opaque rather than spreading NaN.
            float a = IsFinite(alphas[from]) ? Math.Clamp(alphas[from], 0f, 1f) : 1f;
            float b = IsFinite(alphas[to]) ? Math.Clamp(alphas[to], 0f, 1f) : 1f;
            return Math.Clamp((float)(a + (b - a) * segT), 0f, 1f);
        }

        /// <summary>
        /// Multiplies the two opacities after clamping each to 0..1; 0.5 and 0.8 give 0.4. A
        /// non-finite input counts as 1, which leaves the other opacity unchanged.
        /// </summary>
        public static float CombineOpacity(float baseOpacity, float pan04Opacity)
        {
            float b = IsFinite(baseOpacity) ? Math.Clamp(baseOpacity, 0f, 1f) : 1f;
            float p = IsFinite(pan04Opacity) ? Math.Clamp(pan04Opacity, 0f, 1f) : 1f;
            return Math.Clamp(b * p, 0f, 1f);
        }

        /// <summary>
        /// Adds the two heights, treating a non-finite one as 0.
        /// </summary>
        public static double CombineHeightOffset(double baseHeight, double pan04Height)
        {
            double b = IsFinite(baseHeight) ? baseHeight : 0;
            double p = IsFinite(pan04Height) ? pan04Height : 0;
            return b + p;
        }

        /// <summary>
        /// Converts a microsecond interval into whole ticks at the given playback speed, truncating
        /// any fraction; 500000 µs at speed 2 gives 0.5 × 60 × 2 = 60 ticks. A clock reading at or
        /// before the start gives 0.
        /// </summary>
        public static int ElapsedTicksSince(ulong nowUsec, ulong startedUsec, double speedMultiplier)
        {
            if (nowUsec <= startedUsec) return 0;
            // A non-finite speed counts as 0.01, and any speed below 0.01 is raised to it, so
            // elapsed ticks never go negative.
            double mul = IsFinite(speedMultiplier) ? Math.Max(0.01, speedMultiplier) : 0.01;
            double elapsed = (nowUsec - startedUsec) * TicksPerSecond * mul / 1_000_000.0;
            // Saturates at int.MaxValue instead of overflowing the cast.
            return elapsed >= int.MaxValue ? int.MaxValue : (int)elapsed;
        }

        /// <summary>
        /// Inverse of ElapsedTicksSince: 30 ticks at speed 1 give 500000 µs, and a zero or negative
        /// delta gives 0.
        /// </summary>
        public static ulong TickDeltaToUsec(int deltaTicks, double speedMultiplier)
        {
            if (deltaTicks <= 0) return 0;
            // The 0.01 floor keeps the divisor positive, so a zero, negative or non-finite speed
            // cannot divide by zero.
            double mul = IsFinite(speedMultiplier) ? Math.Max(0.01, speedMultiplier) : 0.01;
            return (ulong)(deltaTicks * 1_000_000.0 / (TicksPerSecond * mul));
        }

        /// <summary>
        /// Samples the out, hold and back phases at a possibly fractional tick. A phase of zero
        /// length is skipped by its &gt; 0 guard, which also keeps the divisions below from
        /// dividing by zero.
        /// </summary>
        public static Pan04MotionSample SampleJumpAttack(
            in Pan04Point startPos,
            in Pan04Point targetPos,
            in Pan04Point returnPos,
            int startTick,
            JumpAttackOpPayload payload,
            double currentTick)
        {
            int outTicks = Math.Max(0, payload.OutTicks);
            int holdTicks = Math.Max(0, payload.HoldTicks);
            int backTicks = Math.Max(0, payload.BackTicks);
            int outEnd = startTick + outTicks;
            int holdEnd = outEnd + holdTicks;
            int backEnd = holdEnd + backTicks;

            // Before startTick the unit sits at startPos in the Idle phase.
            if (currentTick < startTick)
                return new Pan04MotionSample(startPos.X, startPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Idle, false);

            // With start 100, out 20, hold 10 and back 20, tick 110 gives t 0.5 on the way out,
            // and the arc height and alpha keyframes are sampled at the same t.
            if (outTicks > 0 && currentTick < outEnd)
            {
                double t = (currentTick - startTick) / outTicks;
                var pos = Pan04Point.Lerp(startPos, targetPos, t);
                double height = SampleJumpHeight(t, payload.CurveHeight);
                float alpha = SampleAlphaArray(payload.Alphas, t);
                return new Pan04MotionSample(pos.X, pos.Y, height, alpha, false, 0, Pan04MotionPhase.JumpOut, false);
            }

            // Between ticks 120 and 130 in that example, the unit stays on the target with no
            // height.
            if (holdTicks > 0 && currentTick < holdEnd)
                return new Pan04MotionSample(targetPos.X, targetPos.Y, 0, 1f, false, 0, Pan04MotionPhase.JumpHold, false);

            // Tick 140 gives t = (140 − 130) / 20 = 0.5 toward returnPos; the way back has no arc
            // and full alpha.
            if (backTicks > 0 && currentTick < backEnd)
            {
                double t = (currentTick - holdEnd) / backTicks;
                var pos = Pan04Point.Lerp(targetPos, returnPos, t);
                return new Pan04MotionSample(pos.X, pos.Y, 0, 1f, false, 0, Pan04MotionPhase.JumpBack, false);
            }

            // From backEnd on, tick 150 in the example, the sample sits at returnPos and is
            // flagged finished.
            return new Pan04MotionSample(returnPos.X, returnPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Completed, true);
        }

        /// <summary>
        /// There is no interpolation here. The unit is hidden at the start with alpha 0 for
        /// hideTicks, shows at the target for strikeTicks, is hidden there again for backHideTicks,
        /// then appears at returnPos.
        /// </summary>
        public static Pan04MotionSample SampleFlashMove(
            in Pan04Point startPos,
            in Pan04Point targetPos,
            in Pan04Point returnPos,
            int startTick,
            FlashMoveOpPayload payload,
            double currentTick)
        {
            int hideTicks = Math.Max(0, payload.HideTicks);
            int strikeTicks = Math.Max(0, payload.StrikeTicks);
            int backHideTicks = Math.Max(0, payload.BackHideTicks);
            int hideEnd = startTick + hideTicks;
            int strikeEnd = hideEnd + strikeTicks;
            int backHideEnd = strikeEnd + backHideTicks;

            if (currentTick < startTick)
                return new Pan04MotionSample(startPos.X, startPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Idle, false);

            if (hideTicks > 0 && currentTick < hideEnd)
                return new Pan04MotionSample(startPos.X, startPos.Y, 0, 0f, true, 0, Pan04MotionPhase.FlashHide, false);

            if (strikeTicks > 0 && currentTick < strikeEnd)
                return new Pan04MotionSample(targetPos.X, targetPos.Y, 0, 1f, false, 0, Pan04MotionPhase.FlashStrike, false);

            if (backHideTicks > 0 && currentTick < backHideEnd)
                return new Pan04MotionSample(targetPos.X, targetPos.Y, 0, 0f, true, 0, Pan04MotionPhase.FlashBackHide, false);

            return new Pan04MotionSample(returnPos.X, returnPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Completed, true);
        }

        /// <summary>
        /// The out phase interpolates from startPos to the target. With settle the sample is
        /// Completed at the target as soon as the move ends; otherwise it interpolates to homePos
        /// over returnTicks.
        /// </summary>
        public static Pan04MotionSample SampleForceMove(
            in Pan04Point startPos,
            in Pan04Point targetPos,
            in Pan04Point homePos,
            int startTick,
            ForceMoveOpPayload payload,
            double currentTick)
        {
            int moveTicks = Math.Max(0, payload.MoveTicks);
            int returnTicks = Math.Max(0, payload.ReturnTicks);
            // Uses the lenient parse, so an unknown finish behaves as return_home, the same as in
            // GetOpDurationTicks.
            bool settle = string.Equals(NormalizeForceMoveFinish(payload.Finish), ForceMoveFinishSettle, StringComparison.Ordinal);
            int moveEnd = startTick + moveTicks;
            int totalEnd = settle ? moveEnd : moveEnd + returnTicks;

            if (currentTick < startTick)
                return new Pan04MotionSample(startPos.X, startPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Idle, false);

            if (moveTicks > 0 && currentTick < moveEnd)
            {
                double t = (currentTick - startTick) / moveTicks;
                var pos = Pan04Point.Lerp(startPos, targetPos, t);
                return new Pan04MotionSample(pos.X, pos.Y, 0, 1f, false, 0, Pan04MotionPhase.ForceMoveOut, false);
            }

            // Checked before the return phase, so returnTicks is ignored entirely when settling.
            if (settle)
                return new Pan04MotionSample(targetPos.X, targetPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Completed, true);

            if (returnTicks > 0 && currentTick < totalEnd)
            {
                double t = (currentTick - moveEnd) / returnTicks;
                var pos = Pan04Point.Lerp(targetPos, homePos, t);
                return new Pan04MotionSample(pos.X, pos.Y, 0, 1f, false, 0, Pan04MotionPhase.ForceMoveReturn, false);
            }

            return new Pan04MotionSample(homePos.X, homePos.Y, 0, 1f, false, 0, Pan04MotionPhase.Completed, true);
        }

        /// <summary>
        /// Twelve horizontal offsets in pixels, stepped through evenly over the op's duration.
        /// </summary>
        public static readonly IReadOnlyList<double> ActionFailEvadeOffsetsPx = new[]
        {
            -5.0, -10.0, 0.0, 5.0, 10.0, 0.0, -5.0, -10.0, 0.0, 5.0, 10.0, 0.0,
        };

        /// <summary>
        /// Gives 0 outside [startTick, startTick + duration) or when the duration is not positive.
        /// With duration 24, elapsed 2 gives index 1 (−10) and elapsed 5 gives index 2 (0).
        /// </summary>
        public static double SampleActionFailOffsetX(int startTick, int durationTicks, double currentTick)
        {
            if (durationTicks <= 0 || !IsFinite(currentTick)) return 0;
            double elapsed = currentTick - startTick;
            if (elapsed < 0 || elapsed >= durationTicks) return 0;

            int idx = (int)Math.Floor(elapsed * ActionFailEvadeOffsetsPx.Count / durationTicks);
            // Keeps the computed index inside the table bounds.
            idx = Math.Clamp(idx, 0, ActionFailEvadeOffsetsPx.Count - 1);
            return ActionFailEvadeOffsetsPx[idx];
        }

        public static Pan04MotionSample SampleActionFail(
            in Pan04Point standingPos,
            int startTick,
            ActionFailOpPayload payload,
            double currentTick)
        {
            int duration = Math.Max(0, payload.DurationTicks);
            if (currentTick < startTick)
                return new Pan04MotionSample(standingPos.X, standingPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Idle, false);

            // A zero duration finishes at once; otherwise the unit shakes sideways in place,
            // keeping its position and full alpha.
            if (duration == 0 || currentTick >= startTick + duration)
                return new Pan04MotionSample(standingPos.X, standingPos.Y, 0, 1f, false, 0, Pan04MotionPhase.Completed, true);

            double offsetX = SampleActionFailOffsetX(startTick, duration, currentTick);
            return new Pan04MotionSample(standingPos.X, standingPos.Y, 0, 1f, false, offsetX, Pan04MotionPhase.ActionFailEvade, false);
        }
    }
}
