/*
 * Checks presentation and content rules with fixed inputs: seen-line keys and when dialogue
 * skipping may pass or must stop, auto-advance delay bounds and a capped backlog. It also covers
 * typewriter, tone-overlay and message-window arithmetic, screen-shake decay, timed activity
 * spawning, weighted reward draws, and resolving a travel target from numeric facts through a
 * coordinate frame. The activity test reuses one field list across ticks, so later ticks see the
 * entities that earlier ticks spawned.
 */
using Lordemex.SharedLogic.ContentProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class PlaybackAndLayoutTests
{
    [Fact]
    public void Skip_auto_advance_backlog_and_seen_line_rules()
    {
        // The key keeps the flow and step ids and ends in eight hex digits derived from the line.
        var key = DialogueSeenLineFingerprint.ComputeLineKey("flow.test.talk", "s1", "npc.hello", "你好");
        Assert.Matches("^flow.test.talk:s1:[0-9a-f]{8}$", key);
        // One trailing space in the text yields a different key, so the text is not trimmed before
        // the key is computed.
        Assert.NotEqual(key, DialogueSeenLineFingerprint.ComputeLineKey("flow.test.talk", "s1", "npc.hello", "你好 "));
        var seen = new HashSet<string> { key };
        // ReadOnly skips only lines whose key is already in the seen set.
        Assert.True(DialogueSkipPolicy.CanSkipSayLine(DialogueSkipMode.ReadOnly, key, seen));
        Assert.False(DialogueSkipPolicy.CanSkipSayLine(DialogueSkipMode.ReadOnly, "flow.x:s2:00000000", seen));
        // Off never skips, even in trial mode.
        Assert.False(DialogueSkipPolicy.CanSkipSayLine(DialogueSkipMode.Off, key, seen, isF3TrialMode: true));
        // Padding and capitals don't hide a choice from the hard stop.
        Assert.True(DialogueSkipPolicy.ShouldHardStopSkip(" Choice "));
        // For screen steps the second argument decides: intertitle stops skipping, while shake
        // does not.
        Assert.True(DialogueSkipPolicy.ShouldHardStopSkip("screen", "intertitle"));
        Assert.False(DialogueSkipPolicy.ShouldHardStopSkip("screen", "shake"));

        // Twenty characters give 1.55 seconds, and 0 and 500 characters are clamped to the minimum
        // and maximum delays.
        Assert.Equal(1.55f, DialogueAutoAdvancePolicy.ComputeDelaySeconds(20), 3);
        Assert.Equal(DialogueAutoAdvancePolicy.MinDelaySeconds, DialogueAutoAdvancePolicy.ComputeDelaySeconds(0));
        Assert.Equal(DialogueAutoAdvancePolicy.MaxDelaySeconds, DialogueAutoAdvancePolicy.ComputeDelaySeconds(500));

        // A requested capacity of 5 is raised to the minimum.
        var backlog = new DialogueBacklogBuffer(5);
        Assert.Equal(DialogueBacklogBuffer.MinCapacity, backlog.Capacity);
        for (var i = 0; i < 205; i++) backlog.Append(new DialogueBacklogEntry { SpeakerName = "袁天罡", FormattedBodyText = "第" + i + "句" });
        backlog.Append(null!);
        backlog.RecordChoicePicked("袁天罡", "可愿相助？", "  ");
        var lines = backlog.Snapshot();
        Assert.Equal(200, lines.Count);
        Assert.Equal("第5句", lines[0].FormattedBodyText);
        Assert.Equal("第204句", lines[^1].FormattedBodyText);
    }

    [Fact]
    public void Layout_and_timing_math()
    {
        Assert.Equal(0, ContentPresentationConstants.TypewriterChars(0));
        // Half a second reveals 30 characters, and zero time reveals none.
        Assert.Equal(30, ContentPresentationConstants.TypewriterChars(0.5));
        // With a zero duration the overlay is fully opaque; step 5 of 10 toward a zero target
        // gives half of 255.
        Assert.Equal(255, ContentPresentationConstants.ToneOverlayAlpha(3, 0, targetIsZero: false));
        Assert.Equal(127.5, ContentPresentationConstants.ToneOverlayAlpha(5, 10, targetIsZero: true));
        var window = ContentPresentationConstants.MessageWindowRect(1000, 600, "top", 96, 100);
        // The window is 680 wide, centred with 160 on each side of the 1000-wide screen, and sits
        // at the given top of 96.
        Assert.Equal((160, 96, 680, 168), window);

        var shake = new SourceScreenShake();
        // After one tick of a power-5, speed-4, 3-frame shake the offset is 2, and within 50 ticks
        // the shake stops.
        shake.Start(power: 5, speed: 4, frames: 3);
        shake.Tick();
        Assert.Equal(2, shake.Offset);
        for (var i = 0; i < 50 && shake.Active; i++) shake.Tick();
        Assert.False(shake.Active);
    }

    [Fact]
    public void Activity_tick_spawns_a_wave_within_the_cap_then_ripens_and_despawns()
    {
        var def = new ActivityDef { Id = "activity.test.herbs", MapPool = [1001], PerWave = 2, WorldCap = 3, IntervalSec = 60, TtlSec = 300, RipenSec = 30, FixedX = 5, FixedY = 6 };
        var field = new List<SpawnedEntity>();
        // At 600 the 60-second interval since the last wave at 0 has passed, so a wave of PerWave
        // 2 spawns under the cap of 3. The entities are unripe, and the fixed position 5,6 comes
        // out as 100,120.
        var first = ActivitySpawner.Tick(def, field, nowSec: 600, lastWaveAtSec: 0);
        Assert.Equal(2, first.Spawn.Count);
        Assert.All(first.Spawn, e => Assert.Equal((1001, 100, 120, false), (e.MapId, e.X, e.Y, e.Ripe)));
        // Forty seconds after spawning exceeds RipenSec 30, so both entities ripen.
        Assert.Equal(2, ActivitySpawner.Tick(def, field, 640, 600).Ripen.Count);
        Assert.Empty(ActivitySpawner.Tick(def, field, 700, 600).Spawn);   // 2 + 2 would pass the cap of 3
        // At 900 the entities are 300 seconds old, which reaches TtlSec. With the last wave also
        // at 900, no new wave is due.
        Assert.Equal(2, ActivitySpawner.Tick(def, field, 900, 900).Despawn.Count);
        def.IntervalSec = 0;
        // An interval of zero spawns nothing, however long it has been since the last wave.
        Assert.Empty(ActivitySpawner.Tick(def, new List<SpawnedEntity>(), 5000, 0).Spawn);
    }

    [Fact]
    public void Reward_draw_validates_and_draws_by_weight()
    {
        var issues = new List<ValidationIssue>();
        // Item 1 appears twice and item 2 has zero weight, so a wheel showing 3 exceeds the
        // distinct prizes.
        ContentRewardDraw.Validate(J("""{"draw_schema":{"mode":"wheel","display_count":3,"candidates":[{"item_id":1,"weight":1},{"item_id":1,"weight":2},{"item_id":2,"weight":0}]}}"""), "/p", issues);
        Assert.Contains(issues, i => i.Message.Contains("不重复正整数物品ID"));
        Assert.Contains(issues, i => i.Message.Contains("轮盘展示数量不能超过不同奖品数量"));
        issues.Clear();
        // A grid may show more slots than there are candidates.
        ContentRewardDraw.Validate(J("""{"draw_schema":{"mode":"grid","display_count":4,"candidates":[{"item_id":7,"weight":1},{"item_id":8,"weight":3}]}}"""), "/p", issues);
        Assert.Empty(issues);

        // The wheel shows two distinct items out of three, and the picked index falls within those
        // two.
        var wheel = ContentRewardDraw.Select(new("wheel", 2, [new(7, 1), new(8, 3), new(9, 5)]), new Random(3));
        Assert.Equal(2, wheel.ItemIds.Distinct().Count());
        Assert.InRange(wheel.SelectedIndex, 0, 1);
        // A grid of 4 with one candidate repeats that candidate in every slot.
        Assert.Equal(4, ContentRewardDraw.Select(new("grid", 4, [new(7, 1)]), new Random(1)).ItemIds.Count(id => id == 7));
    }

    [Fact]
    public void Travel_destination_resolves_from_source_map_variables()
    {
        var json = J("""{"map_key":"var.map","x_key":"var.x","y_key":"var.y","coordinate_frames":{"scene:7":{"scene_id":1001,"source_x":10,"source_y":0,"world_x":500,"world_y":0,"source_width":100,"source_height":100}}}""");
        Assert.True(ContentSourceVariables.TryRead(json, out var vars, out var error), error);
        // The map value -7 selects the scene:7 frame. The x and y facts then resolve to 1700 and
        // 100 in scene 1001.
        Assert.True(vars!.TryResolve(new Facts(numbers: new() { ["var.map"] = -7, ["var.x"] = -30, ["var.y"] = 5 }), out var at, out error), error);
        Assert.Equal((1001, 1700.0, 100.0), (at.CoordinateSceneId, at.X, at.Y));
        // A zero map value is invalid, and a map fact without x and y facts reports a missing
        // fact.
        Assert.False(vars.TryResolve(new Facts(numbers: new() { ["var.map"] = 0, ["var.x"] = 1, ["var.y"] = 1 }), out _, out error));
        Assert.StartsWith("travel.source_map_invalid", error);
        Assert.False(vars.TryResolve(new Facts(numbers: new() { ["var.map"] = 7 }), out _, out error));
        Assert.StartsWith("travel.numeric_fact_missing", error);
        // A frame key with a leading zero in its number is rejected when the variables are read.
        Assert.False(ContentSourceVariables.TryRead(J("""{"map_key":"a","x_key":"b","y_key":"c","coordinate_frames":{"scene:07":{}}}"""), out _, out _));
    }
}
