/*
 * Drives the presentation-side battle state the way a client would. Timeline ops for unit tracks
 * are validated, submitted to an arbitrator and advanced tick by tick, which yields boundary
 * events and per-unit render state. Environment, gauge, QTE, speedup, mount and avatar-effect
 * states take ops, are advanced by elapsed seconds and are overwritten by snapshots. The snapshot
 * reconciler is bound to one battle id and then accepts or rejects visual snapshots in arrival
 * order. Each test builds fresh state, so the tests don't depend on one another.
 */
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Presentation;
using Xunit;

namespace Lordemex.SharedLogic.Tests.H;

public class BattleStateTests
{
    /// <summary>
    /// Standing spot passed to every submission; a finished jump attack is expected to bring the
    /// unit back here.
    /// </summary>
    private static readonly Pan04Point Home = new(100, 200);

    [Fact]
    public void Pan04_jump_attack_op_validates_and_plays_its_boundary_events_and_pose()
    {
        // The phase lengths 4 + 2 + 3 give the 9-tick duration asserted below. Starting at tick
        // 10, every boundary falls at or before tick 19.
        var op = TimelineOp.Create(10, "jump_attack",
            new JumpAttackOpPayload { Unit = 3, ToX = 300, ToY = 200, OutTicks = 4, HoldTicks = 2, BackTicks = 3, CurveHeight = 20 });
        Assert.True(Pan04TimelineMath.TryValidatePan04Op(op, out _));
        Assert.Equal(9, Pan04TimelineMath.GetOpDurationTicks(op));
        Assert.True(Pan04TimelineMath.TryReadJumpAttackPayload(op, out var payload, out _));

        var arb = new Pan04TrackArbitrator();
        // The fourth argument is the current tick (10). The returned track id must match what
        // render state reports.
        Assert.True(arb.TrySubmitJumpAttack(op.T, payload!, Home, 10, out var track, out _));
        // Tick 12 is two of the four out ticks, so no boundary has been crossed yet.
        Assert.Empty(arb.AdvanceToTick(12));
        var mid = arb.GetRenderState(3);
        Assert.Equal(Pan04PlanarTrackKind.JumpAttack, mid.PlanarKind);
        Assert.Equal(track, mid.PlanarTrackId);
        // Two of four out ticks is halfway from x 100 to x 300, which gives 200. The last argument
        // rounds both values to six decimals before comparing.
        Assert.Equal(200, mid.CurrentGroundPos.X, 6);
        Assert.True(mid.HeightOffset > 0 && mid.HasAnyVisualOverride);

        // One advance across several boundaries returns all of them in phase order, not just the
        // latest.
        var events = arb.AdvanceToTick(19);
        Assert.Equal(new[] { Pan04BoundaryEventKind.JumpAttackStrike, Pan04BoundaryEventKind.JumpAttackBackStart, Pan04BoundaryEventKind.JumpAttackEnd },
            events.Select(e => e.Kind));
        Assert.Equal(new Pan04Point(300, 200), events[0].TargetPos);
        Assert.Equal(Home, events[2].ReturnPos);
        Assert.Empty(arb.AdvanceToTick(5)); // rewind ignored
        // After the end event the track no longer overrides visuals, and the unit rests on Home.
        var done = arb.GetRenderState(3);
        Assert.Equal(Home, done.CurrentGroundPos);
        Assert.False(done.HasAnyVisualOverride);
    }

    [Fact]
    public void Pan04_rejects_bad_ops_and_a_settled_force_move_moves_the_standing_spot()
    {
        // Rejections explain themselves through the out string; unit number 0 is refused.
        Assert.False(Pan04TimelineMath.TryValidatePan04Op(TimelineOp.Create(0, "jump_attack", new JumpAttackOpPayload { Unit = 0, ToX = 1, ToY = 1 }), out var e1));
        Assert.Equal("invalid unit=0", e1);
        // An unset ToY counts as a missing coordinate.
        Assert.False(Pan04TimelineMath.TryValidatePan04Op(TimelineOp.Create(0, "force_move", new ForceMoveOpPayload { Unit = 2, ToX = 5 }), out var e2));
        Assert.StartsWith("missing or non-finite coordinates", e2);
        Assert.False(Pan04TimelineMath.TryValidatePan04Op(TimelineOp.Create(0, "moonwalk", new ActionFailOpPayload { Unit = 2 }), out var e3));
        Assert.Equal("not a pan04 op: 'moonwalk'", e3);

        var arb = new Pan04TrackArbitrator();
        // 2 + 3 + 2 = 7 ticks, so advancing from 0 to 7 crosses all three flash boundaries.
        Assert.True(arb.TrySubmitFlashMove(0, new FlashMoveOpPayload { Unit = 4, ToX = 50, ToY = 60, HideTicks = 2, StrikeTicks = 3, BackHideTicks = 2, AfterimageAssetId = "fx9" },
            Home, 0, out _, out _));
        var flash = arb.AdvanceToTick(7);
        Assert.Equal(new[] { Pan04BoundaryEventKind.FlashAfterimage, Pan04BoundaryEventKind.FlashBackStart, Pan04BoundaryEventKind.FlashEnd }, flash.Select(x => x.Kind));
        Assert.All(flash, x => Assert.Equal("fx9", x.AfterimageAssetId));

        // Starts at 10 and moves for 5 ticks, so it ends exactly at the advance target of 15.
        Assert.True(arb.TrySubmitForceMove(10, new ForceMoveOpPayload { Unit = 4, ToX = 40, ToY = 0, MoveTicks = 5, Finish = "settle" }, Home, 10, out _, out _));
        var force = arb.AdvanceToTick(15);
        Assert.Equal(new[] { Pan04BoundaryEventKind.ForceMoveStrike, Pan04BoundaryEventKind.ForceMoveSettled }, force.Select(x => x.Kind));
        // The "settle" finish makes the destination the unit's effective standing spot in place of
        // Home.
        Assert.Equal(new Pan04Point(40, 0), arb.GetEffectiveStandingPos(4));

        Assert.True(arb.TrySubmitActionFail(20, new ActionFailOpPayload { Unit = 4, DurationTicks = 12 }, Home, 20, out _, out _));
        // The tip event is due at the submission tick itself, so advancing to 20 already yields
        // it.
        var fail = arb.AdvanceToTick(20);
        Assert.Equal("行动失败", fail.Single().TipText);
    }

    [Fact]
    public void Pan04_a_preempted_lingbao_post_track_still_closes_before_the_next_cast_opens()
    {
        var arb = new Pan04TrackArbitrator();
        Assert.True(arb.TrySubmitLingBaoStage(0, new LingBaoStageOpPayload { Unit = 1, Stage = "post", DurationTicks = 30, LingYuanDelta = 2 }, Home, out var oldTrack, out _));
        Assert.Equal(new[] { Pan04BoundaryEventKind.LingBaoPostStart, Pan04BoundaryEventKind.LingBaoPostBadge }, arb.AdvanceToTick(0).Select(e => e.Kind));

        // A new cast's pre stage arrives at tick 10, while the 30-tick post track is still open.
        Assert.True(arb.TrySubmitLingBaoStage(10, new LingBaoStageOpPayload { Unit = 1, Stage = "pre", DurationTicks = 5, Outcome = "insufficient_yuan" }, Home, out var newTrack, out _));
        var events = arb.AdvanceToTick(10);
        // In the same advance, the old track's close event must come before the new cast's start.
        Assert.Equal((Pan04BoundaryEventKind.LingBaoClosed, oldTrack), (events[0].Kind, events[0].TrackId));
        Assert.Equal((Pan04BoundaryEventKind.LingBaoStart, newTrack), (events[1].Kind, events[1].TrackId));
        // The "insufficient_yuan" outcome marks the cast aborted in render state at once. The
        // abort event follows when its 5 ticks end at 15.
        Assert.True(arb.GetRenderState(1).LingBaoAborted);
        Assert.Equal(Pan04BoundaryEventKind.LingBaoAborted, arb.AdvanceToTick(15).Single().Kind);
        // Once a cast is short-aborted, a later main stage for that unit is refused.
        Assert.False(arb.TrySubmitLingBaoStage(20, new LingBaoStageOpPayload { Unit = 1, Stage = "main", DurationTicks = 5 }, Home, out _, out var err));
        Assert.Contains("short-aborted", err);

        // A "not_triggered" outcome is expected to short-abort, show only the pre stage and total
        // 10 ticks.
        var b = Pan04TimelineMath.ComputeLingBaoBoundaries(100, 10, 30, 5, "not_triggered");
        Assert.True(b.ShortAborted && b.ShowPre && !b.ShowMain);
        Assert.Equal(10, b.TotalDurationTicks);
    }

    [Fact]
    public void Pan07_environment_applies_ops_fades_fireworks_and_round_trips_a_snapshot()
    {
        var env = new Pan07BattleEnvState();
        Assert.False(env.ApplyOp(null!).Changed);
        // Chinese weather names are normalized. A dim alpha change counts as touching the
        // background dim and starts a transition.
        Assert.True(env.ApplyOp(new BattleEnvOpPayload { Weather = "雨", DimAlpha = 0.6f, TransitionTicks = 30 }).TouchedBgDim);
        Assert.True(env.IsTransitioning);
        // Half a second is expected to finish the 30-tick transition and land exactly on the
        // target alpha.
        env.Advance(0.5);
        Assert.Equal(("rain", 0.6f), (env.CurrentSample.Weather, env.CurrentSample.CurrentDimAlpha));

        // An empty weather string keeps the current weather. The firework count of 50 is capped at
        // 32, and no dim change is reported.
        var fw = env.ApplyOp(new BattleEnvOpPayload { Weather = "", FireworkPreset = "gold", FireworkCount = 50 });
        Assert.Equal((32, false), (fw.SpawnedFirework!.Count, fw.TouchedBgDim));
        Assert.Equal("rain", env.CurrentSample.Weather);
        Assert.Single(env.Advance(1.5).CompletedFireworks);

        // A snapshot exported from one state reproduces the same sample in a fresh state.
        var snap = env.ExportSnapshot();
        var other = new Pan07BattleEnvState();
        Assert.True(other.ApplySnapshot(snap).TouchedBgDim);
        Assert.Equal(env.CurrentSample, other.CurrentSample);
        Assert.True(other.ResetEnv().TouchedBgDim);
        // Clear weather also touches the dim, so the reset that follows has no dim change left to
        // report.
        Assert.True(env.ApplyOp(new BattleEnvOpPayload { Weather = "晴" }).TouchedBgDim);
        Assert.Equal("none", env.CurrentSample.Weather);
        Assert.False(env.ResetEnv().TouchedBgDim);
    }

    /// <summary>
    /// Builds a full snapshot for battle "b1" with one stance per listed unit. Its badge id is
    /// padded so the trimming can be checked.
    /// </summary>
    private static BattleVisualSnapshotDto Full(long? seq, string timing, params int[] stanceUnits) => new()
    {
        BattleId = "b1",
        AuthoritativeActionSeq = seq,
        SnapshotTiming = timing,
        IsFull = true,
        BattleEnv = new BattleEnvSnapshotDto(),
        UnitStances = stanceUnits.Select(u => new BattleUnitStanceSnapshotDto { UnitNumber = u }).ToList(),
        BuffBadges = new() { new BattleBuffBadgeSnapshotDto { UnitNumber = 1, BuffId = " poison " } },
    };

    [Fact]
    public void Pan09_reconcile_applies_full_snapshots_atomically_and_rejects_stale_duplicate_and_foreign_ones()
    {
        var rec = new Pan09SnapshotReconciler();
        rec.BeginBattle("b1");
        // The first full snapshot is applied atomically and tells callers to clear groups it
        // doesn't contain.
        var first = rec.Reconcile(Full(5, "sync", 1, 2));
        Assert.True(first.Accepted && first.ShouldClearMissingGroups);
        Assert.Equal(Pan09SnapshotApplyMode.FullAtomic, first.Mode);

        // The same sequence with a different timing is still accepted. The diff lists unit 1
        // because this snapshot holds only unit 2.
        var second = rec.Reconcile(Full(5, "after_action", 2));
        Assert.Equal(new[] { 1 }, second.Diff!.RemovedUnitStances);
        // Badge keys are trimmed, so " poison " becomes "poison".
        Assert.Equal(new Pan09BuffBadgeKey(1, "poison"), rec.BuffBadges.Keys.Single());

        // Repeating both sequence 5 and "after_action" is a duplicate. A lower sequence is stale
        // and a negative one is invalid.
        Assert.Equal(Pan09SnapshotRejectReason.DuplicateSequence, rec.Reconcile(Full(5, "after_action", 3)).RejectReason);
        Assert.Equal(Pan09SnapshotRejectReason.StaleSequence, rec.Reconcile(Full(4, "resume", 3)).RejectReason);
        Assert.Equal(Pan09SnapshotRejectReason.InvalidSequence, rec.Reconcile(Full(-1, "sync")).RejectReason);
        // Sequence 9 would be fresh, so only the battle id causes this rejection.
        var foreign = Full(9, "sync");
        foreign.BattleId = "b2";
        Assert.Equal(Pan09SnapshotRejectReason.CrossBattleMismatch, rec.Reconcile(foreign).RejectReason);
        var holey = Full(9, "sync");
        holey.BossPhases = null!;
        Assert.Equal(Pan09SnapshotRejectReason.NullCollectionInFullSnapshot, rec.Reconcile(holey).RejectReason);
        // No rejected snapshot changed state: unit 2 from the last accepted one is still the only
        // stance.
        Assert.Equal(2, rec.UnitStances.Keys.Single());

        // A snapshot with no battle id, sequence or full flag takes the legacy partial path. It
        // returns its boss phases and no diff.
        var legacy = rec.Reconcile(new BattleVisualSnapshotDto { BossPhases = new() { new BattleBossPhaseSnapshotDto { UnitNumber = 7 } } });
        Assert.Equal((Pan09SnapshotApplyMode.LegacyPartial, 7), (legacy.Mode, legacy.LegacyBossPhases.Single().UnitNumber));
        Assert.Null(legacy.Diff);
    }

    [Fact]
    public void Pan11_school_gauge_qte_speedup_and_huanmo_follow_their_ops_and_snapshots()
    {
        var s = new Pan11SchoolQteSpeedupState();
        Assert.False(s.ApplySchoolGaugeOp(new SchoolGaugeOpPayload { Unit = 0, Value = 3 }, 1).Applied);
        // A MaxValue of 0 in "jiuli_action_count" mode falls back to 5, and the first value plays
        // an animated cue.
        var g = s.ApplySchoolGaugeOp(new SchoolGaugeOpPayload { Unit = 2, Mode = "jiuli_action_count", Value = 3, MaxValue = 0 }, 1);
        Assert.Equal((5, "jiulicheng", true), (g.Entry!.MaxValue, g.Entry.SchoolKey, g.PlayAnimatedCue));
        Assert.True(s.ApplySchoolGaugeOp(new SchoolGaugeOpPayload { Unit = 2, Mode = "jiuli_action_count", Value = 3 }, 1).Deduplicated);
        Assert.True(s.HasActiveJiuLiActionCount);
        // replaceAll drops the unit 2 entry missing from the new list, which also hides the action
        // count.
        var snap = s.ApplySchoolGaugeSnapshots(new[] { new BattleSchoolGaugeSnapshotDto { UnitNumber = 4, Value = 10 } }, replaceAll: true);
        Assert.Single(snap.RemovedEntries);
        Assert.True(snap.ShouldHideJiuLiActionCount);

        var q = s.ApplyQtePromptOp(new QtePromptOpPayload { PromptId = "p1", Unit = 2, PromptText = "按", WindowTicks = 30 });
        Assert.True(q.Accepted);
        // A cancel for a prompt other than the active "p1" is ignored as stale.
        Assert.True(s.ApplyQtePromptOp(new QtePromptOpPayload { PromptId = "other", Cancel = true }).IgnoredStaleCancel);

        // A rate of 9 with scope "fx" leaves the model rate at 1 and caps the effect rate at 4.
        var sp = s.ApplyWarAnimSpeedupOp(new WarAnimSpeedupOpPayload { Unit = 2, Rate = 9f, Scope = "fx", DurationTicks = 60 });
        Assert.Equal((1f, 4f), (sp.EffectiveModelRate, sp.EffectiveFxRate));
        s.ApplyHuanMoOp(new HuanMoOpPayload { Unit = 2, FormKey = "mo", DurationTicks = 120 });

        // One second outlasts the 30-tick prompt and the 60-tick speedup, but not the 120-tick
        // form.
        var adv = s.Advance(1.0);
        Assert.Equal("p1", adv.ExpiredQte.PromptId);
        Assert.Equal(new[] { 2 }, adv.ExpiredSpeedupUnits);
        Assert.True(s.TryGetHuanMoState(2, out _));

        // replaceAll clears unit 2's form, and the multiplier of 0.1 is raised to 0.25.
        s.ApplyUnitStanceSnapshots(new[] { new BattleUnitStanceSnapshotDto { UnitNumber = 5, HuanMoForm = "demon", LocalSpeedMultiplier = 0.1f } }, replaceAll: true);
        Assert.False(s.TryGetHuanMoState(2, out _));
        Assert.Equal(0.25f, s.GetUnitModelSpeedMultiplier(5));
    }

    [Fact]
    public void Pan12_skill_skins_resolve_from_the_shipped_catalog_and_fall_back_with_a_reason()
    {
        var index = Pan12SkillSkinIndex.LoadFromFile(Path.Combine(Repo.DataJson, "skill_skin.json"), out var error);
        Assert.Null(error);
        Assert.Equal(2, index.SetCount);
        // A missing file returns the shared Empty index and an error naming the path.
        Assert.Same(Pan12SkillSkinIndex.Empty, Pan12SkillSkinIndex.LoadFromFile("/nope/skill_skin.json", out error));
        Assert.Equal("skill_skins_file_missing:/nope/skill_skin.json", error);
        Pan12SkillSkinIndex.LoadFromJson("{\"schema\":1}", out error);
        Assert.Equal("missing_sets_in_skill_skins_json", error);

        var state = new Pan12SkillSkinAndMountState(index);
        // The CSV pairs skill ids with set ids, so skill 2001 maps to set 1001.
        state.SetUnitSkillSkinCsv(1, "2001:1001,2002:1002");
        // Rule skill 2001 picks set 1001 and recipe "skin_1001_2001" with two layers. Tick timing
        // is kept and the asset id is swapped.
        var ok = state.ResolveSkinForPlayback(1, 65792, null, "0a0b0c0d", ruleSkillId: "2001");
        Assert.True(ok.UseSkin && ok.PreserveOriginalTickTiming);
        Assert.Equal(("1001", "skin_1001_2001", 2), (ok.RequestedSetId, ok.SelectedRecipeId, ok.SelectedLayers.Count));
        Assert.NotEqual(ok.BaseAssetId, ok.EffectiveAssetId);

        var none = state.ResolveSkinForPlayback(2, 65792, null, "0a0b0c0d");
        Assert.Equal((false, Pan12SkinFallbackReason.NoSkinEquipped), (none.UseSkin, none.FallbackReason));
        Assert.Equal(none.BaseAssetId, none.EffectiveAssetId);
        // When the validator reports the candidate missing, the result falls back with the
        // missing-WDF reason.
        var missing = state.ResolveSkinForPlayback(1, 66048, null, "x", ruleSkillId: "2002",
            candidateValidator: _ => Pan12SkinCandidateProbe.Missing());
        Assert.Equal(Pan12SkinFallbackReason.MissingWdfAsset, missing.FallbackReason);
    }

    [Fact]
    public void Pan12_war_mounts_and_avatar_effects_report_fallbacks_and_expire()
    {
        var state = new Pan12SkillSkinAndMountState();
        var mount = state.ApplyWarRideOp(new WarRideOpPayload { Unit = 3, MountKey = "horse", RideDesc = 7 });
        Assert.True(mount.Entry!.IsMounted && mount.Entry.MountRequested && !mount.Entry.IsDegradedFallback);
        Assert.Equal(7, mount.Entry.RideDesc);
        // Without the asset, the unit returns to foot and its entry is flagged degraded with a
        // reason.
        var degraded = state.ApplyWarRideOp(new WarRideOpPayload { Unit = 3, MountKey = "horse" }, candidateAssetAvailable: false);
        Assert.True(degraded.DegradedFallback && degraded.RestoredToFoot && degraded.Entry!.IsDegradedFallback);
        Assert.Equal("missing_mount_wdf", degraded.Entry.FallbackReason);
        // Dismounting removes the entry instead of leaving an unmounted one.
        var off = state.ApplyWarRideOp(new WarRideOpPayload { Unit = 3, Action = "dismount" });
        Assert.True(off.Changed && off.RestoredToFoot && off.Entry is null);

        var fx = state.ApplyWarAvatarEffectOp(new WarAvatarEffectOpPayload { Unit = 3, EffectId = "halo", DurationTicks = 60 });
        Assert.True(fx.ShouldMountVisual);
        Assert.Equal(1, fx.Entry!.Sequence);
        // An effect whose asset is unavailable is degraded and completes at once, so the next
        // advance reports only "halo".
        Assert.True(state.ApplyWarAvatarEffectOp(new WarAvatarEffectOpPayload { Unit = 4, EffectId = "x" }, candidateAssetAvailable: false).DegradedAndCompleted);
        Assert.Equal("halo", state.Advance(1.0).CompletedAvatarEffects.Single().EffectId);

        // An effect id with no duration becomes indefinite, and RideActive mounts the unit.
        state.ApplyUnitStanceSnapshots(new[] { new BattleUnitStanceSnapshotDto { UnitNumber = 5, RideActive = true, RideMountKey = "tiger", AvatarEffectId = "aura" } }, replaceAll: true);
        Assert.True(state.TryGetWarRide(5, out var ride) && ride.IsMounted);
        Assert.True(state.GetUnitAvatarEffects(5).Single().IsIndefinite);
    }
}
