/*
 * Tests the battle timeline wire format and the client-side state trackers that timeline ops feed.
 * An op is created with a typed payload, stored as fields, sent through NetworkSerializer, and
 * read back as the same payload type. The trackers for materials, links, attaches, multi-source
 * statuses, role badges and HUD indicators each take an op payload and a tick. They report what
 * changed and prune entries once their expiry tick is reached.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Network.Serialization;
using Xunit;

namespace Lordemex.SharedLogic.Tests.G;

public class TimelineStateTests
{
    [Fact]
    public void Timeline_ops_round_trip_their_payload_through_the_wire_and_unknown_ops_are_not_extended()
    {
        // The op is stamped with tick 12 and carries a typed link payload that is flattened into
        // fields.
        var op = TimelineOp.Create(12, TimelineOpNames.BattleLink,
            new BattleLinkOpPayload { SourceUnit = 3, TargetUnit = 7, DurationTicks = 30 });
        var timeline = new ActionTimeline
        {
            ActionSeq = 4, Ops = { op },
            VisualSnapshot = new BattleVisualSnapshotDto { UnitStances = { new() { UnitNumber = 3, RideActive = false } } },
        };
        // A full serialize and deserialize, so the payload and the visual snapshot must survive
        // the JSON wire form.
        var wire = NetworkSerializer.Deserialize<ActionTimeline>(NetworkSerializer.Serialize(timeline))!;

        var read = wire.Ops[0].ReadPayload<BattleLinkOpPayload>();
        Assert.Equal((12, "battle_link", 3, 7, 30), (wire.Ops[0].T, wire.Ops[0].Op, read.SourceUnit, read.TargetUnit, read.DurationTicks));
        Assert.Equal((3, false), (wire.VisualSnapshot!.UnitStances[0].UnitNumber, wire.VisualSnapshot.UnitStances[0].RideActive));
        Assert.True(TimelineOpNames.IsExtendedOp("battle_link"));
        Assert.False(TimelineOpNames.IsExtendedOp("no_such_op"));
        // An empty op name is not an extended op.
        Assert.False(TimelineOpNames.IsExtendedOp(""));

        // A non-object payload is dropped, and an op without fields reads as a default payload.
        var scalar = TimelineOp.Create(0, TimelineOpNames.UnitPose, 5);
        Assert.Empty(scalar.Fields);
        Assert.Equal(0, scalar.ReadPayload<UnitPoseOpPayload>().Unit);
    }

    [Fact]
    public void Tint_pose_and_scale_ops_drive_the_unit_material_state()
    {
        var state = new BattleUnitMaterialState();
        // An invalid colour "#zz" still applies, and the call returns the affected unit 4.
        Assert.Equal(4, state.ApplyTintOpAtTick(TimelineOp.Create(0, TimelineOpNames.UnitTint,
            new UnitTintOpPayload { Unit = 4, BlendMode = "red", ColorHex = "#zz", DurationTicks = 60 }), 0));
        state.ApplyTintOpAtTick(TimelineOp.Create(0, TimelineOpNames.UnitTint,
            new UnitTintOpPayload { Unit = 4, BlendMode = "stone" }), 0);
        // Stone was applied last, so it is the active tint, laid over the red layer.
        Assert.Equal(BattleUnitMaterialMode.Stone, state.GetActiveTint(4)!.Mode);
        // Unit 0 is rejected, and the return value of 0 signals that nothing changed.
        Assert.Equal(0, state.ApplyTintOpAtTick(TimelineOp.Create(0, TimelineOpNames.UnitTint, new UnitTintOpPayload { Unit = 0 }), 0));

        state.ApplyPoseOpAtTick(TimelineOp.Create(0, TimelineOpNames.UnitPose, new UnitPoseOpPayload { Unit = 4, Pose = "Guard", HoldTicks = 30 }), 0);
        // The pose "Guard" is stored in lower case.
        Assert.Equal("guard", state.GetEffectivePose(4));
        Assert.Equal("防御", BattleUnitMaterialState.MapPoseToBattleAction("guard"));

        state.ApplyScaleOpAtTick(TimelineOp.Create(0, TimelineOpNames.UnitScale,
            new UnitScaleOpPayload { Unit = 4, ScaleX = 2f, ScaleY = float.NaN, DurationTicks = 60, Ease = "nope" }), 0);
        // Tick 30 is halfway through the 60-tick track, and X already reads 2 there.
        var (x, y, hasTrack) = state.EvaluateScaleAtTick(4, 30);
        Assert.True(hasTrack);
        Assert.Equal((2f, 1f), (x, y));

        // The pose expires at tick 30 and the red layer at tick 60; the stone layer has no expiry.
        Assert.Contains(4, state.TickAt(61));
        Assert.Equal("idle", state.GetEffectivePose(4));
        // The stone layer had no duration, so it is the one layer left.
        Assert.Equal(1, state.GetTintLayerCount(4));
    }

    [Fact]
    public void Links_are_stored_pruned_and_measured_and_a_self_link_is_refused()
    {
        var links = new BattleLinkLifecycleTracker();
        var added = links.Apply(new BattleLinkOpPayload { SourceUnit = 3, TargetUnit = 7, DurationTicks = 10 }, 100);
        // The link id is built from the source, the target and the default kind "chain".
        Assert.Equal("link:3:7:chain", added.UpsertedLink!.LinkId);
        // A link from unit 3 to itself reports no change.
        Assert.False(links.Apply(new BattleLinkOpPayload { SourceUnit = 3, TargetUnit = 3 }, 100).Changed);
        Assert.Empty(links.PruneExpired(109));
        // Started at 100 with a duration of 10, the link survives tick 109 and is pruned at 110.
        Assert.Equal(new[] { "link:3:7:chain" }, links.PruneExpired(110));

        var g = BattleLinkGeometry.Compute(0, 100, 30, 140);
        // From (0,100) to (30,140), dx 30 and dy 40 give a length of 50; StartY is expected to be
        // 58.
        Assert.Equal((0f, 58f, 50f, true), (g.StartX, g.StartY, g.Length, g.IsValid));
        // Equal endpoints give a zero-length link, which is invalid.
        Assert.False(BattleLinkGeometry.Compute(5, 5, 5, 5).IsValid);
    }

    [Fact]
    public void Attaches_get_deterministic_ids_expire_and_a_clear_of_an_unknown_id_changes_nothing()
    {
        var attaches = new BattleUnitAttachTracker();
        // Without an anchor the attach uses "guard", and the third argument 20 sets expiry at 100
        // + 20 = 120.
        var guard = attaches.Apply(new UnitAttachOpPayload { HostUnit = 2, ChildUnit = 5 }, 100, 20);
        Assert.Equal(("attach:2:5:guard", 5, 100, 120, false),
            (guard.UpsertedAttach!.AttachId, guard.UpsertedAttach.ChildUnit, guard.UpsertedAttach.StartTick,
             guard.UpsertedAttach.ExpireAtTick, guard.UpsertedAttach.IsEventPulse));
        var pulse = attaches.Apply(new UnitAttachOpPayload { HostUnit = 2, Anchor = "pulse" }, 100);
        // A pulse with no duration and no child expires at 136 and is marked as an event pulse.
        Assert.Equal((0, 136, true), (pulse.UpsertedAttach!.ChildUnit, pulse.UpsertedAttach.ExpireAtTick, pulse.UpsertedAttach.IsEventPulse));
        Assert.False(attaches.Apply(new UnitAttachOpPayload { HostUnit = 0, ChildUnit = 5 }, 100).Changed);
        // Clearing an id that was never stored changes nothing.
        Assert.False(attaches.Apply(new UnitAttachOpPayload { AttachId = "nope", Clear = true }, 100).Changed);

        // Only the guard attach expires at 120; the pulse remains until 136.
        Assert.Equal(new[] { "attach:2:5:guard" }, attaches.PruneExpired(120));
        Assert.Equal((0f, -76f), BattleUnitAttachTracker.ComputeAnchorOffset("head", 0, 10));
    }

    [Fact]
    public void Statuses_held_by_several_sources_stay_until_the_last_release_and_feed_role_badges()
    {
        var multi = new BattleMultiSourceStatusTracker();
        multi.Acquire(9, "burn", sourceUnit: 1, stacks: 2, remainingTurns: 3, label: "灼烧");
        // The key " burn " is trimmed, so both sources fall under the same status: 2 + 1 = 3
        // stacks, and the longest remaining is 5 turns.
        var second = multi.Acquire(9, " burn ", sourceUnit: 2, stacks: 1, remainingTurns: 5);
        Assert.Equal((2, 3, 5), (second.Summary.ActiveSourceCount, second.Summary.AggregatedStacks, second.Summary.MaxRemainingTurns));
        Assert.Equal(new[] { 1, 2 }, second.Summary.Sources.Select(s => s.SourceUnit));

        // Releasing for a source that never acquired the status changes nothing but still returns
        // the summary.
        var stranger = multi.Release(9, "burn", sourceUnit: 7);
        Assert.False(stranger.Changed);
        Assert.NotNull(stranger.Summary);
        Assert.False(multi.Release(9, "burn", sourceUnit: 1).ShouldUnloadVisual);
        // The visual unloads only when the last of the two sources releases.
        Assert.True(multi.Release(9, "burn", sourceUnit: 2).ShouldUnloadVisual);
        // Unit 0 yields a default result.
        Assert.Equal(default, multi.Acquire(0, "burn"));

        var badges = new BattleRoleBadgeTracker();
        var badge = badges.Apply(new RoleBadgeOpPayload { Unit = 9, BadgeKey = "leader", Slot = "head" }, 40);
        // The slot "head" maps to "top_center", the label falls back to the badge key, and the
        // pulse runs to tick 58, 18 after the apply at 40.
        Assert.Equal(("top_center", "leader", 58), (badge.ActiveBadge!.Slot, badge.ActiveBadge.Label, badge.ActiveBadge.PulseUntilTick));
        Assert.True(badges.Apply(new RoleBadgeOpPayload { Unit = 9, BadgeKey = "leader", Visible = false }, 41).ShouldUnloadVisual);
        // A blank badge key yields a default result.
        Assert.Equal(default, badges.Apply(new RoleBadgeOpPayload { Unit = 9, BadgeKey = " " }, 41));
    }

    [Fact]
    public void Hud_indicators_apply_export_and_reimport_and_foot_rings_are_exclusive_per_camp()
    {
        var hud = new BattleHudIndicatorState();
        hud.ApplyTacticsMark(new TacticsMarkOpPayload { Unit = 3, MarkId = "m1", Kind = "封印" });
        hud.ApplyIntentTelegraph(new IntentTelegraphOpPayload { Unit = 5, IntentKey = "nuke", Severity = "boss", TargetUnit = 3 });
        hud.ApplyFootIndicator(new FootIndicatorOpPayload { Unit = 3, Camp = "enemy", ArrowAngleDeg = 370 });
        // A second enemy ring on unit 4 removes the ring from unit 3, so both units are reported
        // as affected.
        var moved = hud.ApplyFootIndicator(new FootIndicatorOpPayload { Unit = 4, Camp = "enemy" });
        Assert.Equal(new[] { 3, 4 }, moved.AffectedUnits);
        Assert.Null(hud.GetFootIndicator(3));

        // Hiding a mark under another id leaves m1 in place.
        Assert.False(hud.ApplyTacticsMark(new TacticsMarkOpPayload { Unit = 3, MarkId = "other", Visible = false }).Changed);
        Assert.Equal(BattleTacticsMarkKind.Seal, hud.GetTacticsMark(3)!.Kind);
        Assert.False(hud.ApplyTacticsMark(new TacticsMarkOpPayload { Unit = 0 }).Changed);

        var exported = hud.ExportActiveMarkSnapshots();
        // Exported snapshots go through the wire format before they are applied to a fresh state.
        var wire = NetworkSerializer.Deserialize<List<BattleActiveMarkSnapshotDto>>(NetworkSerializer.Serialize(exported))!;
        var copy = new BattleHudIndicatorState();
        // Applying the snapshot restores all three units, and each kept its parsed kind, severity,
        // target and camp.
        Assert.Equal(new[] { 3, 4, 5 }, copy.ApplyActiveMarkSnapshot(wire).AffectedUnits);
        Assert.Equal(BattleTacticsMarkKind.Seal, copy.GetTacticsMark(3)!.Kind);
        Assert.Equal((BattleIntentSeverity.Danger, 3), (copy.GetIntentTelegraph(5)!.Severity, copy.GetIntentTelegraph(5)!.TargetUnit));
        Assert.Equal(BattleFootIndicatorCamp.Enemy, copy.GetFootIndicator(4)!.Camp);
        // 370 degrees normalises to 10.
        Assert.Equal(10f, BattleHudIndicatorState.NormalizeAngleDegrees(370));
    }
}
