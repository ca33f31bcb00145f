/*
 * xUnit tests for the battle presentation state objects: afterimage trails, camera cues, battle
 * music and the voice queue. Each test drives one object through a fixed sequence of calls, so
 * every assertion depends on the state the earlier steps left. Time moves only through Tick or
 * Advance.
 */
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Presentation;
using Xunit;

namespace Lordemex.SharedLogic.Tests.H;

public class BattleCueTests
{
    [Fact]
    public void Afterimages_throttle_fade_expire_and_end_dash_trails()
    {
        // A 60-unit move spawns when the last argument is 12 but not when it is 60, and a return
        // home never spawns.
        Assert.True(BattleAfterimageState.ShouldSpawnForLinearMove(0, 0, 60, 0, 12));
        Assert.False(BattleAfterimageState.ShouldSpawnForLinearMove(0, 0, 60, 0, 60));
        Assert.False(BattleAfterimageState.ShouldSpawnForLinearMove(0, 0, 60, 0, 12, isReturnHome: true));

        var state = new BattleAfterimageState(maxPerUnitAfterimages: 2);
        state.BeginDashTrail(5, 0.2);
        // Only unit 5 has a dash trail, and a NaN coordinate is refused.
        Assert.False(state.TrySpawn(0, 1, 1, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out _));
        Assert.False(state.TrySpawn(5, float.NaN, 1, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out _));
        Assert.True(state.TrySpawn(5, 0, 0, 1, 1, 0, BattleAfterimageStyle.Dash, out var first, out _));
        Assert.False(state.TrySpawn(5, 100, 0, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out _)); // too soon
        state.Tick(0.05);
        Assert.False(state.TrySpawn(5, 10, 0, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out _)); // too close
        Assert.True(state.TrySpawn(5, 100, 0, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out _));
        state.Tick(0.05);
        // Elapsed time is now 0.1 s. With a cap of two per unit, this third live entry evicts the
        // first.
        Assert.True(state.TrySpawn(5, 200, 0, 1, 1, 0, BattleAfterimageStyle.Dash, out _, out var evicted));
        Assert.Equal(new[] { first!.Id }, evicted);

        // Elapsed time reaches 0.3 s, past the 0.2 given to BeginDashTrail, so unit 5's trail
        // ends. One entry expires, and the survivor has faded below the dash starting alpha.
        var tick = state.Tick(0.2);
        Assert.Equal(new[] { 5 }, tick.FinishedTrailUnits);
        Assert.Single(tick.ExpiredIds);
        Assert.True(tick.AliveEntries.Single().CurrentAlpha < BattleAfterimageState.DefaultDashInitialAlpha);
        Assert.Single(state.ClearUnit(5));
        Assert.False(state.HasActiveWork);
    }

    [Fact]
    public void Camera_cue_focuses_clamps_zoom_and_returns_to_identity()
    {
        var camera = new BattleCameraCueState();
        // Zoom 9 is clamped to MaxZoom, and the resolver gives the focused unit's position.
        var sample = camera.Apply(new CameraCueOpPayload { CueType = "focus", FocusUnit = 3, Zoom = 9f, DurationTicks = 30 },
            resolveUnitPos: u => u == 3 ? new Pan10Point(840f, 360f) : null);
        Assert.True(sample.IsActive);
        Assert.Equal(BattleCameraCueState.MaxZoom, camera.TargetZoom);

        // With the unit at x 840 the base offset turns negative, and after 0.2 s the zoom reads 3
        // to three decimals.
        var held = camera.Tick(0.2, resolveUnitPos: u => new Pan10Point(840f, 360f));
        Assert.True(held.BaseOffsetX < 0f);
        Assert.Equal(3f, held.Zoom, 3);

        // At 0.55 s elapsed the camera is returning, and one more second ends at identity.
        camera.Tick(0.35);
        Assert.Equal(BattleCameraCuePhase.Returning, camera.Phase);
        Assert.Equal(BattleCameraTransformSample.Identity, camera.Tick(1.0));

        // A zoom with no duration holds until it is reset, either by a restore cue padded with
        // spaces and capitalized or by a null op.
        camera.Apply(new CameraCueOpPayload { CueType = "zoom", Zoom = 2f });
        Assert.True(camera.IsIndefiniteHold);
        Assert.Equal(BattleCameraTransformSample.Identity, camera.Apply(new CameraCueOpPayload { CueType = " Restore " }));
        camera.Apply(new CameraCueOpPayload { CueType = "zoom", Zoom = 2f });
        Assert.Equal(BattleCameraTransformSample.Identity, camera.Apply(null));
    }

    [Fact]
    public void Music_plan_routes_ops_and_drops_stale_async_commits()
    {
        var music = new BattleMusicControlState();
        music.EnterBattle(isAdvanced: false, initialBgmId: 11);

        // An unknown action with a bgm path still resolves to a change by id 2003. deferCommit
        // leaves the active id at 11 until a result is committed.
        var byEvent = music.ApplyOp(new BattleMusicOpPayload { Action = "whatever", MusicEvent = "bgm/2003.ogg" }, deferCommit: true);
        Assert.Equal(BattleMusicActionKind.Change, byEvent.Action);
        Assert.Equal(BattleMusicDispatchRoute.ById, byEvent.Route);
        Assert.Equal(2003, byEvent.TargetMusicId);
        Assert.Equal(11, music.ActiveBattleBgmId);

        // A plain event name routes by event and starts a newer generation. The earlier pending
        // commit is therefore rejected, while the newer decode commits id 77 as a custom override.
        var byName = music.ApplyOp(new BattleMusicOpPayload { MusicEvent = "boss_theme" }, deferCommit: true);
        Assert.Equal(BattleMusicDispatchRoute.ByEvent, byName.Route);
        Assert.False(music.CommitAsyncResult(byEvent.Generation, true)); // superseded
        Assert.True(music.TryCompleteAsyncDecode(byName.Generation, 77));
        Assert.Equal((77, "boss_theme", true), (music.ActiveBattleBgmId, music.ActiveMusicEvent, music.IsCustomOverride));

        var restore = music.ApplyOp(new BattleMusicOpPayload { Action = "restore", IsAdvanced = true });
        Assert.Equal(BattleMusicDispatchRoute.RestoreDefaultPool, restore.Route);
        Assert.True(music.DefaultIsAdvanced);
        Assert.Equal(BattleMusicDispatchRoute.Stop, music.ApplyOp(new BattleMusicOpPayload { Action = "stop" }).Route);
        Assert.False(music.IsPlaying);
        var gen = music.ExitBattle();
        Assert.False(music.CommitAsyncResult(gen, true));
    }

    [Fact]
    public void Voice_queue_orders_preempts_drops_and_rejects_blank_ids()
    {
        var voices = new BattleVoiceQueueState(maxPendingCapacity: 1);
        Assert.False(voices.Enqueue(new BattleVoiceOpPayload { Unit = 1, VoiceId = "  " }).Accepted);

        var role = voices.Enqueue(new BattleVoiceOpPayload { Unit = 1, VoiceId = "r1", MuteActions = true });
        Assert.Equal("r1", role.StartedVoice!.VoiceId);
        Assert.False(role.StartedVoice.HasExplicitDuration);
        Assert.True(voices.ShouldMuteActionSfx(1));

        var queued = voices.Enqueue(new BattleVoiceOpPayload { Unit = 2, VoiceId = "r2", DurationMs = 500 });
        Assert.Equal("r2", queued.QueuedVoice!.VoiceId);
        // r2 holds the only pending slot, so the result reports one reference as both queued and
        // dropped. r2 starting later shows that it was kept.
        var dropped = voices.Enqueue(new BattleVoiceOpPayload { Unit = 3, VoiceId = "r3" });
        Assert.Same(dropped.QueuedVoice, dropped.DroppedVoice);

        // A boss-tier voice preempts the active r1 instead of queuing.
        var boss = voices.Enqueue(new BattleVoiceOpPayload { Unit = 9, VoiceId = "b", PriorityTier = "boss", DurationMs = 300 });
        Assert.Equal("r1", boss.StoppedVoice!.VoiceId);
        Assert.Equal(BattleVoicePriorityTier.Boss, boss.StartedVoice!.Tier);

        // 300 ms matches the boss voice's duration, so it completes and the queued r2 starts.
        var next = voices.Advance(300);
        Assert.Equal(("b", "r2"), (next.CompletedVoice!.VoiceId, next.StartedVoice!.VoiceId));

        Assert.True(voices.StageEntranceVoice(new BattleVoiceOpPayload { Unit = 4, VoiceId = "role_in" }, isSummon: false));
        Assert.True(voices.StageEntranceVoice(new BattleVoiceOpPayload { Unit = 5, VoiceId = "pet_in" }, isSummon: true));
        // With both a role and a summon entrance staged, the summon is preferred and queued behind
        // r2.
        Assert.Equal("pet_in", voices.FlushEntranceVoices(preferSummonWhenBothPresent: true).QueuedVoice!.VoiceId);
        Assert.Equal("r2", voices.ClearUnit(2).StoppedVoice!.VoiceId);
        Assert.Equal("pet_in", voices.ActiveVoice!.VoiceId);

        var clear = voices.Enqueue(new BattleVoiceOpPayload { Clear = true });
        Assert.True(clear.Accepted && clear.Cleared);
        Assert.False(voices.HasActiveOrPending);
    }
}
